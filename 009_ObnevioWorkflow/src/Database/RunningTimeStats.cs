using System;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The running average of how long something took (a business process or one of its steps):
    /// the sum of the durations, in milliseconds, and how many there were.
    /// </summary>
    [Serializable]
    public class RunningTimeStats
    {
        private decimal sum;
        private decimal count;

        /// <param name="key">The reporting id or workflow id the durations are of.</param>
        public RunningTimeStats(decimal sum, decimal count, object key)
        {
            this.sum = sum;
            this.count = count;
            this.Key = key;
        }

        public object Key { get; private set; }

        /// <summary>The average, read without a lock; null while there is no duration.</summary>
        public TimeSpan? AverageRunningTimeUnsafe
        {
            get { return this.count > 0 ? TimeSpan.FromMilliseconds((double)(this.sum / this.count)) : (TimeSpan?)null; }
        }

        /// <summary>Adds a duration; gives the new average.</summary>
        public TimeSpan UpdateRunningTime(TimeSpan duration)
        {
            lock (this)
            {
                this.sum += (decimal)duration.TotalMilliseconds;
                this.count++;
                return this.AverageRunningTimeUnsafe.Value;
            }
        }
    }
}
