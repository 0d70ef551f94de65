using System;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The name of a workflow queue: a Guid, compared and written as its string, so a queue made
    /// under a QueueName is found again from the name's text (as items are enqueued by it).
    /// </summary>
    [Serializable]
    public sealed class QueueName : IComparable
    {
        private readonly string name;

        public QueueName(Guid id)
            : this(id.ToString())
        {
        }

        public QueueName(string name)
        {
            this.name = name;
        }

        /// <summary>The name of another queue (e.g. an event activity's QueueName).</summary>
        public QueueName(IComparable name)
            : this(name.ToString())
        {
        }

        public static QueueName NewQueueName()
        {
            return new QueueName(Guid.NewGuid());
        }

        public int CompareTo(object obj)
        {
            return string.CompareOrdinal(name, obj == null ? null : obj.ToString());
        }

        public override bool Equals(object obj)
        {
            return (obj is QueueName || obj is string) && CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }
    }
}
