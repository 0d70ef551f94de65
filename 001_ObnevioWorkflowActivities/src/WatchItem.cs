using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// A value a script showed in the watch window during a test run, with the values it had before under the same key.
    /// </summary>
    public class WatchItem
    {
        private readonly List<WatchItem> previousItems = new List<WatchItem>();

        private WatchItem(string name, object value, Type valueType, string key)
        {
            this.Name = name;
            this.Value = value;
            this.ValueType = valueType ?? (value != null ? value.GetType() : typeof(object));
            this.Key = key ?? name;
            this.TimestampUTC = DateTime.UtcNow;
        }

        public static WatchItem Create(string name, object value)
        {
            return Create(name, value, null, null, null);
        }

        /// <summary>A null type is taken from the value, a null key is the name; <paramref name="previous"/> (if any) and its history become this item's history.</summary>
        public static WatchItem Create(string name, object value, Type valueType, string key, WatchItem previous)
        {
            WatchItem item = new WatchItem(name, value, valueType, key);
            if (previous != null)
            {
                item.previousItems.AddRange(previous.previousItems);
                item.previousItems.Add(previous);
            }
            return item;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public Type ValueType { get; private set; }

        public string Key { get; private set; }

        public DateTime TimestampUTC { get; private set; }

        /// <summary>The earlier values under this key, oldest first.</summary>
        public IEnumerable<WatchItem> PreviousItems
        {
            get { return this.previousItems; }
        }

        public bool HasNoHistory
        {
            get { return this.previousItems.Count == 0; }
        }
    }

    /// <summary>The watched values of one test run: the latest item per key, in the order the keys were first watched.</summary>
    public class WatchItemRun
    {
        private readonly List<WatchItem> items = new List<WatchItem>();
        private readonly DateTime started = DateTime.Now;

        /// <summary>An item whose key was watched before in this run replaces that item and keeps it as history.</summary>
        public void AddWatchItem(WatchItem item)
        {
            int index = this.items.FindIndex(i => i.Key == item.Key);
            if (index < 0)
                this.items.Add(item);
            else
                this.items[index] = WatchItem.Create(item.Name, item.Value, item.ValueType, item.Key, this.items[index]);
        }

        public WatchItem[] GetValues()
        {
            return this.items.ToArray();
        }

        public override string ToString()
        {
            return this.started.ToString("T");
        }
    }
}
