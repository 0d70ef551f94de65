/*
 * A MessageQueue subclass with a Recreate flag that callers check before reusing the queue.
 */
using System.Messaging;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    public class WFMessageQueue : MessageQueue
    {
        internal WFMessageQueue(string name) : base(name) { }
        public bool Recreate { get; set; }
    }
}
