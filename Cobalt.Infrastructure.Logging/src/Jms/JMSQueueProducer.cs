using System;
using System.Text;
using IBM.XMS;
using IBM.WMQ;

namespace Cobalt.Infrastructure.Logging.Jms
{
	/// <summary>
	/// The queue producer, is used for sending messages to a JMS queue.  This class wraps
	/// the XMS classes for simpler use within the Cobalt infrastructure.
	/// 
	/// Example:
	/// // last layer... sending a message to the queue
	/// JMSQueueProducer producer = JMSManager.getQueueProducer("cobalt", "orderqueue");
	/// producer.sendTextMessage("This is the message");
	/// </summary>
	public class JMSQueueProducer
	{
		private JMSQueueSession queueSession;
		private IMessageProducer queueProducer;
		private IDestination queue;
		private bool sessionClosed;

		// this is a package visibility ctor
		internal JMSQueueProducer(string queueConnectionName, string queueName) 
		{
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
				queueProducer = queueSession.getQueueSession().CreateProducer(queue);
				// Messages are sent non-persistent.
				queueProducer.DeliveryMode =  DeliveryMode.NonPersistent;
			}

			catch (XMSException ex)
			{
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
		/// This method provides the caller a way to close the current
		/// queue connection/session.  It is recommended to always use this
		/// method to close an existing connection, rather than calling the underlying
		/// connection manager.
		/// </summary>
		public void close()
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
		/// This method sends a text message to the queue.
		/// </summary>
		/// <param name="textMessage">The message to be sent.</param>
		public void sendTextMessage(string textMessage) 
		{

			if (sessionClosed)
			{
				throw new Exception("Unable to send the text message.  Queue connection/session is closed.  Please re-create JMSQueueProducer");
			}

			// A null message is skipped without sending and without any error.
			if (textMessage != null) 
			{
				try 
				{
					IMessage message = queueSession.getQueueSession().CreateTextMessage();
					// IBM formatted as MQFMT_STRING == 1 is the standard, MQFMT_NONE == 0 is also valid
					message.SetIntProperty("FORMAT", 1);
					((ITextMessage)message).Text = textMessage;
					queueProducer.Send(message);
				} 
				catch (XMSException ex)
				{
					// After a fatal error every later send throws until a new producer is created.
					sessionClosed = JMSUtilities.examineXMSException(queueSession.getQueueConnection(), ex);
					throw ex;
				}
			}
		}

		/// <summary>
		/// This method sends a bytes message to the queue, based upon the String message provided.  The JMS
		/// message is created and initialized automatically inside this method.
		/// </summary>
		public void sendBytesMessage(string textMessage) 
		{
			if (sessionClosed) 
			{
				throw new Exception("Unable to send the text message.  Queue connection/session is closed.  Please re-create JMSQueueProducer");
			}

			if (textMessage != null) 
			{
				try 
				{
					IMessage message = queueSession.getQueueSession().CreateBytesMessage();
					UTF8Encoding enc = new UTF8Encoding();
					// The wire layout is one marker byte of 1, then the UTF-8 byte length as an
					// int, then the bytes themselves.
					byte[] strBytes = enc.GetBytes(textMessage);
					((IBytesMessage)message).WriteByte((byte)1);
					((IBytesMessage)message).WriteInt(strBytes.Length);
					((IBytesMessage)message).WriteBytes(strBytes);
					queueProducer.Send(message);
				} 
				catch (XMSException ex)
				{
					sessionClosed = JMSUtilities.examineXMSException(queueSession.getQueueConnection(), ex);
					throw ex;
				}
			}
		}
	}
}
