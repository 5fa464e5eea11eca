// Stand-in server: the state it answers from, held in memory, filled from seed.json and from what clients send.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>A signed-in session: the seeded user behind a long token, and the company it works for.</summary>
    public class Session
    {
        public string Token;
        public JObject User;
        public string CompanyId;
        public string ContactId;
    }

    public class State
    {
        private readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();
        private readonly ConcurrentDictionary<string, object> bags = new ConcurrentDictionary<string, object>();

        /// <summary>seed.json as read; services keep their own changes beside it in bags or in these arrays.</summary>
        public JObject Seed { get; }

        public State(string seedPath)
        {
            Seed = File.Exists(seedPath) ? JObject.Parse(File.ReadAllText(seedPath)) : new JObject();
        }

        /// <summary>A seeded array by name (users, companies, employees, contacts ...), made empty when absent.</summary>
        public JArray Items(string name)
        {
            lock (Seed)
            {
                if (!(Seed[name] is JArray array))
                    Seed[name] = array = new JArray();
                return array;
            }
        }

        /// <summary>A service's own store, made on first use.</summary>
        public T Bag<T>(string name) where T : new() => (T)bags.GetOrAdd(name, _ => new T());

        public static string NewId() => Guid.NewGuid().ToString();

        public static string NewToken() => Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

        /// <summary>Reads a property whatever the case of its name.</summary>
        public static JToken Get(JToken item, string name) =>
            (item as JObject)?.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;

        public static string Str(JToken item, string name) => Get(item, name)?.Type == JTokenType.Null ? null : (string)Get(item, name);

        public JObject FindUser(string userName) =>
            Items("users").OfType<JObject>().FirstOrDefault(u => string.Equals(Str(u, "username"), userName, StringComparison.OrdinalIgnoreCase));

        /// <summary>A new session for a seeded user and password; null for a wrong pair.</summary>
        public Session SignIn(string userName, string password)
        {
            var user = FindUser(userName);
            if (user == null || Str(user, "password") != password)
                return null;
            return NewSession(user, Str(user, "companyId"), Str(user, "contactId"));
        }

        public Session NewSession(JObject user, string companyId, string contactId)
        {
            var session = new Session { Token = NewToken(), User = user, CompanyId = companyId, ContactId = contactId };
            sessions[session.Token] = session;
            return session;
        }

        /// <summary>The session of an Authorization header ("UDSLongToken &lt;token&gt;"); null when unknown.</summary>
        public Session FindSession(string authorization)
        {
            const string scheme = "UDSLongToken ";
            if (authorization == null || !authorization.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                return null;
            sessions.TryGetValue(authorization.Substring(scheme.Length).Trim(), out var session);
            return session;
        }

        public void EndSession(string token) => sessions.TryRemove(token, out _);
    }
}
