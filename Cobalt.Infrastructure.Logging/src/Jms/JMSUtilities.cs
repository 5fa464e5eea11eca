using System;
using System.Configuration;
using System.Collections;
using IBM.XMS;
using IBM.WMQ;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// This is an internal use class only.  This class provides
	/// all the required utility methods for interfacing with JMS
	/// via a JMS provider.
	/// </summary>
	internal class JMSUtilities 
	{
		/// <summary>
		/// Returns a queue connection that can be used to establish a queue session.
		/// </summary>
		/// <param name="queueConnectionName">queue connection name</param>
		/// <returns></returns>
		internal static IConnection getQueueConnection(string queueConnectionName) 
		{

			// get the queue connection from the factory
			XMSFactoryFactory aFact = XMSFactoryFactory.GetInstance(XMSC.CT_WMQ);
			IConnectionFactory factory = aFact.CreateConnectionFactory();

			// set the queue connection properties from the properties file
			bool foundProps = false;

			string[] keys = ConfigurationManager.AppSettings.AllKeys;
			string key;
			string value;
			string queueConnPropName;
			// App setting keys take the form
			// {name}.queueConnection.java.properties.property.{PROP}; the + 1 skips the dot before
			// PROP. Matching PROP names ignores case.
			for (int i= 0; i < keys.Length; i++) 
			{
				key = keys[i];
				value = ConfigurationManager.AppSettings[key];
				if ((key != null) && (value != null)) 
				{
					// try to find the queue connection properties
					if (key.StartsWith(queueConnectionName + ".queueConnection.java.properties.property")) 
					{

						// queue connection properties are all type string
						queueConnPropName = key.Substring((queueConnectionName + ".queueConnection.java.properties.property").Length + 1);

							// Transaction mode
						if (String.Compare(queueConnPropName, "TRAN", true) == 0)
						{
							// int.Parse throws on a value that is not a number, and that exception
							// propagates to the caller.
							factory.SetIntProperty( "XMSC_WMQ_CONNECTION_MODE", int.Parse(value) );
							foundProps = true;
						}
							// Message batch size
						if (String.Compare(queueConnPropName, "MBS", true) == 0)
						{
							factory.SetIntProperty( "XMSC_WMQ_MSG_BATCH_SIZE", int.Parse(value) );
							foundProps = true;
						}
						// Temporary Model
						if (String.Compare(queueConnPropName, "TM", true) == 0)
						{
							factory.SetStringProperty( "XMSC_WMQ_TEMPORARY_MODEL", value);
							foundProps = true;
						}
						// Queue manager host name
						if (String.Compare(queueConnPropName, "HOST", true) == 0)
						{
							factory.SetStringProperty( "XMSC_WMQ_HOST_NAME", value );
							foundProps = true;
						}
						// Queue manager port number
						if (String.Compare(queueConnPropName, "PORT", true) == 0)
						{
							factory.SetIntProperty( "XMSC_WMQ_PORT", int.Parse(value) );
							foundProps = true;
						}
						// Queue manager channel name
						if (String.Compare(queueConnPropName, "CHAN", true) == 0)
						{
							factory.SetStringProperty( "XMSC_WMQ_CHANNEL", value );
							foundProps = true;
						}
					// polling interval
						if (String.Compare(queueConnPropName, "PINT", true) == 0)
						{
							factory.SetIntProperty( "XMSC_WMQ_POLLING_INTERVAL", int.Parse(value) );
							foundProps = true;
						}
					}
				}
			}

			// if there were no props for the queue connection, then log an error
			if (!foundProps) 
			{
				// At least one recognised property is required; an unrecognised PROP does not
				// count toward this.
				throw new System.Exception("Failed to find queue connection properties for " + queueConnectionName);
			}

			// get a connection
			IConnection conn = factory.CreateConnection();

			try 
			{
				// If Start fails the connection is closed so that it is not left half open before
				// rethrowing.
				conn.Start();	// Opens the initial connection.
			}
			catch (System.Exception ex)
			{
				try 
				{
					conn.Close();
				} 
				catch (Exception) {}

				throw ex;
			}

			return conn;
		}

		/// <summary>
		/// Returns a queue destination given a particular name of a queue.  The queue
		/// is a JMS queue based upon associated properties for this queue name.
		/// </summary>
		/// <param name="queueName">the queue name</param>
		/// <returns>a JMS queue to operate upon</returns>
		internal static IDestination getQueue(string queueName) 
		{

			// lookup queue name for queue props, which will then associate
			// a particular queue provider
			string queueQueue = ConfigurationManager.AppSettings[queueName + ".queue.java.properties.property.QU"];

			
			// The QU setting is required; EXP is optional, and a value that cannot be parsed is
			// ignored without error.
			if (queueQueue != null) 
			{
				// create the destination
				XMSFactoryFactory fact = XMSFactoryFactory.GetInstance(XMSC.CT_WMQ);
				IDestination queue = fact.CreateQueue(queueQueue);

				// for WebSphereMQ, set some desired attributes mainly used for producers
				queue.SetIntProperty("deliveryMode", -2);
				queue.SetIntProperty("priority", -2);
				queue.SetIntProperty("targetClient", 0);	// JMS or MQ
				queue.SetIntProperty("encoding", 273); 

				// check to see if there is an expiry property for this queue
				string queueExp = ConfigurationManager.AppSettings[queueName + ".queue.java.properties.property.EXP"];
				if (queueExp != null) 
				{
					try 
					{
						queue.SetLongProperty("timeToLive", long.Parse(queueExp));
					} 
					catch (Exception) 
					{
					}
				}

				return queue;
			}


			// no queue defined for this queue name
			throw new System.Exception( "Failed to find queue definition for queue " + queueName);
		}

		internal static bool examineXMSException(JMSQueueConnection queueConnection, XMSException exception) 
		{
			// some errors are to be ignored so we can continue using the connection/session.  Others
			// are non-recoverable and mean we need to re-initialize our connection, session and perhaps
			// even queue

			string exCompare = exception.ErrorCode;

			// When an MQ exception is linked, its numeric reason code replaces the XMS error code
			// in the comparison.
			if (exception.LinkedException != null && exception.LinkedException is IBM.WMQ.MQException)
			{
				MQException mqe = (MQException)exception.LinkedException;
				exCompare = Convert.ToString(mqe.ReasonCode);
			}

			if (exCompare != null) 
			{
				// These three codes are treated as recoverable, so the connection is kept and
				// false is returned.
				if (exCompare.Equals("2085") || 
					exCompare.Equals("2016") ||
					exCompare.Equals("2051"))
				{
					// ignore the exception, problem within connection set up
					return false;
				}
			}

			// remove the queue connection since it is bad.  When the calling class calls 
			// the JMSManager.getQueueConnection it will either get a fresh connection or
			// one that is still good.
			JMSManager.removeQueueConnection(queueConnection.getQueueConnectionName(), queueConnection.getQueueConnection());
			// Every other error removes the connection from the shared table, so the next lookup
			// creates a new one.
			return true;	// the queue connection is bad and must be re-instantiated
		}

		internal static string[] getQueueConnectionNamesFromPool(string queueConnectionPoolName)
		{
			string qcons;

			qcons = ConfigurationManager.AppSettings[queueConnectionPoolName + ".queueConnections"];
			if (qcons != null)
			{
				qcons = qcons.Trim();
				if (qcons.Length > 0)
				{
					char[] splitter = {'|'};
					// The names are separated by '|' and are not trimmed one by one, so spaces
					// around a '|' remain part of the names.
					return qcons.Split(splitter);
				}
				else
					throw new Exception("Queue connection pool " + queueConnectionPoolName + " has no queue connections defined");
			}
			else
				throw new Exception("Queue connection pool " + queueConnectionPoolName + " not found");
		}

	}
}
