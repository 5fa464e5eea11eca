using System;
using IBM.XMS;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// This class is used to encapsulate the XMS session facilities.  There
	/// are many properties that are associated with this class, as well as
	/// there really is a need to have more than one session per connection.
	/// In fact, though this class really extends that function, as it is
	/// typically best not to have more than one session to have a true
	/// thread-safe queue connection interaction.
	/// 
	/// Example:
	/// JMSQueueSession conn = new JMSQueueSession("TEST");
	/// </summary>
	internal class JMSQueueSession
	{
		private JMSQueueConnection queueConnection;
		private ISession queueSession;
		
		public JMSQueueSession(string queueConnectionName) 
		{

			queueConnection = new JMSQueueConnection(queueConnectionName);

			try 
			{
				// Sessions are non-transacted and use automatic acknowledgement.
				queueSession = queueConnection.getQueueConnection().CreateSession(false, IBM.XMS.AcknowledgeMode.AutoAcknowledge);
			} 
			catch (XMSException ex) 
			{
				// The failure is passed to examineXMSException so that a fatal connection is
				// removed from the shared table before the exception is rethrown.
				JMSUtilities.examineXMSException(queueConnection, ex);
				throw ex;
			}
		}


		/// <summary>
		/// publicly available, you are typically going to always call this method
		/// rather than getJMSQueueConnection to ge tthe actual connection, since
		/// you need this object to actually send/receive messages.
		/// </summary>
		public ISession getQueueSession() 
		{
			return queueSession;
		}

		/// <summary>
		/// This method could be used if you are interested in getting the actual
		/// JMSQueueConnection object.
		/// </summary>
		public JMSQueueConnection getQueueConnection() 
		{
			return queueConnection;
		}

		/// <summary>
		/// This method should actually only be used internally.  Please see the
		/// JMSQueueProducer and JMSQueueConsumer.close() methods for closing
		/// the queue connection/session. This method
		/// simply closes the queue session.
		/// </summary>
		internal void close() 
		{
			try 
			{
				// Only the session is closed here; the shared connection stays open.
				queueSession.Close();
			} 
			catch (Exception) {}
		}
	}
}
