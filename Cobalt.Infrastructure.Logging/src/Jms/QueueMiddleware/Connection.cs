using System;
using System.Collections.Generic;
using System.Threading;
using IBM.XMS;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    /// <summary>
    /// One open XMS connection to the queue manager of a connection factory, with one producer
    /// per queue, shared by all callers. Only the ConnectionManager creates connections.
    /// </summary>
    public class Connection {
        private IConnection mConnection;
        private string mConnectionFactoryName;
        /// <summary>
        /// DateTime ticks of the last Submit (or of the opening); read with Interlocked.Read,
        /// since the cleanup thread reads it while callers update it.
        /// </summary>
        private long mLastAccessed = DateTime.Now.Ticks;
        /// <summary>
        /// Producers by physical queue name. Lock on this dictionary for every access.
        /// </summary>
        private Dictionary<string, Producer> mProducers = new Dictionary<string, Producer>();

        /// <summary>
        /// Opens the connection; a failure propagates to ConnectionManager.CreateConnection.
        /// </summary>
        internal Connection(IConnectionFactory factory, string factoryName) {
            mConnectionFactoryName = factoryName;
            mConnection = factory.CreateConnection();
        }

        public string ConnectionFactoryName {
            get {
                return mConnectionFactoryName;
            }
        }

        public long LastAccessed {
            get {
                return Interlocked.Read(ref mLastAccessed);
            }
        }

        /// <summary>
        /// Sends a text message to the queue. A failure is reported to the ConnectionManager, which
        /// drains this connection so the next GetConnection opens a new one, and is rethrown.
        /// </summary>
        public void Submit(string queueName, string message, Dictionary<string, string> properties, long timeToLiveMs) {
            Interlocked.Exchange(ref mLastAccessed, DateTime.Now.Ticks);
            try {
                GetProducer(queueName).Write(message, properties, timeToLiveMs);
            } catch (MiddlewareException e) {
                ConnectionManager.NotifyOnError(this, e);
                throw;
            }
        }

        private Producer GetProducer(string queueName) {
            IDestination destination = XMSObjectFactory.getDestination(queueName);
            lock (mProducers) {
                Producer producer;
                if (!mProducers.TryGetValue(destination.Name, out producer)) {
                    producer = new Producer(destination, mConnection);
                    mProducers[destination.Name] = producer;
                }
                return producer;
            }
        }

        /// <summary>
        /// Closes the producers and the connection; close errors are ignored.
        /// </summary>
        public void Close() {
            lock (mProducers) {
                foreach (Producer producer in mProducers.Values) {
                    producer.Close();
                }
                mProducers.Clear();
            }
            try {
                mConnection.Close();
            } catch (Exception) {
            }
        }
    }
}
