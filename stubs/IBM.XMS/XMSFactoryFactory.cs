// Stand-in for the IBM XMS client (IBM.XMS), written here because no package registry serves it.
// The "queue manager" lives inside this process: a connection needs no network, and every
// connection of the process reaches the same named queues (Queues.cs).
using System;
using System.Collections.Generic;
using IBM.WMQ;

namespace IBM.XMS
{
    public class XMSFactoryFactory
    {
        private static readonly XMSFactoryFactory wmqInstance = new XMSFactoryFactory();

        private XMSFactoryFactory()
        {
        }

        public static XMSFactoryFactory GetInstance(int connectionType)
        {
            return wmqInstance;
        }

        public IConnectionFactory CreateConnectionFactory()
        {
            return new ConnectionFactory();
        }

        public IDestination CreateQueue(string name)
        {
            return new Destination(name);
        }
    }

    internal class ConnectionFactory : IConnectionFactory
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetIntProperty(string name, int value)
        {
            lock (properties)
            {
                properties[name] = value;
            }
        }

        public void SetStringProperty(string name, string value)
        {
            lock (properties)
            {
                properties[name] = value;
            }
        }

        /// <summary>
        /// Like a real client that cannot reach a queue manager, this fails when no host name was
        /// set, with the queue manager's reason 2538 (host not available) linked.
        /// </summary>
        public IConnection CreateConnection()
        {
            object host;
            lock (properties)
            {
                properties.TryGetValue("XMSC_WMQ_HOST_NAME", out host);
            }
            if (host == null || host.ToString().Length == 0)
            {
                throw new XMSException("No host name is set for the queue manager connection", "2538", new MQException(2538));
            }
            return new Connection();
        }
    }

    internal class Connection : IConnection
    {
        private readonly List<Session> sessions = new List<Session>();
        private volatile bool closed;

        internal bool Closed
        {
            get { return closed; }
        }

        public ISession CreateSession(bool transacted, AcknowledgeMode acknowledgeMode)
        {
            lock (sessions)
            {
                CheckOpen();
                Session session = new Session(this);
                sessions.Add(session);
                return session;
            }
        }

        /// <summary>Delivery to consumers needs no starting inside the process.</summary>
        public void Start()
        {
            CheckOpen();
        }

        /// <summary>Closes the sessions too; consumers waiting in Receive get null.</summary>
        public void Close()
        {
            Session[] open;
            lock (sessions)
            {
                closed = true;
                open = sessions.ToArray();
                sessions.Clear();
            }
            foreach (Session session in open)
            {
                session.Close();
            }
        }

        internal void CheckOpen()
        {
            if (closed)
            {
                throw new XMSException("The connection is closed", "IllegalState");
            }
        }
    }
}
