/*
 * Holds one pool's configured settings, which FactoryPool reads when it resolves a pool name into
 * factories and picks its selection policy, retry interval, connections per pool and refresh hour.
 */
using System;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware {
    internal class PoolConfig {
        public enum PoolType {
            RANDOM,
            PRIORITY,
            ROUNDROBIN
        }
        private string[] mFactories;
        /// <summary>
        /// Left at 0 it counts as unset, since FactoryPool only takes values above 0 and otherwise
        /// keeps its default of 2.
        /// </summary>
        private int mConnectionsFromPool;
        private PoolType mType;
        public PoolType Type {
            set {
                mType = value;
            }
            get {
                return mType;
            }
        }
        public string[] Factories {
            set {
                mFactories = value;
            }
            get {
                return mFactories;
            }
        }
        public int ConnectionsFromPool {
            set {
                mConnectionsFromPool = value;
            }
            get {
                return mConnectionsFromPool;
            }
        }
        /// <summary>
        /// -1 marks unset, so FactoryPool keeps its 900000 ms default.
        /// </summary>
        private long mConnectionRetryInterval = -1;

        public long ConnectionRetryInterval {
            get { return mConnectionRetryInterval; }
            set { mConnectionRetryInterval = value; }
        }
        /// <summary>
        /// -1 marks unset, so FactoryPool keeps refresh hour 5.
        /// </summary>
        private int mRefreshHour = -1;

        public int RefreshHour {
            get { return mRefreshHour; }
            set { mRefreshHour = value; }
        }

    }
}
