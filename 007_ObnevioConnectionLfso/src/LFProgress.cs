/*
 * Abstract progress view over a backing object bound to a connection; subclasses supply
 * completion, percentage, step counts, elapsed time, start time and warnings, and implement
 * Cancel, Refresh, log-file creation and error rethrow.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFProgress : LFObject
    {
        /// <summary>
        /// Passes the backing object and connection to LFObject; no progress state is kept here.
        /// </summary>
        protected LFProgress(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        public abstract bool IsComplete { get; }

        public abstract bool HasLog { get; }

        public abstract int Percentage { get; }

        public abstract int SecondsElapsed { get; }

        public abstract long StepsCompleted { get; }

        public abstract DateTime TimeBegan { get; }

        public abstract long TotalSteps { get; }

        public abstract int WarningCount { get; }

        public abstract void Cancel();
        public abstract void CreateLogFile(string filePath);
        public abstract void Refresh();
        public abstract void ThrowLastError();
    }
}
