using System;
using LFSO81Lib;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Wraps an 8.1 progress task. This version has no log or warning data, so those members return
    /// fixed values.
    /// </summary>
    internal sealed class LFProgress81 : LFProgress
    {
        internal LFProgress81(LFSO81Lib.ILFProgress backingObject, LFConnection connection)
            : base(backingObject, connection)
        { }

        private LFSO81Lib.ILFProgress LFSO
        {
            get { return (LFSO81Lib.ILFProgress)BackingObject; }
        }

        /// <summary>
        /// Indicates that the task is completed.
        /// </summary>
        public override bool IsComplete { get { return LFSO.IsComplete; } }
        /// <summary>
        /// Indicates whether a log is available; always false.
        /// </summary>
        public override bool HasLog { get { return false; } }
        /// <summary>
        /// Percentage Complete (0-100).
        /// </summary>
        public override int Percentage { get { return LFSO.Percentage; } }
        /// <summary>
        /// The number of seconds elapsed
        /// </summary>
        public override int SecondsElapsed { get { return LFSO.SecondsElapsed; } }
        /// <summary>
        /// Gets the number of steps that have been completed
        /// </summary>
        public override long StepsCompleted { get { return LFSO.StepsCompleted; } }
        /// <summary>
        /// Gets the total number of steps for the task
        /// </summary>
        public override long TotalSteps { get { return LFSO.TotalSteps; } }
        /// <summary>
        /// Gets the number of warnings.
        /// </summary>
        public override int WarningCount { get { return 0; } }
        /// <summary>
        /// Gets the date and time that the task was initiated.
        /// </summary>
        public override DateTime TimeBegan { get { return LFSO.TimeBegan; } }

        /// <summary>
        /// Stops the current progress task.
        /// </summary>
        public override void Cancel() { LFSO.Cancel(); }

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the native task first and then the base object. The disposing flag is not
            // consulted, so both run on every call.
            LFSO.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Not supported; always throws.
        /// </summary>
        public override void CreateLogFile(string filePath)
        {
            // Log files are not available for this version.
            throw WER.NewNotSupportedException();
        }

        /// <summary>
        /// Gets an updated progress status.
        /// </summary>
        public override void Refresh()
        {
            LFSO.Refresh(); 
        }

        ///Throws the last error recorded by the task.
        public override void ThrowLastError()
        {
            LFSO.ThrowLastError();
        }
    }
}
