using System;
using System.Collections.Generic;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    /// <summary>
    /// The open connections by the names they serve: a factory or pool name, or a round robin
    /// alias. One connection may be held under several names. Names ignore case, like the
    /// ConnectionManager's pool keys. Every method is thread-safe.
    /// </summary>
    internal class ConnectionCache {
        private Dictionary<string, Connection> mConnections =
            new Dictionary<string, Connection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// With a null factoryName, the connection held under name; otherwise any held connection
        /// opened to that factory, under whatever name, so it can be shared through an alias.
        /// </summary>
        public Connection Get(string name, string factoryName) {
            lock (mConnections) {
                Connection connection = null;
                if (factoryName == null) {
                    mConnections.TryGetValue(name, out connection);
                    return connection;
                }
                foreach (Connection held in mConnections.Values) {
                    if (string.Compare(held.ConnectionFactoryName, factoryName, true) == 0) {
                        return held;
                    }
                }
                return null;
            }
        }

        public void Put(string name, Connection connection) {
            lock (mConnections) {
                mConnections[name] = connection;
            }
        }

        public void setAlias(Connection connection, string alias) {
            Put(alias, connection);
        }

        /// <summary>
        /// Removes the connection under all its names; false when it was not held.
        /// </summary>
        public bool Remove(Connection connection) {
            lock (mConnections) {
                List<string> names = new List<string>();
                foreach (KeyValuePair<string, Connection> pair in mConnections) {
                    if (pair.Value == connection) {
                        names.Add(pair.Key);
                    }
                }
                foreach (string name in names) {
                    mConnections.Remove(name);
                }
                return names.Count > 0;
            }
        }

        /// <summary>
        /// Empties the cache and returns each connection it held once.
        /// </summary>
        public Connection[] RemoveAll() {
            lock (mConnections) {
                List<Connection> connections = new List<Connection>();
                foreach (Connection connection in mConnections.Values) {
                    if (!connections.Contains(connection)) {
                        connections.Add(connection);
                    }
                }
                mConnections.Clear();
                return connections.ToArray();
            }
        }

        /// <summary>
        /// Empties the cache and closes its connections.
        /// </summary>
        public void Close() {
            foreach (Connection connection in RemoveAll()) {
                connection.Close();
            }
        }
    }
}
