using System;
using System.Windows.Forms;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFProgress80 : LFProgress
    {
        private Exception lastError;

        /// <summary>
        /// A null lastError means the operation succeeded and ThrowLastError does nothing.
        /// </summary>
        internal LFProgress80(Exception lastError, LFConnection connection)
            :base(null, connection)
        {
            // Kept so the failure can be raised later, when the caller asks for it.
            this.lastError = lastError;
        }

        public override bool IsComplete
        {
            get { return true; }
        }

        public override bool HasLog
        {
            get { return false; }
        }

        public override DateTime TimeBegan
        {
            // No start time is recorded, so the minimum value is returned rather than a made-up
            // time.
            get { return DateTime.MinValue; }
        }

        public override int Percentage
        {
            get { return 100; }
        }

        /// <summary>
        /// Reports one second and one of one steps so callers computing rates or ratios never
        /// divide by zero.
        /// </summary>
        public override int SecondsElapsed
        {
            get { return 1; }
        }

        public override long StepsCompleted
        {
            get { return 1; }
        }

        public override long TotalSteps
        {
            get { return 1; }
        }

        public override int WarningCount
        {
            get { return 0; }
        }

        public override void Cancel()
        {
            //This method intentionally left blank...since jobs complete when the operation is finished.
        }

        public override void CreateLogFile(string filePath)
        {
            //This method intentionally left blank..there isn't any log file
        }

        public override void Refresh()
        {
            //This method intentionally left blank...since jobs complete when the operation is finished.
        }

        /// <summary>
        /// Wraps the stored exception in a new one, so callers get a fresh stack while the original
        /// stays as InnerException.
        /// </summary>
        public override void ThrowLastError()
        {
            if (lastError != null)
            {
                throw new Exception(lastError.Message, lastError);
            }
        }
    }
}
