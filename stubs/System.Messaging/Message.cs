// Stands in for System.Messaging's Message, MessagePriority, formatters and property filter (MSMQ is
// not available here): a message is a body stream written by a formatter plus the properties the
// callers read (label, priority, application value, arrival time).
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace System.Messaging
{
    public enum MessagePriority
    {
        Lowest = 0,
        VeryLow = 1,
        Low = 2,
        Normal = 3,
        AboveNormal = 4,
        High = 5,
        VeryHigh = 6,
        Highest = 7,
    }

    public interface IMessageFormatter : ICloneable
    {
        bool CanRead(Message message);

        object Read(Message message);

        void Write(Message message, object obj);
    }

    /// <summary>
    /// Writes a body as XML with the serializer of its type and reads it back as the first of the
    /// target types whose serializer accepts the XML.
    /// </summary>
    public class XmlMessageFormatter : IMessageFormatter
    {
        private readonly Type[] targetTypes;

        public XmlMessageFormatter()
            : this(new Type[0])
        {
        }

        public XmlMessageFormatter(Type[] targetTypes)
        {
            this.targetTypes = targetTypes ?? new Type[0];
        }

        public Type[] TargetTypes
        {
            get { return this.targetTypes; }
        }

        public bool CanRead(Message message)
        {
            return FindSerializer(message) != null;
        }

        public object Read(Message message)
        {
            XmlSerializer serializer = FindSerializer(message);
            if (serializer == null)
            {
                throw new InvalidOperationException("Cannot deserialize the message passed as an argument. Cannot recognize the serialization format.");
            }
            message.BodyStream.Position = 0;
            return serializer.Deserialize(message.BodyStream);
        }

        public void Write(Message message, object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            var stream = new MemoryStream();
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            stream.Position = 0;
            message.BodyStream = stream;
        }

        public object Clone()
        {
            return new XmlMessageFormatter((Type[])this.targetTypes.Clone());
        }

        private XmlSerializer FindSerializer(Message message)
        {
            if (message.BodyStream == null)
            {
                return null;
            }
            foreach (Type type in this.targetTypes)
            {
                var serializer = new XmlSerializer(type);
                message.BodyStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(message.BodyStream, new XmlReaderSettings { CloseInput = false }))
                {
                    if (serializer.CanDeserialize(reader))
                    {
                        return serializer;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Which message properties a queue reads back with each message.
    /// </summary>
    public class MessagePropertyFilter
    {
        public MessagePropertyFilter()
        {
            Body = true;
            Label = true;
        }

        public bool AppSpecific { get; set; }

        public bool ArrivedTime { get; set; }

        public bool Body { get; set; }

        public bool Label { get; set; }
    }

    public class Message : Component
    {
        private object body;
        private bool bodyWritten;

        public Message()
        {
            Formatter = new XmlMessageFormatter();
            Label = string.Empty;
            Priority = MessagePriority.Normal;
        }

        public Message(object body)
            : this()
        {
            this.body = body;
        }

        public Message(object body, IMessageFormatter formatter)
            : this(body)
        {
            Formatter = formatter;
        }

        public IMessageFormatter Formatter { get; set; }

        public string Label { get; set; }

        public MessagePriority Priority { get; set; }

        public int AppSpecific { get; set; }

        /// <summary>When the message reached the queue it was received from (local time).</summary>
        public DateTime ArrivedTime { get; internal set; }

        public Stream BodyStream { get; set; }

        /// <summary>The body, read through the formatter from the body stream of a received message.</summary>
        public object Body
        {
            get
            {
                if (this.body == null && BodyStream != null)
                {
                    if (Formatter == null)
                    {
                        throw new InvalidOperationException("Cannot find a formatter capable of reading this message.");
                    }
                    this.body = Formatter.Read(this);
                }
                return this.body;
            }
            set
            {
                this.body = value;
                this.bodyWritten = false;
            }
        }

        /// <summary>Writes the body into the body stream once, with the message's formatter or the given one.</summary>
        internal void WriteBody(IMessageFormatter queueFormatter)
        {
            if (this.bodyWritten || this.body == null)
            {
                return;
            }
            IMessageFormatter formatter = Formatter ?? queueFormatter;
            if (formatter == null)
            {
                throw new InvalidOperationException("Cannot find a formatter capable of writing this message.");
            }
            formatter.Write(this, this.body);
            this.bodyWritten = true;
        }
    }
}
