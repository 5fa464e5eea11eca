// Stand-in for the IBM XMS client (IBM.XMS), written here because no package registry serves it.
// It plays the queue manager inside the process: a static registry of named queues. A message
// sent to a queue is received from it once, in send order; a message whose time to live has
// passed is dropped instead of delivered.
using System;
using System.Collections.Generic;
using System.Threading;

namespace IBM.XMS
{
    internal class Destination : IDestination
    {
        private readonly Dictionary<string, long> properties = new Dictionary<string, long>();

        internal Destination(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void SetIntProperty(string name, int value)
        {
            SetLongProperty(name, value);
        }

        public void SetLongProperty(string name, long value)
        {
            lock (properties)
            {
                properties[name] = value;
            }
        }

        /// <summary>
        /// The destination's "timeToLive" overrides the sender's unless it is absent or -2 (as the
        /// application says).
        /// </summary>
        internal long TimeToLive(long applicationTimeToLive)
        {
            long value;
            lock (properties)
            {
                if (properties.TryGetValue("timeToLive", out value) && value != -2)
                {
                    return value;
                }
            }
            return applicationTimeToLive;
        }
    }

    /// <summary>The queues of the process, by queue name. Each queue is locked for its own use.</summary>
    internal static class QueueRegistry
    {
        private static readonly Dictionary<string, LinkedList<Message>> queues = new Dictionary<string, LinkedList<Message>>();

        internal static LinkedList<Message> Get(string name)
        {
            lock (queues)
            {
                LinkedList<Message> queue;
                if (!queues.TryGetValue(name, out queue))
                {
                    queue = new LinkedList<Message>();
                    queues[name] = queue;
                }
                return queue;
            }
        }

        internal static void Put(string name, Message message)
        {
            LinkedList<Message> queue = Get(name);
            lock (queue)
            {
                queue.AddLast(message);
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Takes the first unexpired message, waiting up to timeoutMs (-1: without limit); null on
        /// timeout or once stopped() is true.
        /// </summary>
        internal static Message Take(LinkedList<Message> queue, long timeoutMs, Func<bool> stopped)
        {
            DateTime deadline = timeoutMs < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (queue)
            {
                while (!stopped())
                {
                    while (queue.First != null)
                    {
                        Message message = queue.First.Value;
                        queue.RemoveFirst();
                        if (message.Expiration == 0 || message.Expiration > DateTime.UtcNow.Ticks)
                        {
                            return message;
                        }
                    }
                    if (timeoutMs < 0)
                    {
                        Monitor.Wait(queue);
                    }
                    else
                    {
                        TimeSpan left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            return null;
                        }
                        Monitor.Wait(queue, left);
                    }
                }
                return null;
            }
        }
    }

    internal class Session : ISession
    {
        private readonly Connection connection;
        private readonly List<LinkedList<Message>> consumed = new List<LinkedList<Message>>();
        private volatile bool closed;

        internal Session(Connection connection)
        {
            this.connection = connection;
        }

        internal bool Closed
        {
            get { return closed || connection.Closed; }
        }

        public IMessageProducer CreateProducer(IDestination destination)
        {
            CheckOpen();
            return new MessageProducer(this, (Destination)destination);
        }

        public IMessageConsumer CreateConsumer(IDestination destination)
        {
            CheckOpen();
            LinkedList<Message> queue = QueueRegistry.Get(((Destination)destination).Name);
            lock (consumed)
            {
                consumed.Add(queue);
            }
            return new MessageConsumer(this, queue);
        }

        public ITextMessage CreateTextMessage()
        {
            CheckOpen();
            return new TextMessage();
        }

        public IBytesMessage CreateBytesMessage()
        {
            CheckOpen();
            return new BytesMessage();
        }

        /// <summary>Wakes this session's consumers waiting in Receive, which then return null.</summary>
        public void Close()
        {
            closed = true;
            lock (consumed)
            {
                foreach (LinkedList<Message> queue in consumed)
                {
                    lock (queue)
                    {
                        Monitor.PulseAll(queue);
                    }
                }
            }
        }

        internal void CheckOpen()
        {
            if (Closed)
            {
                throw new XMSException("The session is closed", "IllegalState");
            }
        }
    }

    internal class MessageProducer : IMessageProducer
    {
        private readonly Session session;
        private readonly Destination destination;
        private volatile bool closed;

        internal MessageProducer(Session session, Destination destination)
        {
            this.session = session;
            this.destination = destination;
            DeliveryMode = DeliveryMode.NonPersistent;
        }

