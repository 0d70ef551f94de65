using System;
using System.Collections.Generic;

namespace Obnevio.Collections
{
    /// <summary>A value with the priority it is queued by.</summary>
    public class PriorityQueueItem<TPriority, TValue>
    {
        public PriorityQueueItem(TPriority priority, TValue value)
        {
            this.Priority = priority;
            this.Value = value;
        }

        public TPriority Priority { get; private set; }

        public TValue Value { get; private set; }
    }

    /// <summary>
    /// Items kept in ascending order of priority: index 0 is the lowest priority and Pop removes it.
    /// Items of equal priority keep the order they were added in.
    /// </summary>
    public class PriorityQueueCollection<TPriority, TValue>
    {
        private readonly List<PriorityQueueItem<TPriority, TValue>> items = new List<PriorityQueueItem<TPriority, TValue>>();
        private readonly IComparer<TPriority> comparer = Comparer<TPriority>.Default;

        public int Count
        {
            get { return this.items.Count; }
        }

        public PriorityQueueItem<TPriority, TValue> this[int index]
        {
            get { return this.items[index]; }
        }

        public void Add(PriorityQueueItem<TPriority, TValue> item)
        {
            int index = this.items.Count;
            while (index > 0 && this.comparer.Compare(this.items[index - 1].Priority, item.Priority) > 0)
                index--;
            this.items.Insert(index, item);
        }

        /// <summary>Removes the item of lowest priority and gives its value; throws when the queue is empty.</summary>
        public TValue Pop()
        {
            if (this.items.Count == 0)
                throw new InvalidOperationException("The queue is empty.");
            TValue value = this.items[0].Value;
            this.items.RemoveAt(0);
            return value;
        }
    }
}
