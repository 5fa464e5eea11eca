// Stand-in server: the HTTP listener and the routing. Each service registers its routes in a file of its own
// (a class implementing IService); see Program.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public interface IService
    {
        void Register(Server server);
    }

    public class Request
    {
        private byte[] body;

        public HttpListenerRequest Raw { get; internal set; }
        public Match Match { get; internal set; }
        public Session Session { get; internal set; }
        public State State { get; internal set; }

        public string Method => Raw.HttpMethod;
        public string this[string group] => Uri.UnescapeDataString(Match.Groups[group].Value);
        public string Query(string name) => Raw.QueryString[name];
        public string Header(string name) => Raw.Headers[name];

        public byte[] BodyBytes
        {
            get
            {
                if (body == null)
                {
                    using (var memory = new MemoryStream())
                    {
                        Raw.InputStream.CopyTo(memory);
                        body = memory.ToArray();
                    }
                }
                return body;
            }
        }

        public string Body => Encoding.UTF8.GetString(BodyBytes);

        /// <summary>The JSON body; property names are matched case-insensitively by the services.</summary>
        public JToken Json => string.IsNullOrWhiteSpace(Body) ? new JObject() : JToken.Parse(Body);
    }

    public class Response
    {
        public int Status = 200;
        public string Reason;
        public string ContentType;
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Json(object value, int status = 200) =>
            Text(value is JToken token ? token.ToString(Formatting.None) : JsonConvert.SerializeObject(value), "application/json; charset=utf-8", status);

        public static Response Text(string text, string contentType = "text/plain; charset=utf-8", int status = 200) =>
            new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? "") };

        public static Response Bytes(byte[] data, string contentType) =>
            new Response { ContentType = contentType, Body = data };

        public static Response Empty(int status = 200, string reason = null) =>
            new Response { Status = status, Reason = reason };
    }

    public class Server : IDisposable
    {
        private class Route
        {
            public string Method;
            public Regex Pattern;
            public Func<Request, Response> Handler;
            public bool Auth;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Route> routes = new List<Route>();

        public State State { get; }

        public Server(string prefix, string seedPath = null)
        {
            State = new State(seedPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            foreach (var type in typeof(Server).Assembly.GetTypes().Where(t => typeof(IService).IsAssignableFrom(t) && !t.IsInterface))
                ((IService)Activator.CreateInstance(type)).Register(this);
        }

        /// <summary>
        /// Adds a route. The pattern is a regular expression over the path (case-insensitive, whole path);
        /// name its parts with (?&lt;name&gt;...). With auth, the request must carry a live token.
        /// </summary>
        public void Map(string method, string pattern, Func<Request, Response> handler, bool auth = true)
        {
            routes.Add(new Route { Method = method, Pattern = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase), Handler = handler, Auth = auth });
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            Response response;
            try
            {
                response = Handle(context.Request);
            }
            catch (Exception e)
            {
                response = Response.Text(e.ToString(), status: 500);
            }

            try
            {
                // a body the route did not read would be taken for the next request on the connection
                context.Request.InputStream.CopyTo(Stream.Null);
                var output = context.Response;
                output.StatusCode = response.Status;
                if (response.Reason != null)
                    output.StatusDescription = response.Reason;
                if (response.ContentType != null)
                    output.ContentType = response.ContentType;
                foreach (var header in response.Headers)
                    output.Headers[header.Key] = header.Value;
                output.ContentLength64 = response.Body.Length;
                output.OutputStream.Write(response.Body, 0, response.Body.Length);
                output.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private Response Handle(HttpListenerRequest raw)
        {
            var path = raw.Url.AbsolutePath;
            var pathMatched = false;
            foreach (var route in routes)
            {
                var match = route.Pattern.Match(path);
                if (!match.Success)
                    continue;
                pathMatched = true;
                if (!string.Equals(route.Method, raw.HttpMethod, StringComparison.OrdinalIgnoreCase))
                    continue;

                var request = new Request { Raw = raw, Match = match, State = State };
                if (route.Auth)
                {
                    request.Session = State.FindSession(raw.Headers["Authorization"]);
                    if (request.Session == null)
                        return Response.Empty(401, "Unauthorized");
                }
                return route.Handler(request);
            }
            return Response.Empty(pathMatched ? 405 : 404);
        }
    }
}
