using System;
using System.Collections.Generic;
using System.Linq;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware {
    /// <summary>
    /// Holds one pool's factory order and its alias names. A plain factory name becomes a pool of
    /// one.
    /// </summary>
    internal class FactoryPool {
        /// <summary>
        /// A variable used to guard access to shared data. Certain methods in this class are thread-safe and some are not. 
        /// It is also not safe for thread X to call two thread-safe methods i and j whose data passed or returned interrelates.
        /// This condition means thread X must wrap its call to i and j within a synchronized block.
        /// </summary>
        private object m_lockObject = new object();
        /// <summary>
        /// An enum that indicate the policy for how to pick queue managers from a pool. RANDOM indicates random selection.
        /// PRIORITY indicates to select a different queue manager when a pool attempts to create the queue manager for some administratively defined
        /// reason. ROUNDROBIN indicates to cycle through connections in the pool in a round robin manner and if a particular queue manager is unreachable 
        /// then use other queue managers until a time of retrial.
        /// </summary>
        public FactoryPool.FactoryPoolType mPoolType;
        /// <summary>
        /// The day of the month this pool was last reset.
        /// </summary>
        private int mDayOfMonth;
        /// <summary>
        /// These order of list queue managers to be used to create connections from. 
        /// </summary>
        private string[] mOriginalOrder;
        /// <summary>
        /// That is a mutated order of queue managers comprising a pool
        /// to create connections from.
        /// </summary>
        private string[] mFactories;
        /// <summary>
        /// These are the "pseudo-names" that identify connections from the queue mananger represented by this pool.
        /// When coding an XMS application you supply a pool name or a queue manager name to create a connection. With
        /// a pool name you have the option of being a pessimist or an optimist. The MQConnectionManager class will force
        /// the application to try and reuse all connections in a pool before randomning connecting to a new queue manager.
        /// </summary>
        internal string[] mPoolNames;
        /// <summary>
        /// All these arrays of pseud names are meant for a round robin like process of connecting to the pool.
        /// Factories are traversed in first index, last index pattern as much as possible.
        /// </summary>
        internal List<string[]> mShuffleNames;
        /// <summary>
        /// The next index into the pseudo-name array which describes for a round robin type pool which pseudo name to connect to.
        /// </summary>
        internal int mNextIndex;
        /// <summary>
        /// The last time the pool determined it was in a failure mode. Until this time has expired the round robin pool will disregard any
        /// reattempt for retrial. This is meant to reduce the number of socket calls needed to keep testing a bad round robin pool definition.
        /// </summary>
        internal long mFailedTimeStamp;
        /// <summary>
        /// This is expected t be invariant for any implementing class, it is a handy place to store some report time retry interval. Currently
        /// used by ROUNDROBIN pools.
        /// </summary>
        private long mConnectionRetryInterval = 900000;

        /// <summary>
        /// Number of alias names and connections for a ROUNDROBIN pool with more than one factory;
        /// the default is 2 and configuration can override it.
        /// </summary>
        private int mConnectionsFromPool = 2;

        /// <summary>
        /// Hour of day (0 to 23) during which the daily reshuffle may happen.
        /// </summary>
        private int mRefreshHour = 5;

        public enum FactoryPoolType {
            NOTSET,
            RANDOM,
            PRIORITY,
            ROUNDROBIN
        }

        public FactoryPool(string poolName) {
            if (poolName == null || poolName.Length == 0) {
                throw new ArgumentException("The FactoryPool class cannot be constructed with a poolName which is null or empty.");
            }
            mOriginalOrder = GetFactories(poolName, 0);
            this.mFactories = new string[mOriginalOrder.Length];
            System.Array.Copy(mOriginalOrder, 0, mFactories, 0, mOriginalOrder.Length);
            // GetFactories sets the type from configuration; a name with no pool configuration
            // stays NOTSET and is treated as RANDOM.
            if (this.mPoolType == FactoryPoolType.NOTSET) {
               this.mPoolType = FactoryPoolType.RANDOM;
            }
            if (this.mPoolType == FactoryPoolType.ROUNDROBIN) {
                if (mFactories.Length > 1) {
                    mPoolNames = new string[this.mConnectionsFromPool];
                    for (int i = 0; i < mConnectionsFromPool; i++) {
                        if (i == 0) {
                            mPoolNames[i] = poolName;
                        } else {
                            // Example: pool "P" with 3 connections gets the names P, P-1 and P-2.
                            mPoolNames[i] = poolName + "-" + i;
                        }
                    }
                    mShuffleNames = new List<string[]>(mConnectionsFromPool);
                    // Builds every rotation of the names. For P, P-1, P-2 that is [P,P-1,P-2],
                    // [P-1,P-2,P], [P-2,P,P-1], so each caller starts its search with a different
                    // alias.
                    for (int i = 0; i < mConnectionsFromPool; i++) {
                        string[] onePoolName = new string[mPoolNames.Length];
                        System.Array.Copy(mPoolNames, 0, onePoolName, 0, mPoolNames.Length);
                        mShuffleNames.Add(onePoolName);
                        string next = mPoolNames[0];
                        System.Array.Copy(
                            mPoolNames, 1,
                            mPoolNames, 0,
                            mPoolNames.Length - 1);
                        mPoolNames[mPoolNames.Length - 1] = next;
                    }
                } else if (mFactories.Length == 1) {
                    mPoolNames = new string[1];
                    mPoolNames[0] = poolName;
                }
            } else {
                mPoolNames = new string[1];
                mPoolNames[0] = poolName;
            }
        }

        internal string[] GetFactories(string poolName, int iteration)
        {
            // Nesting deeper than 20 levels is treated as a pool that refers to itself.
            if (iteration > 20) {
                throw new
                    ConfigException("Fatal error the pool name " + poolName + " is recursively defined.");
            }
            string[] answer = null;
            PoolConfig pool = XMSObjectFactory.GetPool(poolName);
            if (pool != null) {
                FactoryPool.FactoryPoolType poolTypeConfig = FactoryPool.FactoryPoolType.RANDOM;
                if (pool.Type == PoolConfig.PoolType.RANDOM) {
                    poolTypeConfig = FactoryPool.FactoryPoolType.RANDOM;
                } else if (pool.Type == PoolConfig.PoolType.PRIORITY) {
                    poolTypeConfig = FactoryPool.FactoryPoolType.PRIORITY;
                } else if (pool.Type == PoolConfig.PoolType.ROUNDROBIN) {
                    poolTypeConfig = FactoryPool.FactoryPoolType.ROUNDROBIN;
                }
                // Only the outermost pool sets the type, because recursion runs on the same
                // instance. Retry interval, connection count and refresh hour are overwritten by
                // each nested pool that sets them, so the last one read wins.
                if (mPoolType == FactoryPoolType.NOTSET) {
                    this.mPoolType = poolTypeConfig;
                }
                if (pool.ConnectionRetryInterval > -1) {
                    this.mConnectionRetryInterval = pool.ConnectionRetryInterval;
                }
                if (pool.ConnectionsFromPool > 0) {
                    this.mConnectionsFromPool = pool.ConnectionsFromPool;
                }
                if (pool.RefreshHour > -1) {
                    this.mRefreshHour = pool.RefreshHour;
                }
                List<string> factories = new List<string>();
                string[] poolFactories = pool.Factories;
                for (int i = 0; poolFactories != null && i != poolFactories.Length; i++) {
                    string factoryName = poolFactories[i];
                    if (factoryName != null) {
                        // Each entry may list several names separated by commas or spaces. Each
                        // name is expanded recursively, so a pool can contain other pools.
                        string[] factoryNames = factoryName.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; factoryNames != null && j < factoryNames.Length; j++) {
                            if (factoryNames[j].Length > 0) {
                                string[] compositeNames = GetFactories(factoryNames[j], iteration + 1);
                                for (int compositeCounter = 0; compositeNames != null && compositeCounter != compositeNames.Length; compositeCounter++) {
                                    factories.Add(compositeNames[compositeCounter]);
                                }
                            }
                        }
                    }
                }
                if (factories.Count() == 0) {
                    throw new
                        ConfigException("Bad pool definition in configuration for name " + poolName + " no factories defined.");
                }
                // Nested entries are expanded in order first, so only the outermost pool's type
                // shuffles the complete list.
                answer = OrderList(factories, poolTypeConfig);
            }
            // A name with no pool configuration is a single factory name.
            if (answer == null) {
                answer = new string[1];
                answer[0] = poolName;
            }
            return answer;
        }

        internal string[] OrderList(List<string> factoryList, FactoryPool.FactoryPoolType poolType) {
            string[] answer = null;
            if (factoryList == null || factoryList.Count == 0) {
                return new string[0];
            }
            int originalLength = factoryList.Count;
            // Shuffle by picking random indexes from the full original range and retrying when an
            // index is past the shrinking list. Each pick is uniform among the remaining items.
            // This empties the passed list.
            if (poolType == FactoryPoolType.RANDOM && originalLength > 1) {
                Random rand = new Random((int) (DateTime.Now.Ticks + factoryList.GetHashCode()));
                List<string> randomList = new List<string>(originalLength);
                while (factoryList.Count > 0) {
                    int random = rand.Next(originalLength);
                    if (random < factoryList.Count) {
                        string next = factoryList[random];
                        factoryList.RemoveAt(random);
                        randomList.Add(next);
                    }
                }
                answer = randomList.ToArray();
            } else {
                answer = factoryList.ToArray();
            }
            return answer;
        }

        public void Reset() {
            lock (m_lockObject) {
                List<string> order = new List<string>();
                for (int i = 0; i < this.mOriginalOrder.Length; i++) {
                    order.Add(this.mOriginalOrder[i]);
                }
                // Each reset reshuffles a RANDOM pool from the configured order. PRIORITY and
                // ROUNDROBIN pools return to that order.
                this.mFactories = OrderList(order, this.mPoolType);
            }
        }

        /// <summary>
        /// Returns the head of the list and rotates it to the end. Example: [A,B,C] returns A and
        /// leaves [B,C,A].
        /// </summary>
        public string GetFactory() {
            lock (m_lockObject) {
                if (this.mFactories.Length == 1) {
                    return mFactories[0];
                }
                string first = mFactories[0];
                System.Array.Copy(
                    mFactories, 1,
                    mFactories, 0,
                    mFactories.Length - 1);
                mFactories[mFactories.Length - 1] = first;
                return first;
            }
        }
        public FactoryPool.FactoryPoolType PoolType {
            get {
                return mPoolType;
            }
        }

        public virtual string[] GetPoolNames(bool shuffle) {
            // Only ROUNDROBIN pools with more than one factory have shuffle names; other pools
            // always return their single name.
            if (!shuffle || mShuffleNames == null) {
                return this.mPoolNames;
            }
            lock (m_lockObject) {
                string[] names = mShuffleNames[mNextIndex];
                this.mNextIndex = (mNextIndex + 1) % this.mShuffleNames.Count;
                return names;
            }
        }

        public virtual bool Contains(String factoryName) {
            lock (m_lockObject) {
                if (factoryName == null || factoryName.Length == 0) {
                    return false;
                }
                for (int i = 0; i < this.mFactories.Length; i++) {
                    if (string.Compare(mFactories[i], factoryName, true) == 0) {
                        return true;
                    }
                }
                return false;
            }
        }

        public virtual void SetFailTimeStamp()
        {
            lock (m_lockObject) {
                // Milliseconds since 1970, in the same units as canRetry uses.
                mFailedTimeStamp = (DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks)/TimeSpan.TicksPerMillisecond;
            }
        }

        public virtual bool canRetry()
        {
            lock (m_lockObject) {
                // Zero means the pool has never failed.
                if (mFailedTimeStamp == 0) {
                    return true;
                }
                long elapse = (DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerMillisecond - mFailedTimeStamp;
                if (elapse > mConnectionRetryInterval) {
                    return true;
                }
                return false;
            }
        }
        public virtual bool CanReset(DateTime dateTime, Random random)
        {
            if (random == null) {
                return false;
            }
            int dateDay = dateTime.Day;
            lock (m_lockObject) {
                if (mFactories.Length == 1) {
                    return false;
                }
                // Due once per day of the month, during mRefreshHour, after a random minute in 0
                // to 29. That spreads the resets of different pools and processes over the hour.
                if (dateDay != mDayOfMonth) {
                    if (dateTime.Hour == mRefreshHour) {         
                        int minutes = dateTime.Minute;
                        if (minutes > random.Next(30)) {
                            this.mDayOfMonth = dateDay;
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
