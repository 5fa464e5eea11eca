using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using IBM.XMS;
using IBM.WMQ;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    /// <summary>
    /// This class creates XMS factories and destinations based on the
    /// application settings, and caches them.
    /// </summary>
    internal class XMSObjectFactory
    {

        //Cache for whatever factories we create
        private static Dictionary<string, IConnectionFactory> mFactoryMap = new Dictionary<string, IConnectionFactory>();
        /// <summary>
        /// The queue map is keyed by the upper-cased queue name; the factory map uses the factory
        /// name exactly as given.
        /// </summary>
        private static Dictionary<string, IDestination> mQueueMap = new Dictionary<string, IDestination>();

        /// <summary>
        /// gets a pool definition based on the pool name given. If no pool by the name exists
        /// null is returned.
        /// Pool definitions have the following parameters. These parameters are found in
        /// app.config (appSettings section).
        /// "poolName.queueConnections" holds one or more connection factory names separated by "|", spaces or tabs.
        /// "poolName.poolType" is one of "random", "priority" or "roundrobin"; "random" is used when it is not set.
        /// "poolName.refreshHour" optionally holds the refresh hour.
        /// </summary>
        /// <param name="poolName">The name of the pool.</param>
        /// <returns>returns a valid pool configuration object if one definition is found for the given pool name. If the pool definition does
        /// not exist, null is returned.
        /// </returns>
        public static PoolConfig GetPool(string poolName)
        {
            string prop = ConfigurationManager.AppSettings[poolName + ".queueConnections"];
            if (prop != null)
            {
                // Empty entries are dropped, so "a| b" yields two names. A setting with only
                // separators produces no pool and returns null.
                string[] factoryNames = prop.Split(new char[] { '|', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (factoryNames != null && factoryNames.Length > 0)
                {
                    PoolConfig cfg = new PoolConfig();
                    cfg.Factories = factoryNames;
                    string type = ConfigurationManager.AppSettings[poolName + ".poolType"];
                    // A missing or empty pool type falls back to "random". An unknown pool type
                    // throws ConfigException instead.
                    if (type == null || type.Length == 0)
                        type = "random"; // just set to random in case on isn't set 
                    else
                        type = type.Trim();
                    if (String.Compare(type, "random", true) == 0)
                        cfg.Type = PoolConfig.PoolType.RANDOM;
                    else if (String.Compare(type, "priority", true) == 0)
                        cfg.Type = PoolConfig.PoolType.PRIORITY;
                    else if (String.Compare(type, "roundrobin", true) == 0)
                        cfg.Type = PoolConfig.PoolType.ROUNDROBIN;
                    else
                        throw new ConfigException("The system property " + poolName + ".poolType is " + "not recognized as a pool type");
                    string refreshHour = ConfigurationManager.AppSettings[poolName + ".refreshHour"];
                    if (refreshHour != null && refreshHour.Length > 0)
                    {
                        refreshHour = refreshHour.Trim();
                        // A refresh hour that is not a valid integer makes Int32.Parse throw
                        // FormatException, and no pool is returned.
                        cfg.RefreshHour = Int32.Parse(refreshHour);
                    }
                    return cfg;
                }
            }
            return null;
        }



        /// <summary>
        /// This method returns a XMS Destination object, based on the queue name
        /// passed to it. It populates the destination by using the name of the queue,
        /// looking up the name of a queue in the application settings.
        /// </summary>
        /// <param name="queueName">the queue name queueName is the name of the queue that is to be retrieved</param>
        /// <returns>Instance of IBM.XMS.IDestination associated with the queue passed in </returns>
        public static IBM.XMS.IDestination getDestination(string queueName)
        {
            IBM.XMS.IDestination destination;

            if (queueName == null)
            {
                throw new ConfigException("The required parameter '" + "queueName" + "' cannot be null");
            }

            //Check the cache first
            string key = queueName.ToUpper();
            // The lock is released before the destination is built, so two threads can both build
            // one. Only the first one built is cached, but the second caller still gets back the
            // object it built.
            lock (mQueueMap)
            {
                mQueueMap.TryGetValue(key, out destination);
                if (destination != null)
                {
                    return destination;
                }
            }
           

            //If destination is null, get destination from the application settings. 
            string qname = ConfigurationManager.AppSettings[queueName + ".queue.java.properties.property.QU"];
            XMSFactoryFactory xff = XMSFactoryFactory.GetInstance(XMSC.CT_WMQ);
            destination = null;
            // If no QU setting exists, the upper-cased logical name is used as the physical queue
            // name.
            if (qname != null)
            {
                destination = xff.CreateQueue(qname);
            }
            else
            {
                destination = xff.CreateQueue(queueName.ToUpper());
            }

            destination.SetIntProperty("deliveryMode", -2);
            destination.SetIntProperty("priority", -2);
            destination.SetIntProperty("targetClient", 0);
            destination.SetIntProperty("encoding", 273);

            // An EXP value that cannot be parsed is ignored, and the destination keeps its default
            // time to live.
            string qtimeout = ConfigurationManager.AppSettings[queueName + ".queue.java.properties.property.EXP"];
            if (qtimeout != null)
            {
                try
                {
                    destination.SetLongProperty("timeToLive", long.Parse(qtimeout));
                }
                catch (Exception)
                {
                }
            }
            lock (mQueueMap)
            {
                if (!mQueueMap.ContainsKey(key))
                    mQueueMap[key] = destination;
            }

            return destination;
        }


        /// <summary>
        /// This method returns a XMS Connection Factory object, based on the factoryName
        /// passed to it. It populates the ConnectionFactory object with the relevant
        /// data that should be associated with a WebsphereMQ XMS ConnectionFactory object.
        /// </summary>
        /// <param name="factoryName">factoryName is the name of the connection factory that needs
        /// to be enacted. This api uses the fact that each connection factory object is attached
        /// with a name so that all parameters are picked up from this name</param>
        /// <returns>Instance of IBM.XMS.IConnectionFactory based on the factoryName passed to it</returns>
        public static IBM.XMS.IConnectionFactory GetConnectionFactory(string factoryName)
        {
            IBM.XMS.IConnectionFactory connectionFactory;

            lock (mFactoryMap)
            {
                // The lookup is case-sensitive and does not check for null; a null factoryName
                // makes TryGetValue throw ArgumentNullException.
                mFactoryMap.TryGetValue(factoryName, out connectionFactory);
                if (connectionFactory != null)
                {
                    return connectionFactory;
                }
            }

            NameValueCollection collection = ConfigurationManager.AppSettings;

            string host = null;
            string port = null;

            XMSFactoryFactory xff = XMSFactoryFactory.GetInstance(XMSC.CT_WMQ);

            connectionFactory = xff.CreateConnectionFactory();

            // Every app setting is scanned, and keys are matched against the factory prefix
            // ignoring case.
            for (int i = 0; i < collection.Count; i++)
            {
                string key = collection.GetKey(i);
                if (key.StartsWith(factoryName + ".queueConnection.java.properties.property",
                        StringComparison.CurrentCultureIgnoreCase))
                {

                    string val = collection.Get(i);
                    if (val != null)
                    {
                        // The extra character skipped after the prefix is the '.' before the
                        // suffix. For example, "F.queueConnection.java.properties.property.HOST"
                        // yields "HOST". Unknown suffixes are ignored.
                        string prop = key.Substring((factoryName + ".queueConnection.java.properties.property").Length + 1);
                        if (String.Compare(prop, "TRAN", true) == 0)
                        {
                            // TRAN, MBS, PORT and PINT must be integers; anything else makes
                            // Int32.Parse throw, and nothing is cached.
                            connectionFactory.SetIntProperty("XMSC_WMQ_CONNECTION_MODE", Int32.Parse(val));
                        }
                        else if (String.Compare(prop, "MBS", true) == 0)
                        {
                            connectionFactory.SetIntProperty("XMSC_WMQ_MSG_BATCH_SIZE", Int32.Parse(val));
                        }
                        else if (String.Compare(prop, "TM", true) == 0)
                        {
                            connectionFactory.SetStringProperty("XMSC_WMQ_TEMPORARY_MODEL", val);
                        }
                        else if (String.Compare(prop, "HOST", true) == 0)
                        {
                            connectionFactory.SetStringProperty("XMSC_WMQ_HOST_NAME", val);
                            host = val;
                        }
                        else if (String.Compare(prop, "PORT", true) == 0)
                        {
                            connectionFactory.SetIntProperty("XMSC_WMQ_PORT", Int32.Parse(val));
                            port = val;
                        }
                        else if (String.Compare(prop, "CHAN", true) == 0)
                        {
                            connectionFactory.SetStringProperty("XMSC_WMQ_CHANNEL", val);
                        }
                        else if (String.Compare(prop, "PINT", true) == 0)
                        {
                            connectionFactory.SetIntProperty("XMSC_WMQ_POLLING_INTERVAL", Int32.Parse(val));
                        }
                    }
                }
            }
            // HOST and PORT are required and are checked only after the scan, so a factory missing
            // either one is never cached.
            if (host == null || host.Length == 0)
            {
                throw new ConfigException("The connection class property " + factoryName + ".queueConnection.java.properties.property.HOST was not " + "specified in the application properties");
            }
            if (port == null || port.Length == 0)
            {
                throw new ConfigException("The connection class property " + factoryName + ".queueConnection.java.properties.property.PORT was not " + "specified in the application properties");
            }
            // As with destinations, a factory built by another thread in the meantime wins the
            // cache slot.
            lock (mFactoryMap)
            {
                if (!mFactoryMap.ContainsKey(factoryName))
                    mFactoryMap[factoryName] = connectionFactory;
            }

            return connectionFactory;
        }
    }
}
