using System;
using System.IO;
using System.Text;
using IBM.XMS;
using IBM.WMQ;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// The queue consumer, is used for consuming messages from a JMS queue.  This class wraps
	/// the XMS classes for simpler use within the Cobalt infrastructure.
	/// 
	/// Example:
	/// // last layer... receiving messages from the queue
	/// JMSQueueConsumer consumer = JMSManager.getQueueConsumer("cobalt", "orderqueue");
	/// String msg;
	/// while(true)
	/// {
	///		msg = consumer.receiveMessage(-1);
	/// }
	/// 
	/// </summary>
	public class JMSQueueConsumer 
	{
		private JMSQueueSession queueSession;
		private IMessageConsumer queueConsumer;
		private IDestination queue;
		private bool sessionClosed;

		// this is a package visibility ctor
		internal JMSQueueConsumer(string queueConnectionName, string queueName) 
		{
			// The session is created first so that later failures can close it before the
			// exception is rethrown.
			queueSession = new JMSQueueSession(queueConnectionName);
			
			try 
			{
				// try to get the destination
				queue = JMSUtilities.getQueue(queueName);
			}
			catch (Exception ex) 
			{
				try 
				{
					queueSession.close();
				} 
				catch (Exception) {}
				throw ex;
			}

			try 
			{
				queueConsumer = queueSession.getQueueSession().CreateConsumer(queue);
			}

			catch (XMSException ex)
			{
				// Running the exception through examineXMSException may drop the shared connection
				// before the session is closed.
				JMSUtilities.examineXMSException(queueSession.getQueueConnection(), ex);
				try 
				{
					queueSession.close();
				} 
				catch (Exception) {}
				throw ex;
			}
		}

		/// <summary>
		/// internal use only
		/// </summary>
		internal void close()
		{
			sessionClosed = true;
			try 
			{
				queueSession.close();
			} 
			catch (Exception) {}
		}

		/// <summary>
		/// This method provides the caller a way to determine whether or
		/// not there was an error with the underlying connection.  Thus, they
		/// can choose to reinstantiate once in error-mode.
		/// 
		/// </summary>
		/// <returns>true if the queue connection/session is no longer viable</returns>
		public bool getSessionClosed() 
		{
			return sessionClosed;
		}

		/// <summary>
		/// receive a message indefinately on the queue
		/// </summary>
		/// <returns>the message in the queue</returns>
		public string receiveMessage()
		{
			return receiveMessage(0);
		}

		/// <summary>
		/// receive a message on the queue with a timeout in milliseconds.
		/// Pass 0 for the waitTime to wait indefinately for a message
		/// </summary>
		/// <param name="waitTime">0 to wait indefinately or way in ms for the timeout</param>
		/// <returns>the message, or null if a timeout reached</returns>
		public string receiveMessage(long waitTime) 
		{
			if (sessionClosed) 
			{
				throw new Exception("Unable to send the text message.  Queue connection/session is closed.  Please re-create JMSQueueConsumer");
			}

			IMessage message = null;

			try 
			{
				// A waitTime of zero or below blocks until a message arrives; only a positive
				// value sets a timeout.
				if (waitTime > 0)
				{
					message = queueConsumer.Receive(waitTime);
				}
				else
				{
					message = queueConsumer.Receive();
				}
			} 
			catch (XMSException ex)  
			{
				// sessionClosed becomes true only for errors that examineXMSException treats as
				// fatal, and the caller must then create a new consumer.
				sessionClosed = JMSUtilities.examineXMSException(queueSession.getQueueConnection(), ex);
				throw ex;
			}

			if (message != null) 
			{
				if (message is ITextMessage) 
				{
					return getTextMessage(message);
				}
				else if (message is IBytesMessage)
				{
					return getBytesMessage(message);
				}
				else
				{
					throw new Exception("Message is of unknown type " + message.GetType().FullName);
				}
			}
			return null;
		}

		/// <summary>
		/// internal use for decoding text message
		/// </summary>
		private string getTextMessage(IMessage msg)
		{
			return ((ITextMessage)msg).Text;
		}

		/// <summary>
		/// internal use to decode bytes message
		/// </summary>
		private string getBytesMessage(IMessage msg)
		{
			((IBytesMessage)msg).ReadByte();
			((IBytesMessage)msg).ReadInt();
			// The leading byte and int are skipped first, which is the reverse of the layout
			// written by sendBytesMessage. The rest is read in 256 byte chunks until ReadBytes
			// returns a negative value.
			byte[] bytes = new byte[256];

			MemoryStream ms = new MemoryStream(256);
			int len;
			while (true)
			{
				len = ((IBytesMessage)msg).ReadBytes(bytes);
				if (len < 0)
					break;

				ms.Write(bytes, 0, len);
			}
			ms.Close();
			bytes = ms.ToArray();
			UTF8Encoding e = new UTF8Encoding();
			// The payload is decoded as UTF-8, the same encoding sendBytesMessage uses.
			return e.GetString(bytes);
		}
	}
}
