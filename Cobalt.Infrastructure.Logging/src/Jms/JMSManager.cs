using System;
using IBM.XMS;
using System.Collections;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// Manages all JMS queue connections.  This class builds
	/// on pre-existing XMS classes, simplifying JMS operations.
	/// Rather than using createion factories and consistently
	/// re-creating connections/sessions, this class will utilize
	/// the existing connection if it exists.  However, if a connection
	/// is closed or lost, then it will re-create a new connection
	/// seemlessly.
	/// 
	/// Example:
	/// // last layer... sending a message to the queue
	/// JMSQueueProducer producer = JMSManager.getQueueProducer("cobalt", "orderqueue");
	/// producer.sendTextMessage("new order received");
	/// </summary>
	public class JMSManager
	{
		// Hashtable containing all queue connections managed by 
		// this class. Key is the queue connection name.
		private static Hashtable queueConnections = new Hashtable();

		/// <summary>
		/// This method returns a JMS queue producer based upon the queue connection
		/// name parameter.  The queue producer class can then be used to send JMS
		/// messages to the queue.
		/// </summary>
		public static JMSQueueProducer getQueueProducer(string queueConnectionName, string queueName) 
		{
			if ((queueConnectionName == null) || (queueName == null)) 
			{
				throw new ArgumentException("Queue connection name (" + queueConnectionName + ") and queue name (" + queueName + ") must both be valued");
			}

			return new JMSQueueProducer(queueConnectionName, queueName);
		}

		/// <summary>
		/// Queue producer impl that balances messages onto the specified queue using
		/// all queue connections in the specified pool.
		/// </summary>
		/// <param name="queueConnectionPoolName"></param>
		/// <param name="queueName"></param>
		/// <returns></returns>
		public static JMSQueueProducer getQueueProducerFromPool(string queueConnectionPoolName, string queueName) 
		{
			if ((queueConnectionPoolName == null) || (queueName == null)) 
			{
				throw new ArgumentException("Queue connection pool name (" + queueConnectionPoolName + ") and queue name (" + queueName + ") must both be valued");
			}

			string[] qconNames;
			JMSQueueProducer ret;
			System.Exception exc;

			// get the names of the queue connections in this pool
			qconNames = JMSUtilities.getQueueConnectionNamesFromPool(queueConnectionPoolName);

			// generate a random queue connection to start with
			int idx;
			idx = (new Random()).Next();
			if (idx < 0)
				idx = -idx;
			// A negative result is made positive before the modulo, so idx always lands in 0 ..
			// Length-1. For example, with 3 names a draw of 7 gives index 1.
			idx = idx % qconNames.Length;

			int start;
			start = idx;

			bool found;
			found = false;
			ret = null;
			exc = null;
			// Starting from the random index, each connection is tried in turn with wrap-around
			// until one succeeds or the loop returns to the start index.
			while (!found)
			{
				try
				{
					ret = new JMSQueueProducer(qconNames[idx], queueName);
					found = true;
				}
				catch (System.Exception e)
				{
					exc = e;
					
					idx++;
					if (idx == qconNames.Length)
						idx = 0;
					if (idx == start)
						found = true;
				}
			}

			// ret is null only when every connection failed; exc then holds the last failure.
			if (ret == null)
				throw new System.Exception("Unable to establish a connection.  Example exception is " + exc.ToString() );

			return ret;
		}

		public static JMSQueueConsumer getQueueConsumer(string queueConnectionName, string queueName) 
		{
			if ((queueConnectionName == null) || (queueName == null)) 
			{
				throw new ArgumentException("Queue connection name (" + queueConnectionName + ") and queue name (" + queueName + ") must both be valued");
			}

			return new JMSQueueConsumer(queueConnectionName, queueName);
		}

		/// <summary>
		/// For internal use actually.  This method gets the actual connection.  In the event that a connection
		/// is closed or lost, then is will re-create the connection. Calling classes such as JMSQueueProducer
		/// and JMSQueueConsume encapsulate this JMSQueueConnection class.
		/// </summary>
		internal static IConnection getQueueConnection(string queueConnectionName) 
		{
			// The check and the add are both inside the lock, so two threads cannot both create
			// and add a connection under the same name.
			lock (queueConnections) 
			{
				IConnection queueConnection = (IConnection)queueConnections[queueConnectionName];

				if (queueConnection == null) 
				{

					// create a new connection and return it
					queueConnection = JMSUtilities.getQueueConnection(queueConnectionName);

					queueConnections.Add(queueConnectionName, queueConnection);
				}

				return queueConnection;
			}
		}


		/// <summary>
		/// This method is used to remove a specific queue connection from our managed storage. This
		/// should be called when a queue connection becomes invalid so that it isn't continually used.
		/// </summary>
		internal static void removeQueueConnection(string queueConnectionName, IConnection queueConnection) 
		{
			lock (queueConnections) 
			{
				// The entry is removed only if it is still the same connection that failed, so a
				// newer replacement made by another thread is left in place.
				IConnection curQC = (IConnection)queueConnections[queueConnectionName];

				if ((curQC != null) && (curQC.Equals(queueConnection)))
				{
					queueConnections.Remove(queueConnectionName);
				}

				// try to close the connection
				try 
				{
					// The connection passed in is closed even when it was no longer the stored
					// one.
					queueConnection.Close();
				}
				catch (Exception) {} // we don't care, just make sure we remove it
			}
		}
	}
}
