/*
 * Named performance values a subsystem keeps, all sharing a string Key. Statistic holds a plain
 * value of any type, and Counter holds a long that is read, set and incremented atomically.
 * TimerCounter adds up a count and a total duration under a lock. SubsystemPerformance groups
 * items of any of these kinds under one subsystem name.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnevio.Workflow.Runtime.Systems.Diagnostics
{
    /// <summary>
    /// One named value a subsystem keeps about its work.
    /// </summary>
    public abstract class SubsystemPerformanceItem
    {
        public string Key { get; set; }
    }

    public class Statistic<T> : SubsystemPerformanceItem
    {
        public T Value { get; set; }
    }

    public class Counter : SubsystemPerformanceItem
    {
        private long value;

        public long Value
        {
            // Interlocked.Read gives an untorn 64-bit read even in a 32-bit process, matching the
            // atomic writes below.
            get { return Interlocked.Read(ref this.value); }
            set { Interlocked.Exchange(ref this.value, value); }
        }

        public void Increment()
        {
            Interlocked.Increment(ref this.value);
        }
    }

    /// <summary>
    /// How many times something took how long, in all.
    /// </summary>
    public class TimerCounter : SubsystemPerformanceItem
    {
        public long Count { get; private set; }

        public TimeSpan Total { get; private set; }

        public void AddTime(TimeSpan time)
        {
            // Count and Total change together under the lock on this instance, so concurrent calls
            // lose no addition: AddTime(2s) and then AddTime(3s) gives Count 2 and Total 5s.
            lock (this)
            {
                this.Count++;
                this.Total += time;
            }
        }
    }

    /// <summary>
    /// The performance items of one subsystem.
    /// </summary>
    public class SubsystemPerformance
    {
        public SubsystemPerformance(string name, IDictionary<string, SubsystemPerformanceItem> items)
        {
            this.Name = name;
            // The dictionary is stored as passed, so later changes by its owner show through
            // Items.
            this.Items = items;
        }

        public string Name { get; private set; }

        public IDictionary<string, SubsystemPerformanceItem> Items { get; private set; }
    }
}
