using System;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System.Diagnostics;
using System.Configuration;

using Cobalt.Infrastructure.Logging.Jms;
using Cobalt.Infrastructure.Logging.Jms.QueueMiddleware;

namespace Cobalt.Infrastructure.Logging
{
	/// <summary>
	/// This class will append each log message to the a JMS queue.
	/// 
	/// </summary>
	public class JMSQueueAppender : AppenderSkeleton
	{
		public JMSQueueAppender() {}

		private string mQueueName;
		public string QueueName
		{
			get
			{
				return mQueueName;
			}
			set
			{
				mQueueName = value;
			}
		}

		private string mQueueConnectionName;
		public string QueueConnectionName
		{
			get
			{
				return mQueueConnectionName;
			}
			set
			{
				mQueueConnectionName = value;
			}
		}

		private string mQueueConnectionPoolName;
		public string QueueConnectionPoolName
		{
			get
			{
				return mQueueConnectionPoolName;
			}
			set
			{
				mQueueConnectionPoolName = value;
			}
		}

		/// <summary>
		/// The value is in milliseconds; values of zero or below are ignored and the previous value
		/// is kept.
		/// </summary>
		private long mThrowAwayTimeAfterConnFailures	= 5 * 60 * 1000;	// default five minutes
		public long ThrowAwayTimeAfterConnFailures
		{
			get
			{
				return mThrowAwayTimeAfterConnFailures;
			}
			set
			{
				if (value > 0)
				{
					mThrowAwayTimeAfterConnFailures = value;
				}
			}
		}
	
		private int mMaxConnectionFailures				= 5;
		public int MaxConnectionFailures
		{
			get
			{
				return mMaxConnectionFailures;
			}
			set
			{
				mMaxConnectionFailures = value;
			}
		}

		/// <summary>
		/// Values of zero or below are ignored.
		/// </summary>
		private int mLogSendErrorFrequency				= 10000;
		public int LogSendErrorFrequency
		{
			get
			{
				return mLogSendErrorFrequency;
			}
			set
			{
				if (value > 0)
				{
					mLogSendErrorFrequency = value;
				}
			}
		}

		private int mFailedWriteAttempts				= 0;
		private long mLastFailureTimeStamp				= 0;
		private bool mConfigErrorReported				= false;
		
		/// <summary>
		/// Called once all of this appender's properties are set.
		/// </summary>
		public void activateOptions()
		{
		}


		protected override void OnClose ()
		{
		}
	
		/// <summary>
		/// This method is overwritten from its superclass. This method gets called when a message is logged to this appender.
		/// </summary>
		/// <param name="loggingEvent">a specific log message logged by client application</param>
		protected override void Append(LoggingEvent loggingEvent)
		{
			// Enhanced to allow pools to be used that balance writes across two
			// TIBCO instances.  Pool names must be specified in a second location prioprer to the usual
			// location for queue connections {pool name}.queueConnections which will have a |
			// seperated list of queue connection names to which the pool represents.  Often times these 
			// queue connections represent each TIBCO instance.
			string connectionName = mQueueConnectionPoolName;
			// The pool name wins over the single connection name; an empty string counts the same
			// as an unset value.
			if ((connectionName == null) || (connectionName.Length == 0))
				connectionName = mQueueConnectionName;

			if ((connectionName == null) || (connectionName.Length == 0))
			{
				// A single flag covers both configuration errors, so only the first one found is
				// ever written to the event log.
				if (!mConfigErrorReported)
				{
					logError("The JMSQueueAppender must define a queueConnectionName or queueConnectionPoolName", null);
					mConfigErrorReported = true;
				}
				return;
			}

			if ((mQueueName == null) || (mQueueName.Length == 0))
			{
				if (!mConfigErrorReported)
				{
					logError("The JMSQueueAppender must define a queueName", null);
					mConfigErrorReported = true;
				}
				return;
			}
		
			string msg;
			long now;
				
			// msg may not be sent at this time due to middleware connection failures.
			if (mFailedWriteAttempts >= mMaxConnectionFailures) 
			{
				// DateTime ticks are 100 ns units, so dividing the difference by 10000 gives
				// milliseconds; 300000 ms is the five minute default.
				now = DateTime.Now.Ticks;					// as of 100 nano seconds

				// While the pause is running every event is dropped without trying to send it.
				if (((now - mLastFailureTimeStamp) / TimeSpan.TicksPerMillisecond) < mThrowAwayTimeAfterConnFailures)	// converting to millis
				{
					return;
				}

				// Once the pause ends, the count is set one below the limit, so a single further
				// failure starts a new pause right away.
				mFailedWriteAttempts = mMaxConnectionFailures - 1;
			}

			// make sure we're not logging the middleware outbound messages inbound
			Object obj;
			obj = loggingEvent.MessageObject;
			// Entries flagged loggedFromMiddleware are skipped so that messages about the queue
			// layer are not fed back into the queue.
			if ((obj != null) && (obj is LogRecord))
			{
				if (((LogRecord)obj).getValue("loggedFromMiddleware") != null)
				{
					return;
				}
			}

			// get the message by using the layout or just toString() if no layout defined
			if (Layout != null)
			{
				msg = RenderLoggingEvent(loggingEvent);
			}
			else
			{
				// use jms 'object' message
				obj = loggingEvent.MessageObject;
				// With no layout and a null message object there is nothing to send, so the event
				// is dropped.
				if (obj != null)
				{
					msg = obj.ToString();
				}
				else
				{
					// Trick.  There is no layout, and the message object is null.  This should mean that the
					// caller is getting ready to set the message (via configureMessage()), and then they will
					// call this method (Append) again...
					return;
				}
			}

			try
			{
				Send(msg, connectionName);
				mFailedWriteAttempts = 0;
			}
			catch (Exception)
			{
			
				// The failure time is taken on the first failure, so the pause is measured from
				// that failure and not from the retry.
				mLastFailureTimeStamp = DateTime.Now.Ticks;
				mFailedWriteAttempts++;

				// if we haven't sent yet, try one more time.
				try
				{
					// This is one immediate retry; if it fails the error goes to the event log and
					// the failure count stays raised.
					Send(msg, connectionName);
					mFailedWriteAttempts = 0;
				}
				catch (Exception e2)
				{

					logError("Cound not append to appender named [" + Name + "].", e2);
				}
			
			}
		
		}

		private void Send(string message, string factoryOrPoolName)
		{
			// An empty rendered message is dropped without opening a connection.
			if ((message == null) || (message.Length == 0))
			{
				return;
			}

			Connection conn;

			conn = ConnectionManager.Manager.GetConnection(factoryOrPoolName);

			// TTL set to six hours.  Time is in ms.
			conn.Submit(mQueueName, message, null, (6L * 60L * 60L * 1000L));
		}

		private void logError(string message, Exception e)
		{
			// The instanceName app setting is added to the event log source text only when it is
			// present.
			string instanceName = ConfigurationManager.AppSettings["instanceName"];
			string name;
			
			name = "JMSQueueAppender - Appender Name [" + Name + "]";
			if (instanceName != null)
				name += "(" + instanceName + ")";
			name += ": ";

			WindowsEventWriter.CreateSource();
			if (e != null)
				WindowsEventWriter.Write(name + message + ", Error=" + e.ToString(), EventLogEntryType.Error);
			else
				WindowsEventWriter.Write(name + message, EventLogEntryType.Error);
		}

		public bool requiresLayout()
		{
			return true;
		}
	}

}
