/*
 * Tracks a long-running 8.2 operation. Completion, percentage, step counts, elapsed seconds, start
 * time and warning count are read live from the backing progress object. Refresh and Cancel are
 * forwarded, and ThrowLastError leaves error reporting to the backing object. CreateLogFile
 * exports the operation's log when one exists. Disposal disposes the backing object before the
 * base class runs its own cleanup.
 */
using System;
using Obnevio;
using Obnevio.Connection.Lfso;
using LFSO82Lib;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFProgress82 : LFProgress
    {
        internal LFProgress82(LFSO82Lib.ILFProgress backingObject, LFConnection connection)
            : base(backingObject, connection)
        { }

        private LFSO82Lib.ILFProgress LFSO
        {
            get
            {
                return (LFSO82Lib.ILFProgress)this.BackingObject;
            }
        }

        public override void Cancel()
        {
            LFSO.Cancel();
        }

        #region Properties

        public override bool IsComplete
        {
            get { return this.LFSO.IsComplete; }
        }

        public override bool HasLog
        {
            get { return this.LFSO.HasLog; }
        }

        public override int Percentage
        {
            get { return this.LFSO.Percentage; }
        }

        public override int SecondsElapsed
        {
            get { return this.LFSO.SecondsElapsed; }
        }

        public override long StepsCompleted
        {
            get { return this.LFSO.StepsCompleted; }
        }

        public override long TotalSteps
        {
            get { return this.LFSO.TotalSteps; }
        }

        public override DateTime TimeBegan
        {
            get { return this.LFSO.TimeBegan; }
        }

        public override int WarningCount
        {
            get { return this.LFSO.WarningCount; }
        }

        #endregion

        /// <summary>
        /// The backing object is disposed first and base.Dispose runs afterwards. Both happen
        /// whatever value disposing has.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LFSO.Dispose();
            base.Dispose(disposing);
        }

        public override void CreateLogFile(string filePath)
        {
            // When HasLog is false nothing is written and no error is raised, so this method alone
            // does not tell the caller whether a file was created.
            if (this.HasLog)
            {
                LFSO82Lib.ILFLogFileReadStream rs = this.LFSO.LogFileReadStream;
                rs.Export(filePath);
            }
        }

        public override void Refresh()
        {
            this.LFSO.Refresh();
        }

        public override void ThrowLastError()
        {
            this.LFSO.ThrowLastError();
        }
    }
}
