/*
 * Every call goes through Send, which adds the token held by AuthorizationSingleton and turns a
 * non-success status into an exception. Typed calls then pass the reply to Read, which
 * deserializes it with the formatter chosen at construction. The synchronous methods block on the
 * same tasks that PostAsync awaits.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CymeDex
{
    /// <summary>
    /// HTTP calls carrying the current token (Authorization: UDSLongToken &lt;token&gt;) when one is
    /// held. A reply with a non-success status throws.
    /// </summary>
    public class HttpClientWrapper
    {
        private const string AuthScheme = "UDSLongToken";

        /// <summary>
        /// One client is shared by every instance. The token goes on each request rather than on
        /// the client's default headers, so concurrent calls don't change one another's headers.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private readonly MediaTypeFormatter _formatter;

        public HttpClientWrapper() : this(new JsonMediaTypeFormatter())
        {
        }

        public HttpClientWrapper(MediaTypeFormatter formatter)
        {
            _formatter = formatter;
        }

        /// <summary>
        /// The caller disposes the response.
        /// </summary>
        public HttpResponseMessage Get(string url)
        {
            // Blocking on Result is possible on a UI thread because Send resumes with
            // ConfigureAwait(false) and doesn't need the caller's context.
            return Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseContentRead).Result;
        }

        /// <summary>
        /// Default value on an empty reply.
        /// </summary>
        public T Get<T>(string url)
        {
            using (var response = Get(url))
            {
                return Read<T>(response).Result;
            }
        }

        public Stream GetStream(string url)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is read as the
            // caller consumes the stream instead of being buffered first.
            var response = Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead).Result;
            return response.Content.ReadAsStreamAsync().Result;
        }

        /// <summary>
        /// Posts the body in the formatter's format; default value on an empty reply.
        /// </summary>
        public async Task<TResp> PostAsync<TReq, TResp>(string url, TReq body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ObjectContent<TReq>(body, _formatter) };
            using (var response = await Send(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
            {
                return await Read<TResp>(response).ConfigureAwait(false);
            }
        }

        private async Task<HttpResponseMessage> Send(HttpRequestMessage request, HttpCompletionOption completion)
        {
            // The token is read on each send, so a token set or cleared between calls applies to
            // the next request.
            var token = AuthorizationSingleton.Instance.AuthorizationToken;
            if (!string.IsNullOrWhiteSpace(token))
                request.Headers.Authorization = new AuthenticationHeaderValue(AuthScheme, token);

            var response = await Client.SendAsync(request, completion).ConfigureAwait(false);
            // A failed response is disposed before EnsureSuccessStatusCode throws
            // HttpRequestException, so it never reaches the caller.
            if (!response.IsSuccessStatusCode)
            {
                using (response)
                    response.EnsureSuccessStatusCode();
            }
            return response;
        }

        private async Task<T> Read<T>(HttpResponseMessage response)
        {
            var content = response.Content;
            if (content == null)
                return default(T);
            // An empty body, such as a 204 reply, gives the default without a formatter call. The
            // content was buffered by ResponseContentRead, so it can be read again below.
            var bytes = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
            if (bytes.Length == 0)
                return default(T);
            return await content.ReadAsAsync<T>(new[] { _formatter }).ConfigureAwait(false);
        }
    }
}
