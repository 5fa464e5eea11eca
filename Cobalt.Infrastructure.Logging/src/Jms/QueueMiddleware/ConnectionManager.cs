using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    /// <summary>
    /// This class manages Connectionfactory pools, Connectionfactories and Connections. 
    /// All instantiations of classes in this package should use this class.
    /// Individual Connectionfactory classes and Connection classes will not be instantiated directly in user code.
    /// You also will not have to explicitly establish thread safety or the lifecycle of the instances of these classes.
    /// 
    /// The main function of this class is to establish a cache so multiple Connectionfactories to the same host or machine are 
    /// reused. We do this to avoid sockets exhaustion and optimize the performance of processes. Another function this class
    /// performs is to orchestrate different strategies for trying to access the underlying resources. We allow various strategies
    /// for locating the resource we are trying to get access to. We allow setting priorities for a collection or "pool" of
    /// resources, we also allow random selection of resources from a pool and we allow systematic cycling of access to resources
    /// using round robin approach.
    /// </summary>
    public class ConnectionManager {

        /// <summary>
        /// Idle limit in milliseconds; GetConnection waits at most this long overall, and a
        /// connection is treated as expired once its last access is older than this.
        /// </summary>
        private const int MAX_INACTIVE_TIME = 120000; // 2 minutes

        #region Static singleton

        /// <summary>
        /// We create an instance of ConnectionManager as the first static instance construct.
        /// We store this initial instance in a member for further processing. We create a thread which allows
        /// us to clean up expired connections made by ConnectionFactories in pools.
        /// </summary>
        static ConnectionManager() {
            // The instance is assigned before the cleanup thread starts, because
            // BackgroundCleanup.Run reaches it through the Manager property.
            mManagerInstance = new ConnectionManager();
            m_cleanupThread = null;
            mBackgroundCleanup = new BackgroundCleanup();
            Thread cleanupThread = new Thread(new ThreadStart(mBackgroundCleanup.Run));
            // A background thread does not keep the process alive, so the endless cleanup loop
            // never blocks application exit.
            cleanupThread.IsBackground = true;
            if (cleanupThread.Name == null) {
                cleanupThread.Name = "ManagerFactory BackgroundCleanup";
            }
            cleanupThread.Start();
            logThreadState(Thread.CurrentThread, "Instance started");
            // This is only set after Start, so it stays null until the thread is running;
            // GetConnection later interrupts it through this field.
            m_cleanupThread = cleanupThread;
        }
        private static ConnectionManager mManagerInstance;
        private static BackgroundCleanup mBackgroundCleanup;
        private static Thread m_cleanupThread;
        #endregion
        #region Class members
        /// <summary>
        /// This is the connection manager cache instance.
        /// </summary>
        private ConnectionCache mConnectionCache = new ConnectionCache();

        /// <summary>
        /// Keys are lower-cased factory or pool names, so lookups ignore case. Lock on this
        /// dictionary for every access.
        /// </summary>
        private Dictionary<string, FactoryPool> mPools = 
            new Dictionary<string, FactoryPool>();

        /// <summary>
        /// This is a map of inactive connections which are available for reuse.
        /// </summary>
        private List<Connection> mInactiveConnections = new List<Connection>();
        /// <summary>
        /// We store the time ticks when the last background cleanup thread check
        /// is performed.
        /// </summary>
        private long mLastExpiryCheck = DateTime.Now.Ticks;
        /// <summary>
        /// Serializes the check-then-create sequence so two threads cannot both open a connection
        /// for the same name.
        /// </summary>
        private object mConnectionCreationSync = new object();
        #endregion

        /// <summary>
        /// This constructor is the class constructor, it is not available for use outside the class.
        /// </summary>
        private ConnectionManager() {
        }
        #region Public properties

        /// <summary>
        /// This method returns the ConnectionManager singleton instance.
        /// </summary>
        public static ConnectionManager Manager {
            get {
                return mManagerInstance;
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// This method refreshes a connection. It force the refresh of the relevant
        /// connection and will either drain the connection if it is still active or
        /// will close it if the connection is inactive. It will also force all possible references
        /// in various data structures in the ConnectionManager to be removed. This will result
        /// in a new connection being formed in the next get connection request.
        /// </summary>
        /// <param name="connection">This is the connection to be refreshed.</param>
        public void Refresh(Connection connection) {
            if (connection == null) {
                return;
            }
            // The pools are cleared before the cache so the next request rebuilds them from
            // configuration and picks a freshly ordered factory.
            lock(mPools) {
                mPools.Clear();
            }
            // Only a connection still held by the cache is moved to the inactive list; an unknown
            // one is left alone and gets no further handling here.
            if (mConnectionCache.Remove(connection)) {
                lock(mInactiveConnections) {
                    this.mInactiveConnections.Add(connection);
                }
            }
            WindowsEventWriter.CreateSource();
            WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.Refresh: " +
                "MQRefresh -- refreshed connection " + connection.ConnectionFactoryName, 
                EventLogEntryType.Information);
        }

        /// <summary>
        /// This method refreshes all the connections. 
        /// It will close all the connections and clean up all the
        /// internal references in the ConnectionManager instance. A call to this method will force
        /// all new connections to be created on subsequent getConnection calls.
        /// </summary>
        public void RefreshAll() {
            lock(mPools) {
                mPools.Clear();
            }
            // A null result is tolerated by the loop condition below.
            Connection[] connections = mConnectionCache.RemoveAll();
            lock(this.mInactiveConnections) {
                for (int i = 0; connections != null && i < connections.Length; i++) {
                    this.mInactiveConnections.Add(connections[i]);
                }
            }
            WindowsEventWriter.CreateSource();
            WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.RefreshAll: " +
                "MQRefresh -- refreshed all connections in connection manager",
                EventLogEntryType.Information);
        }

        /// <summary>
        /// This method closes all connections created by the ConnectionManager and cleans up
        /// internal data structures. This is normall called when the application is exiting.
        /// </summary>
        public void Close() {
            lock(this.mPools) {
                mPools.Clear();
            }
            // The cache is closed before the inactive list, so connections in use close first and
            // drained ones after that.
            mConnectionCache.Close();
            lock(this.mInactiveConnections) {
                for (int i = 0; i < mInactiveConnections.Count; i++) {
                    Connection c = mInactiveConnections[i];
                    c.Close();
                }
                this.mInactiveConnections.Clear();
            }
            WindowsEventWriter.CreateSource();
            WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.Close: " +
                "MQClose -- closed all connections in connection manager",
                EventLogEntryType.Information);
            logThreadState(Thread.CurrentThread, "Close() complete");
        }

        /// <summary>
        /// This method informs the ConnectionManager for the need to drain a connection. It is called when the Connection instance is
        /// receiving an MQException. When an MQException is returned to the appcaition it
        /// may be a result of a connected socket to the queue manager or a connection failure of the part of the Cobalt application
        /// to communicate with an exceptional queue manager. To recover from such situation we create a new connection.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="ex"></param>
        public static void NotifyOnError(Connection connection, Exception ex) {
            try {
                if (connection != null) {
                    // The null pool name makes the drain log show "none". Any failure is swallowed
                    // so error reporting never throws back into the caller's error path.
                    if (ConnectionManager.mManagerInstance.Drain(connection, null)) {
                        WindowsEventWriter.CreateSource();
                        WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.NotifyOnError: " +
                            "MQConnectionError -- connection error on queue manager factory " + connection.ConnectionFactoryName,
                            EventLogEntryType.Information);
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// This is the main entry into this class to get a connection to a queue manager. This method will return a connection to the specified factory
        /// or factory pool. If you are using single factory instance the factoryOrPoolName parameter will be the factory name to connect to. If you are using any 
        /// of the pool definitions for RANDOM, ROUNDROBIN or PRIORITY the facotryOrPoolName will refer to a pool name and based on hwo the pool is defined
        /// MQConnectionManager will construct the class for the specific designated "policy" for picking the correct MQQueueManager instance
        /// to create a connection from from the pool.
        /// </summary>
        /// <param name="factoryOrPoolName">A string parameter that identifies a connection factory or a connection factory pool definition.</param>
        /// <returns>A Connection instance.</returns>
        /// <exception cref="ConfigException">When the queue middleware is not configured properly.</exception>
        /// <exception cref="MiddlewareException">When a queue manager connection cannot be created.</exception>
        /// <exception cref="ResponseTimeoutException">When the queue middleware is not able to fetch a connection because there is a connection block situation which has 
        /// prevented further connections from being made and has not cleared in the previous 2 minutes after the block has been detected.</exception>
        public Connection GetConnection(string factoryOrPoolName) {
            if (factoryOrPoolName == null || factoryOrPoolName.Length == 0) {
                throw new MiddlewareException("The factoryOrPoolName parameter cannot be null when calling the getConnection method of the ConnectionManager.");
            }
            FactoryPool pool = null;
            pool = GetFactoryPool(factoryOrPoolName);
            Connection connection = null;
            // Passing true rotates ROUNDROBIN pools through their name orderings, spreading
            // callers across the pool's aliases; other pools return their single name.
            string[] names = pool.GetPoolNames(true);
            for (int i = 0; names != null && i < names.Length; i++) {
                connection = mConnectionCache.Get(names[i], null);
                if (connection != null) {
                    return connection;
                }
            }
            // no connection created yet
            long startTicks = DateTime.Now.Ticks;
            while (connection == null) {
                long milliseconds = (DateTime.Now.Ticks - startTicks)/TimeSpan.TicksPerMillisecond;
                if (milliseconds > MAX_INACTIVE_TIME) {
                    ResponseTimeoutException exception = new ResponseTimeoutException("Backup of bad queue manager connections is preventing new connections to be attempted.");
                    logThreadState(Thread.CurrentThread, "Backup of bad queue manager connections is preventing new connections to be attempted");
                    // Interrupting the cleanup thread wakes it from its 30 s sleep. Its catch then
                    // sleeps again before the next pass. The 1 ms sleep only gives it a moment
                    // before its state is logged.
                    logThreadState(m_cleanupThread, "Interrupting BackgroundCleanup thread");
                    m_cleanupThread.Interrupt();
                    Thread.Sleep(1);
                    logThreadState(m_cleanupThread, "BackgroundCleanup thread after interruption");
                    throw exception;
                }
                lock(mInactiveConnections) {
                    // Throttle: with 10 or more drained connections, more than 10 of them
                    // belonging to this pool or factory block new connection attempts until some
                    // expire.
                    if (mInactiveConnections.Count >= 10) {
                        int goodConnections = 0;
                        long waitInMilliseconds = MAX_INACTIVE_TIME;
                        long interval = (DateTime.Now.Ticks - mLastExpiryCheck)/TimeSpan.TicksPerMillisecond;
                        long maxSleep;
                        // maxSleep is 30 s minus the time since the last expiry check, when that
                        // check was under 30 s ago; otherwise 30 s. Example: checked 10 s ago gives 20 s.
                        if (interval < 30000) {
                            maxSleep = 30000 - interval;
                        } else {
                            maxSleep = 30000;
                        }
                        for (int i = 0; i < mInactiveConnections.Count; i++) {
                            Connection cachedConnection = mInactiveConnections[i];
                            string factoryName = cachedConnection.ConnectionFactoryName;
                            bool found = false;
                            if (pool != null) {
                                found = pool.Contains(factoryName);
                            }
                            if (factoryName != null && string.Compare(factoryOrPoolName, factoryName, true) == 0) {
                                found = true;
                            }
                            if (found) {
                                goodConnections++;
                                long idleTime = (DateTime.Now.Ticks - cachedConnection.LastAccessed)/TimeSpan.TicksPerMillisecond;
                                if (idleTime < MAX_INACTIVE_TIME) {
                                    // Example: idle 100 s leaves 20 s to expiry; if maxSleep is 25
                                    // s the wait becomes 25 s, never shorter than maxSleep.
                                    if ((MAX_INACTIVE_TIME - idleTime) < waitInMilliseconds) {
                                        if ((MAX_INACTIVE_TIME - idleTime) > maxSleep) {
                                            waitInMilliseconds = (MAX_INACTIVE_TIME - idleTime);
                                        } else {
                                            waitInMilliseconds = maxSleep;
                                        }
                                    }
                                } else {
                                    waitInMilliseconds = maxSleep;
                                }
                            }
                        }
                        if (goodConnections >= 10) {
                            // Woken early by PulseAll in CheckInactiveConnections when expired
                            // connections are removed; the loop then rechecks the deadline and the
                            // count.
                            Monitor.Wait(mInactiveConnections, (int) waitInMilliseconds);
                            continue;
                        }
                    }
                }
                string logMessage = null;
                lock (this.mConnectionCreationSync) {
                    // Second check inside the lock, because another thread may have created the
                    // connection since the lock-free lookup above.
                    connection = this.mConnectionCache.Get(factoryOrPoolName, null);
                    if (connection != null) {
                        return connection;
                    }
                    // GetFactory rotates the pool's factory order, so successive creations for the
                    // pool move to the next factory.
                    string factoryName = pool.GetFactory();
                    // A connection already open to the chosen factory under another name is reused
                    // and given this pool name as an alias, so no second socket opens.
                    connection = this.mConnectionCache.Get(factoryOrPoolName, factoryName);
                    if (connection != null) {
                        this.mConnectionCache.setAlias(connection, factoryOrPoolName);
                        logMessage = "Jms.QueueMiddleware.ConnectionManager.GetConnection: " +
                                 "MQConnectionOpened -- aliased queue manager " + factoryName + 
                                 " for pool name " + factoryOrPoolName + ": poolType=" +
                                 (pool != null ? pool.PoolType.ToString() : "none");
                    }
                    else {
                        connection = CreateConnection(factoryName);
                        // Cached under the requested pool or factory name, not the factory name,
                        // so the next request for that name finds it directly.
                        this.mConnectionCache.Put(factoryOrPoolName, connection);
                        logMessage = "Jms.QueueMiddleware.ConnectionManager.GetConnection: " +
                                 "MQConnectionOpened -- opened queue manager factory for pool name " + 
                                 factoryOrPoolName + ": factoryName=" + factoryName + ", poolType=" +
                                 (pool != null ? pool.PoolType.ToString() : "none");
                    }
                }
                // Log any instance creations outside the synchronized block to reduce the time in which 
                // threads are blocked.
                if (logMessage != null) {
                    WindowsEventWriter.CreateSource();
                    WindowsEventWriter.Write(logMessage, EventLogEntryType.Information);
                }
                return connection;
            }
            // Never reached, because every pass of the loop either continues, returns or throws.
            return null;
        }
        #endregion
        #region Internal methods
        /// <summary>
        /// Thie method create a new JMS connection based on the factory name.
        /// </summary>
        /// <param name="factoryName">The factory configuration name.</param>
        /// <returns>A new Connection instance.</returns>
        internal Connection CreateConnection(string factoryName) {
            if (factoryName == null || factoryName.Length == 0) {
                throw new MiddlewareException("The factoryName cannot be null when calling the method createJMSConnection");
            }
            IBM.XMS.IConnectionFactory factory = null;
            try {
                factory = XMSObjectFactory.GetConnectionFactory(factoryName);
                return new Connection(factory, factoryName);
            } catch (ConfigException ce) {
                WindowsEventWriter.CreateSource();
                WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.CreateConnection: " +
                    "MQError -- cannot initialize XMS Connection: factoryName=" +
                    factoryName + ", Error=" + ce.ToString(), EventLogEntryType.Information);
                // Rethrown as-is so callers still see configuration errors as ConfigException;
                // every other failure is wrapped in MiddlewareException.
                throw ce;
            } catch (Exception e) {
                WindowsEventWriter.CreateSource();
                WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.CreateConnection: " +
                    "MQError -- cannot create XMS Connection: factoryName=" +
                    factoryName + ", Error=" + e.ToString(), EventLogEntryType.Information);
                throw new MiddlewareException("Cannot create a queue manager connection to " + factoryName + " Exception: " + e.Message, e);
            }
        }

        /// <summary>
        /// Returns the cached pool for a name, built on first use. A name without pool
        /// configuration becomes a single-factory pool of itself.
        /// </summary>
        internal FactoryPool GetFactoryPool(string factoryOrPoolName) {
            if (factoryOrPoolName == null || factoryOrPoolName.Length == 0) {
                throw new MiddlewareException("The factoryOrPoolName parameter cannot be null when calling the getFactoryPool method of the ConnectionManager.");
            }
            string key = factoryOrPoolName.ToLower();
            FactoryPool pool = null;
            ConfigException poolException = null;
            lock(mPools) {
                // Creation happens under the lock so concurrent callers share one instance.
                // Logging and rethrow wait until the lock is released.
                mPools.TryGetValue(key, out pool);             
                if (pool == null) {
                    try {
                        pool = new FactoryPool(factoryOrPoolName);
                        mPools[key] = pool;
                    } catch (ConfigException ce) {
                        poolException = ce;
                    }
                }
            }
            if (poolException != null) {
                WindowsEventWriter.CreateSource();
                WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.GetFactoryPool: " +
                    "MQError -- cannot create middleware pool " + 
                    factoryOrPoolName + ": Error=" + poolException.ToString(), 
                    EventLogEntryType.Information);
                throw poolException;
            }
            return pool;
        }

        /// <summary>
        /// This method informs connection manage to drain a connection because this connection will be
        /// reused by an Connection isntance when it becomes inactive. Draining a connection has
        /// implications on if the connection manager will either drain the connection or close
        /// it based on its last active time.
        /// </summary>
        /// <param name="connection">A connection to a queue manager on which the connection manager is
        /// being told that it is the underlying resource MQQueueManager is no longer used based on the Connection
        /// object using it.</param>
        /// <param name="poolName">A pool name placed in a log message indicating the pool we attempted to use.</param>
        /// <returns>Whether or not the connection was found in the cache and drained.</returns>
        internal bool Drain(Connection connection, string poolName) {
            bool drained = false;
            if (this.mConnectionCache.Remove(connection)) {
                drained = true;
            }
            if (drained) {
                lock(mInactiveConnections) {
                    // Recording the drain time shortens the wait computed in GetConnection (30 s
                    // minus elapsed) for callers blocked on the backlog.
                    this.mLastExpiryCheck = DateTime.Now.Ticks;
                    this.mInactiveConnections.Add(connection);
                }
                WindowsEventWriter.CreateSource();
                WindowsEventWriter.Write("Jms.QueueMiddleware.ConnectionManager.Drain: " +
                    "MQConnectionDrained -- drained queue manager factory " + 
                    connection.ConnectionFactoryName + ": poolName=" +
                    (poolName != null ? poolName : "none"),
                    EventLogEntryType.Information);
            }
            return drained;
        }

        /// <summary>
        /// This is the background checking method of round robin pool definitions invoked periodically along with inactive and pool rebalance checks.
        /// A round robin pool definition is meant where a single in preconfigured connectin is preferred until such a time it is unavailable. Then the next
        /// preference connections is used and so on. Once the problem with the first connection is cleared all requests in the round robin pool are redirected to the first connection.
        /// There are variations on how this works in the FactoryPool implementation.
        /// </summary>
        internal void CheckRoundRobinPools() {
            List<FactoryPool> roundRobinPools = new List<FactoryPool>();
            lock (mPools) {
                foreach (FactoryPool fpool in mPools.Values) {
                    // Only round robin pools whose retry interval has passed since their last
                    // failure are considered.
                    if (fpool.PoolType == FactoryPool.FactoryPoolType.ROUNDROBIN && fpool.canRetry()) {
                        roundRobinPools.Add(fpool);
                    }
                }
            }
            if (roundRobinPools.Count > 0) {
                lock (this.mInactiveConnections) {
                    // With 5 or more drained connections pending, no new round robin connections
                    // are opened on this pass.
                    if (this.mInactiveConnections.Count >= 5) {
                        return;
                    }
                }
            }
            // Makes sure every alias of the pool has an open connection, so GetPoolNames(true)
            // lookups find one without creating it.
            foreach (FactoryPool fpool in roundRobinPools) {
                string[] names = fpool.GetPoolNames(false);
                for (int i = 0; names != null && i < names.Length; i++) {
                    Connection connection = mConnectionCache.Get(names[i], null);
                    if (connection == null) {
                        try {
                            string logMessage = null;
                            lock (this.mConnectionCreationSync) {
                                connection = mConnectionCache.Get(names[i], null);
                                if (connection == null) {
                                    string factoryName = fpool.GetFactory();
                                    connection = mConnectionCache.Get(names[i], factoryName);
                                    if (connection == null) {
                                        connection = CreateConnection(factoryName);
                                        mConnectionCache.Put(names[i], connection);
                                        logMessage = "Jms.QueueMiddleware.ConnectionManager.CheckRoundRobinPools: " +
                                                 "MQConnectionOpened -- opened queue manager factory for pool name " +
                                                 names[i] + ": factoryName " + factoryName + ", poolType=" +
                                                 (fpool != null ? fpool.PoolType.ToString() : "none");
                                    }
                                    else {
                                        this.mConnectionCache.setAlias(connection, names[i]);
                                        logMessage = "Jms.QueueMiddleware.ConnectionManager.CheckRoundRobinPools: " +
                                                 "MQConnectionOpened -- aliased queue manager " + 
                                                 factoryName + " for pool name " + 
                                                 names[i] + ": poolType=" +
                                                 (fpool != null ? fpool.PoolType.ToString() : "none");
                                    }
                                }
                            }
                            // Log any instance creations outside the synchronized block to reduce the time in which 
                            // threads are blocked.
                            if (logMessage != null) {
                                WindowsEventWriter.CreateSource();
                                WindowsEventWriter.Write(logMessage, EventLogEntryType.Information);
                            }
                        } catch (Exception) {
                            // The failure timestamp suppresses retries for this pool until
                            // ConnectionRetryInterval (15 minutes by default) has passed.
                            fpool.SetFailTimeStamp();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes drained connections not accessed for over 2 minutes. Closing happens after the
        /// lock is released so slow closes don't block GetConnection.
        /// </summary>
        internal void CheckInactiveConnections() {
            List<Connection> removeThese = new List<Connection>();
            long curTicks;
            lock (mInactiveConnections) {
                curTicks = DateTime.Now.Ticks;
                mLastExpiryCheck = curTicks;
                if (mInactiveConnections.Count > 0) {
                    bool foundIdle = false;
                    // go through inactive connections and make sure idle connections
                    // get cleaned up.
                    for (int i = 0; i < mInactiveConnections.Count;) {
                        Connection inactive = mInactiveConnections[i];
                        if ((curTicks - inactive.LastAccessed)/TimeSpan.TicksPerMillisecond > MAX_INACTIVE_TIME) {
                            removeThese.Add(inactive);
                            mInactiveConnections.RemoveAt(i);
                            foundIdle = true;
                        } else {
                            i++;
                        }
                    }
                    if (foundIdle) {
                        // Wakes threads waiting in GetConnection, since the backlog has shrunk.
                        Monitor.PulseAll(mInactiveConnections);
                    }
                }
            }
            for (int i = 0; i < removeThese.Count; i++) {
                Connection oldConnection = removeThese[i];
                oldConnection.Close();
            }
            removeThese.Clear();
        }

        /// <summary>
        /// Reshuffles eligible pools at most once a day and drains their current connections, so
        /// new ones follow the new order. This is skipped while more than 5 drained connections are
        /// pending.
        /// </summary>
        internal void CheckRebalance() {
            List<string[]> poolNames = null;
            DateTime dateTime = DateTime.Now;
            lock(this.mInactiveConnections) {
                if (this.mInactiveConnections.Count > 5) {
                    return;
                }
            }
            dateTime = DateTime.Now;
            // The seed mixes the time in milliseconds with the instance hash; the int cast
            // truncates, which only changes the seed.
            Random random = new Random((int) ((DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks)/TimeSpan.TicksPerMillisecond + GetHashCode()));
            lock (mPools) {
                foreach (FactoryPool pool in mPools.Values) {
                    if (pool.CanReset(dateTime, random)) {
                        if (poolNames == null) {
                            poolNames = new List<string[]>();
                        }
                        poolNames.Add(pool.GetPoolNames(false));
                        // Reshuffle the connections in the pool, so any function that
                        // requires round robin access gets good automatic load-balancing
                        // in the absence of errors; also helps for random access
                        pool.Reset();
                    }
                }
            }
            if (poolNames != null) {
                for (int i = 0; i < poolNames.Count; i++) {
                    string[] names = poolNames[i];
                    for (int j = 0; names != null && j < names.Length; j++) {
                        Connection connection = mConnectionCache.Get(names[j], null);
                        if (connection != null) {
                            // Draining, not closing, lets callers still using the connection
                            // finish; it closes once idle past 2 minutes.
                            Drain(connection, names[j]);
                        }
                    }
                }
                logThreadState(Thread.CurrentThread, "Pool reset complete");
            }
        }
        #endregion
        #region Private methods
        internal class BackgroundCleanup {
            public virtual void Run() {
                ConnectionManager.logThreadState(Thread.CurrentThread, "BackgroundCleanup thread started");
                while (true) {
                    try {
                        ConnectionManager.Manager.CheckInactiveConnections();
                        ConnectionManager.Manager.CheckRoundRobinPools();
                        ConnectionManager.Manager.CheckRebalance();
                        // One pass every 30 s. Any exception, including an interrupt, sleeps 30 s
                        // and the loop continues, so the thread never exits.
                        Thread.Sleep(TimeSpan.FromMilliseconds(30000));
                    } catch (Exception) {
                        try {
                            Thread.Sleep(TimeSpan.FromMilliseconds(30000));
                        } catch (Exception) {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is a helper method used to add more details to logging.
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="logHeader"></param>
        private static void logThreadState(Thread thread, string logHeader) {
            try {
            // The optional instanceName app setting tells apart the log entries of several
            // processes.
            string instanceName = System.Configuration.ConfigurationManager.AppSettings["instanceName"];
            if (instanceName != null) {
                logHeader = "ConnectionManager (" + instanceName + ") " + logHeader;
            } else {
                logHeader = "ConnectionManager " + logHeader;
            }
            logHeader += ": ";
            WindowsEventWriter.CreateSource();
            WindowsEventWriter.Write(logHeader +
                "Thread name = " + thread.Name + ", Thread state = " + thread.ThreadState,
                EventLogEntryType.Information);
            } catch (Exception) {
                // Do nothing, this method is verbose logging and unless actual errors are seen - we do not
                // require constant logging of errors.
            }
    }
        #endregion
    }
}
