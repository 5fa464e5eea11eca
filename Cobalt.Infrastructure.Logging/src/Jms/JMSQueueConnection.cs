using System;
using IBM.XMS;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// This class represent an actual queue connection.  The underlying
	/// connection is obtained from the JMSManager class, which manages a
	/// single shared connection per queue connection name.
	/// 
	/// Example:
	/// JMSQueueConnection conn = new JMSQueueConnection("TEST");
	/// </summary>
	internal class JMSQueueConnection 
	{
		private IConnection queueConnection;
		private string queueConnectionName;

		// this is a package visible ctor
		internal JMSQueueConnection (string queueConnectionName) 
		{
			this.queueConnectionName = queueConnectionName;
			// The IConnection is shared with every other JMSQueueConnection that uses the same
			// name, so closing it affects all of them.
			this.queueConnection = JMSManager.getQueueConnection(queueConnectionName);
		}

		/// <summary>
		/// returns the underlying XMS connection
		/// </summary>
		internal IConnection getQueueConnection() 
		{
			return queueConnection;
		}

		/// <summary>
		/// internal use only
		/// </summary>
		internal string getQueueConnectionName() 
		{
			return queueConnectionName;
		}

		/// <summary>
		/// internal use to close this connection, don't use publicly, instead use
		/// the JMSManager class to close the session.
		/// </summary>
		internal void close() 
		{
			try 
			{
				// Close errors are ignored.
				queueConnection.Close();
			} 
			catch (Exception) {}
		}
	}
}
