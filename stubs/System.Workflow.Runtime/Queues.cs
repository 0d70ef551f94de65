// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime): workflow queues and timer
// subscriptions. Both live in dependency properties of the root activity, so they persist with the instance.
using System.Collections;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime
{
    public interface IPendingWork
    {
        bool MustCommit(ICollection items);
        void Commit(System.Transactions.Transaction transaction, ICollection items);
        void Complete(bool succeeded, ICollection items);
    }

    /// <summary>A named queue of items; each item queued wakes the listeners registered for it.</summary>
    [Serializable]
    public class WorkflowQueue
    {
        private readonly IComparable queueName;
        private readonly Queue<object> items = new Queue<object>();
        internal readonly List<KeyValuePair<IActivityEventListener<QueueEventArgs>, string>> listeners = new List<KeyValuePair<IActivityEventListener<QueueEventArgs>, string>>();
        [NonSerialized] internal WorkflowQueuingService owner;

        internal WorkflowQueue(WorkflowQueuingService owner, IComparable queueName)
        {
            this.owner = owner;
            this.queueName = queueName;
            this.Enabled = true;
        }

        public IComparable QueueName => this.queueName;
        public WorkflowQueuingService QueuingService => this.owner;
        public int Count => this.items.Count;
        public bool Enabled { get; set; }

        public void Enqueue(object item) => this.owner.Deliver(this, item);

        internal void Add(object item) => this.items.Enqueue(item);

        public object Dequeue()
        {
            if (this.items.Count == 0) throw new InvalidOperationException("Queue '" + this.queueName + "' is empty.");
            return this.items.Dequeue();
        }

        public object Peek()
        {
            if (this.items.Count == 0) throw new InvalidOperationException("Queue '" + this.queueName + "' is empty.");
            return this.items.Peek();
        }

        /// <summary>
        /// This stub has only queue-item-available listeners, and each one is scheduled on every
        /// Enqueue; WF3's WorkflowQueue also offers RegisterForQueueItemArrived and the
        /// QueueItemAvailable and QueueItemArrived events.
        /// </summary>
        public void RegisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener) => this.RegisterForQueueItemAvailable(eventListener, null);

        public void RegisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener, string subscriberQualifiedName)
        {
            if (eventListener == null) throw new ArgumentNullException(nameof(eventListener));
            this.listeners.Add(new KeyValuePair<IActivityEventListener<QueueEventArgs>, string>(eventListener, subscriberQualifiedName));
        }

        public void UnregisterForQueueItemAvailable(IActivityEventListener<QueueEventArgs> eventListener)
        {
            if (eventListener == null) throw new ArgumentNullException(nameof(eventListener));
            int i = this.listeners.FindIndex(p => p.Key == eventListener);
            if (i >= 0) this.listeners.RemoveAt(i);
        }
    }

    public class WorkflowQueuingService
    {
        internal static readonly DependencyProperty QueuesProperty = DependencyProperty.Register("WorkflowQueues", typeof(Dictionary<IComparable, WorkflowQueue>), typeof(WorkflowQueuingService));

        private readonly WorkflowExecutor executor;
        private readonly Dictionary<IComparable, WorkflowQueue> queues;

        internal WorkflowQueuingService(WorkflowExecutor executor)
        {
            this.executor = executor;
            this.queues = (Dictionary<IComparable, WorkflowQueue>)executor.Root.GetValue(QueuesProperty);
            if (this.queues == null) executor.Root.SetValue(QueuesProperty, this.queues = new Dictionary<IComparable, WorkflowQueue>());
            foreach (WorkflowQueue queue in this.queues.Values) queue.owner = this;
        }

        /// <summary>
        /// The transactional argument is ignored in this stub, and every queue behaves the same
        /// way; in WF3 it marks the queue as transactional, so that its changes commit or roll back
        /// with the enclosing transaction.
        /// </summary>
        public WorkflowQueue CreateWorkflowQueue(IComparable queueName, bool transactional)
        {
            if (queueName == null) throw new ArgumentNullException(nameof(queueName));
            lock (this.queues)
            {
                if (this.queues.ContainsKey(queueName)) throw new InvalidOperationException("Queue '" + queueName + "' already exists.");
                return this.queues[queueName] = new WorkflowQueue(this, queueName);
            }
        }

        public void DeleteWorkflowQueue(IComparable queueName)
        {
            if (queueName == null) throw new ArgumentNullException(nameof(queueName));
            lock (this.queues)
            {
                if (!this.queues.Remove(queueName)) throw new InvalidOperationException("Queue '" + queueName + "' was not found.");
            }
        }

        public bool Exists(IComparable queueName)
        {
            if (queueName == null) throw new ArgumentNullException(nameof(queueName));
            lock (this.queues) return this.queues.ContainsKey(queueName);
        }

        public WorkflowQueue GetWorkflowQueue(IComparable queueName)
        {
            if (queueName == null) throw new ArgumentNullException(nameof(queueName));
            lock (this.queues)
            {
                if (this.queues.TryGetValue(queueName, out WorkflowQueue queue)) return queue;
            }
            throw new InvalidOperationException("Queue '" + queueName + "' was not found.");
        }

        /// <summary>Queues the item and schedules every listener of the queue with its activity's context.</summary>
        internal void Deliver(WorkflowQueue queue, object item)
        {
            if (!queue.Enabled) throw new InvalidOperationException("Queue '" + queue.QueueName + "' is disabled.");
            queue.Add(item);
            var args = new QueueEventArgs(queue.QueueName);
            foreach (var pair in queue.listeners.ToArray())
            {
                IActivityEventListener<QueueEventArgs> listener = pair.Key;
                Activity receiver = listener as Activity
                    ?? (pair.Value == null ? null : Activity.FindInTree(this.executor.Root, pair.Value)) ?? this.executor.Root;
                this.executor.Schedule(() => ActivityExecutionContext.Run(receiver, c =>
                {
                    listener.OnEvent(c, args);
                    return receiver.ExecutionStatus;
                }));
            }
        }
    }

    [Serializable]
    public class TimerEventSubscription
    {
        private Guid subscriptionId;
        private Guid workflowInstanceId;
        private DateTime expiresAt;
        private IComparable queueName;

        protected TimerEventSubscription() { }

        public TimerEventSubscription(Guid workflowInstanceId, DateTime expiresAt) : this(Guid.NewGuid(), workflowInstanceId, expiresAt) { }

        public TimerEventSubscription(Guid timerId, Guid workflowInstanceId, DateTime expiresAt)
        {
            this.subscriptionId = timerId;
            this.queueName = timerId;
            this.workflowInstanceId = workflowInstanceId;
            this.expiresAt = expiresAt;
        }

        public virtual Guid SubscriptionId { get => this.subscriptionId; protected set => this.subscriptionId = value; }
        public virtual Guid WorkflowInstanceId { get => this.workflowInstanceId; protected set => this.workflowInstanceId = value; }
        public virtual DateTime ExpiresAt { get => this.expiresAt; protected set => this.expiresAt = value; }
        public virtual IComparable QueueName { get => this.queueName; protected set => this.queueName = value; }

        internal DateTime ExpiresAtUtc => this.ExpiresAt.Kind == DateTimeKind.Local ? this.ExpiresAt.ToUniversalTime() : this.ExpiresAt;
    }

    /// <summary>The timers of an instance, earliest first; a timer that expires puts its SubscriptionId into its queue.</summary>
    [Serializable]
    public class TimerEventSubscriptionCollection : ICollection
    {
        public static readonly DependencyProperty TimerCollectionProperty = DependencyProperty.RegisterAttached("TimerCollection", typeof(TimerEventSubscriptionCollection), typeof(TimerEventSubscriptionCollection));

        private readonly List<TimerEventSubscription> timers = new List<TimerEventSubscription>();

        internal TimerEventSubscriptionCollection() { }

        public int Count { get { lock (this.timers) return this.timers.Count; } }
        public bool IsSynchronized => true;
        public object SyncRoot => this.timers;

        public void Add(TimerEventSubscription item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            lock (this.timers)
            {
                int i = this.timers.FindIndex(t => t.ExpiresAtUtc > item.ExpiresAtUtc);
                this.timers.Insert(i < 0 ? this.timers.Count : i, item);
            }
        }

        public void Remove(Guid timerSubscriptionId)
        {
            lock (this.timers)
            {
                int i = this.timers.FindIndex(t => t.SubscriptionId == timerSubscriptionId);
                if (i >= 0) this.timers.RemoveAt(i);
            }
        }

        public void Remove(TimerEventSubscription item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            this.Remove(item.SubscriptionId);
        }

        public TimerEventSubscription Peek()
        {
            lock (this.timers) return this.timers.Count == 0 ? null : this.timers[0];
        }

        public void CopyTo(Array array, int index)
        {
            lock (this.timers) ((ICollection)this.timers).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            lock (this.timers) return this.timers.ToArray().GetEnumerator();
        }
    }
}