        /// <summary>Kept only: inside the process every message is non-persistent.</summary>
        public DeliveryMode DeliveryMode { get; set; }
        public bool DisableMessageTimestamp { get; set; }
        public bool DisableMessageID { get; set; }
        public long TimeToLive { get; set; }

        public void Send(IMessage message)
        {
            Send(message, DeliveryMode, 4, TimeToLive);
        }

        /// <summary>
        /// Queues a copy of the message, so the sender may change or resend its own. Priority
        /// does not reorder the queue.
        /// </summary>
        public void Send(IMessage message, DeliveryMode deliveryMode, int priority, long timeToLive)
        {
            if (closed)
            {
                throw new XMSException("The producer is closed", "IllegalState");
            }
            session.CheckOpen();
            Message sent = ((Message)message).Copy();
            long ttl = destination.TimeToLive(timeToLive);
            sent.Expiration = ttl > 0 ? DateTime.UtcNow.Ticks + ttl * TimeSpan.TicksPerMillisecond : 0;
            QueueRegistry.Put(destination.Name, sent);
        }

        public void Close()
        {
            closed = true;
        }
    }

    internal class MessageConsumer : IMessageConsumer
    {
        private readonly Session session;
        private readonly LinkedList<Message> queue;

        internal MessageConsumer(Session session, LinkedList<Message> queue)
        {
            this.session = session;
            this.queue = queue;
        }

        /// <summary>
        /// This stub hands out messages whether or not Connection.Start was called, unlike XMS,
        /// where a consumer receives nothing until its connection has been started.
        /// </summary>
        public IMessage Receive()
        {
            session.CheckOpen();
            return QueueRegistry.Take(queue, -1, () => session.Closed);
        }

        public IMessage Receive(long delay)
        {
            session.CheckOpen();
            return QueueRegistry.Take(queue, delay > 0 ? delay : -1, () => session.Closed);
        }
    }

    internal abstract class Message : IMessage
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>UTC ticks after which the message is dropped; 0 means never.</summary>
        internal long Expiration;

        public string JMSCorrelationID { get; set; }

        public void SetIntProperty(string name, int value)
        {
            properties[name] = value;
        }

        public void SetStringProperty(string name, string value)
        {
            properties[name] = value;
        }

        internal abstract Message Copy();

        protected Message CopyHeaderTo(Message copy)
        {
            foreach (KeyValuePair<string, object> pair in properties)
            {
                copy.properties[pair.Key] = pair.Value;
            }
            copy.JMSCorrelationID = JMSCorrelationID;
            return copy;
        }
    }

    internal class TextMessage : Message, ITextMessage
    {
        public string Text { get; set; }

        internal override Message Copy()
        {
            return CopyHeaderTo(new TextMessage { Text = Text });
        }
    }

    /// <summary>The body is read back in the order written, from the start; ints are big-endian.</summary>
    internal class BytesMessage : Message, IBytesMessage
    {
        /// <summary>
        /// Here a message may be written and read at any time and has no reset, unlike XMS, where a
        /// new bytes message is write-only and a received one read-only, so the other calls throw.
        /// </summary>
        private readonly List<byte> body = new List<byte>();
        private int position;

        public byte ReadByte()
        {
            Need(1);
            return body[position++];
        }

        public int ReadInt()
        {
            Need(4);
            int value = (body[position] << 24) | (body[position + 1] << 16) | (body[position + 2] << 8) | body[position + 3];
            position += 4;
            return value;
        }

        public int ReadBytes(byte[] value)
        {
            int count = Math.Min(value.Length, body.Count - position);
            if (count <= 0 && value.Length > 0)
            {
                return -1;
            }
            body.CopyTo(position, value, 0, count);
            position += count;
            return count;
        }

        public void WriteByte(byte value)
        {
            body.Add(value);
        }

        public void WriteInt(int value)
        {
            body.Add((byte)(value >> 24));
            body.Add((byte)(value >> 16));
            body.Add((byte)(value >> 8));
            body.Add((byte)value);
        }

        public void WriteBytes(byte[] value)
        {
            body.AddRange(value);
        }

        internal override Message Copy()
        {
            BytesMessage copy = new BytesMessage();
            copy.body.AddRange(body);
            return CopyHeaderTo(copy);
        }

        private void Need(int count)
        {
            if (body.Count - position < count)
            {
                throw new XMSException("The end of the bytes message was reached", "MessageEOF");
            }
        }
    }
}
