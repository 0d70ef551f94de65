using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// 	This class stores the progress of a particular search: the time it
    /// 	started and whether it has been cancelled.
    /// </summary>
    public class LFSearchProgress
    {
        /// <summary>
        /// Cancellation is only recorded here; callers are expected to check it.
        /// </summary>
        private bool isCancelled;

        private DateTime startTime;

        public bool IsCancelled
        {
            get { return this.isCancelled; }
            set { this.isCancelled = value; }
        }

        public DateTime StartTime
        {
            get { return this.startTime; }
            internal set { this.startTime = value; }
        }
    }
}
