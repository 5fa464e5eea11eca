using System;
using System.Collections.Generic;
using System.Threading;
using IBM.WMQ;
using IBM.XMS;

namespace Cobalt.Infrastructure.Logging.Jms.QueueMiddleware
{
    /// <summary>
    /// This class produces messages that are put on a queue.
    /// </summary>
    internal class Producer
    {
        private ISession mSession;
        private IDestination mDestination;
        private IMessageProducer mSender;
        private long mSuccessfulWrites;
        private object mWriteLock = new object();

        /// <summary>
        /// Produces objects on a queue.
        /// </summary>
        /// <param name="destination">destination is the name of the queue on which 
        ///    messages are placed</param>
        /// <param name="connection">connection is the IBM.XMS.IConnection object that 
        ///    is used to talk to the underlying queue manager</param>
        public Producer(IDestination destination, IConnection connection)
        {
            if (destination == null)
            {
                throw new MiddlewareException("The required parameter '" + "destination" + "' cannot be null when calling the " + "Producer" + " constructor");
            }
            if (connection == null)
            {
                throw new MiddlewareException("The required parameter '" + "connection" + "' cannot be null when calling the " + "Producer" + " constructor");
            }

            mDestination = destination;
            // Any XMS failure while opening the session or producer is rethrown as
            // MiddlewareException, so callers only ever see that one type from construction.
            try
            {
                // A non-transacted session with automatic acknowledgement means each Send
                // completes on its own and nothing needs a later commit.
                this.mSession = connection.CreateSession(false, AcknowledgeMode.AutoAcknowledge);
                this.mSender = mSession.CreateProducer(mDestination);
                // Timestamps and message IDs are turned off; the correlation ID set in Write is
                // what tells messages apart.
                this.mSender.DisableMessageTimestamp = true;
                this.mSender.DisableMessageID = true;
                this.mSender.DeliveryMode = DeliveryMode.NonPersistent;
                // The default lifetime is 43200000 ms, which is 12 hours (12 * 60 * 60 * 1000).
                // Write passes its own expiry to Send for each message.
                this.mSender.TimeToLive = 43200000;
            }
            catch (XMSException e)
            {
                string reason = e.ErrorCode;
                // When the queue manager supplies a linked MQException, its numeric reason code
                // replaces the XMS error code in the message text.
                if (e.LinkedException != null && e.LinkedException is MQException)
                {
                    MQException exc = (MQException)e.LinkedException;
                    reason = Convert.ToString(exc.ReasonCode);
                }
                // No Producer exists to close a session that was already opened, so it is closed here.
                try
                {
                    if (this.mSession != null) this.mSession.Close();
                }
                catch (Exception)
                {
                }
                throw new MiddlewareException("Cannot open output queue " + mDestination.Name + " " + reason + " " + e.Message, e);
            }
        }

        public virtual IDestination Destination
        {
            get
            {
                return mDestination;
            }

        }

        /// <summary>
        /// The count is read with Interlocked.Read because a 64-bit read is not atomic on 32-bit
        /// processes and Write updates the count outside the lock.
        /// </summary>
        public virtual long WriteCount
        {
            get
            {
                return Interlocked.Read(ref mSuccessfulWrites);
            }

        }

        /// <summary>
        /// This method writes content appropriately.  
        /// </summary>
        /// <param name="content">content is the content of the data that ought to be on the message, which gets put on the queue</param>
        /// <param name="properties">properties is a map/dictionary of properties that need to be set on the message</param>
        /// <param name="expiryInMilliseconds">expiryInMilliseconds the time to expire the message.</param>
        public void Write(string content, Dictionary<string, string> properties, long expiryInMilliseconds)
        {
            try
            {
                const int priority = 4;
                // The session and producer are shared by every caller, so building and sending a
                // message is serialised on mWriteLock.
                lock (mWriteLock)
                {
                    // A negative expiry is clamped to 0 before it reaches Send.
                    if (expiryInMilliseconds < 0)
                        expiryInMilliseconds = 0;

                    // Set the message. 
                    ITextMessage outMessage = mSession.CreateTextMessage();
                    outMessage.Text = content;
                    outMessage.SetIntProperty("MessageType", 8);
                    if (properties != null)
                    {
                        foreach (KeyValuePair<string, string> pair in properties)
                            outMessage.SetStringProperty(pair.Key, pair.Value);
                    }
                    outMessage.JMSCorrelationID = CreateGuid();
                    mSender.Send(outMessage, DeliveryMode.NonPersistent, priority, expiryInMilliseconds);
                }
                // The count only goes up after Send returns, so a failed write never counts as
                // successful.
                Interlocked.Increment(ref mSuccessfulWrites);
            }
            catch (XMSException e)
            {
                string reason = e.ErrorCode;
                if (e.LinkedException != null && e.LinkedException is MQException)
                {
                    MQException exc = (MQException)e.LinkedException;
                    reason = Convert.ToString(exc.ReasonCode);
                }
                throw new MiddlewareException("Failed to write to " + mDestination.Name + " ReasonCode: " + reason + " " + e.Message, e);
            }
        }

        /// <summary>
        /// The result is the 32 hex digits of a new GUID. The default GUID format has no braces, so
        /// only the dashes are actually removed.
        /// </summary>
        internal static string CreateGuid()
        {
            string guid = System.Guid.NewGuid().ToString();
            guid = guid.Replace("-", "");
            guid = guid.Replace("{", "");
            guid = guid.Replace("}", "");
            return guid;
        }

        /// <summary>
        /// This method closes the producer and the session 
        /// </summary>
        public virtual void Close()
        {
            // Close the producer	
            try
            {
                this.mSender.Close();
            }
            catch (Exception)
            {
            }

            // Close the session
            try
            {
                this.mSession.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
