// Stand-in for the IBM XMS client (IBM.XMS), written here because no package registry serves it.
// It declares only the members this code base calls; XMSFactoryFactory.cs and Queues.cs implement
// them with queues held inside the process.
namespace IBM.XMS
{
    public static class XMSC
    {
        /// <summary>Connection type of a WebSphere MQ queue manager, the only one provided.</summary>
        public const int CT_WMQ = 1;
    }

    public enum AcknowledgeMode
    {
        AutoAcknowledge = 1
    }

    public enum DeliveryMode
    {
        NonPersistent = 1
    }

    public interface IConnectionFactory
    {
        void SetIntProperty(string name, int value);
        void SetStringProperty(string name, string value);
        IConnection CreateConnection();
    }

    public interface IConnection
    {
        ISession CreateSession(bool transacted, AcknowledgeMode acknowledgeMode);
        void Start();
        void Close();
    }

    public interface ISession
    {
        IMessageProducer CreateProducer(IDestination destination);
        IMessageConsumer CreateConsumer(IDestination destination);
        ITextMessage CreateTextMessage();
        IBytesMessage CreateBytesMessage();
        void Close();
    }

    public interface IDestination
    {
        string Name { get; }
        void SetIntProperty(string name, int value);
        void SetLongProperty(string name, long value);
    }

    public interface IMessageProducer
    {
        DeliveryMode DeliveryMode { set; }
        bool DisableMessageTimestamp { set; }
        bool DisableMessageID { set; }
        /// <summary>Milliseconds; 0 means the message never expires.</summary>
        long TimeToLive { set; }
        void Send(IMessage message);
        void Send(IMessage message, DeliveryMode deliveryMode, int priority, long timeToLive);
        void Close();
    }

    public interface IMessageConsumer
    {
        /// <summary>Waits until a message arrives; null once the session is closed.</summary>
        IMessage Receive();
        /// <summary>Waits at most the given milliseconds (0 waits without limit); null on timeout.</summary>
        IMessage Receive(long delay);
    }

    public interface IMessage
    {
        void SetIntProperty(string name, int value);
        void SetStringProperty(string name, string value);
        string JMSCorrelationID { get; set; }
    }

    public interface ITextMessage : IMessage
    {
        string Text { get; set; }
    }

    public interface IBytesMessage : IMessage
    {
        byte ReadByte();
        int ReadInt();
        /// <summary>Fills the array from the body; returns the count read, or -1 at the end of the body.</summary>
        int ReadBytes(byte[] value);
        void WriteByte(byte value);
        void WriteInt(int value);
        void WriteBytes(byte[] value);
    }
}
