
/*
 * Adapts the 8.1 library's briefcase importer to the LFBriefcaseImporter base. Settings pass
 * straight through, except options this version lacks, which report fixed values and ignore
 * writes. Each step method forwards to the library. It then wraps the request the library returns
 * in a new LFBriefcaseRequest81 on the same connection, which the caller can inspect.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFBriefcaseImporter81 : LFBriefcaseImporter
    {
        internal LFBriefcaseImporter81(LFSO81Lib.ILFBriefcaseImporter importer, LFConnection connection)
            : base(importer, connection)
        { }

        public override LFFolderConflictAction FolderConflictOption
        {
            get
            {
                // Enum81 converts between the library's folder conflict values and
                // LFFolderConflictAction, in both directions.
                return Enum81.ParseFolderConflictOption(this.Importer.FolderConflictOption);
            }

            set
            {
                this.Importer.FolderConflictOption = Enum81.ParseFolderConflictOption(value);
            }
        }

        public override bool AllowCancel =>
            this.Importer.AllowCancel;

        public override string BriefcaseName
        {
            get
            {
                return this.Importer.BriefcaseName;
            }

            set
            {
                this.Importer.BriefcaseName = value;
            }
        }

        public override int LastError =>
            this.Importer.LastError;

        /// <summary>
        /// Document conflicts are always reported as NewName in this version, and a set has no
        /// effect.
        /// </summary>
        public override LFDocumentConflictAction DocumentConflictOption
        {
            get
            {
                return LFDocumentConflictAction.NewName;
            }

            set
            {
            }
        }

        /// <summary>
        /// Streaming is reported as unavailable, and a set is ignored.
        /// </summary>
        public override bool Stream
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        private LFSO81Lib.ILFBriefcaseImporter Importer =>
            (LFSO81Lib.ILFBriefcaseImporter)this.BackingObject;

        /// <summary>
        /// Each step call returns a new wrapper object around whatever request the library gives
        /// back.
        /// </summary>
        public override LFBriefcaseRequest Start()
        {
            return new LFBriefcaseRequest81(this.Importer.Start(), this.Connection);
        }

        public override void Cancel()
        {
            this.Importer.Cancel();
        }

        public override LFBriefcaseRequest WriteData(byte[] buffer)
        {
            return new LFBriefcaseRequest81(this.Importer.WriteData(buffer), this.Connection);
        }

        public override LFBriefcaseRequest SetMatchTemplates()
        {
            return new LFBriefcaseRequest81(this.Importer.SetMatchTemplates(), this.Connection);
        }

        public override LFBriefcaseRequest FinishedSeek()
        {
            return new LFBriefcaseRequest81(this.Importer.FinishedSeek(), this.Connection);
        }

        public override LFBriefcaseRequest TellLocation(long position)
        {
            return new LFBriefcaseRequest81(this.Importer.TellLocation(position), this.Connection);
        }

        public override LFBriefcaseRequest FinishedWait()
        {
            return new LFBriefcaseRequest81(this.Importer.FinishedWait(), this.Connection);
        }

        /// <summary>
        /// Passwords are not supported: SetPassword does nothing, and FinishedPassword returns null
        /// instead of a request, so callers must expect null.
        /// </summary>
        public override void SetPassword(string password)
        {
            return;
        }

        public override LFBriefcaseRequest FinishedPassword()
        {
            return null;
        }

        /// <summary>
        /// The base class is disposed first, then the wrapped library importer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.Importer.Dispose();
        }

        public override bool HasLog =>
            false;

        public override void ExportLog(string fileName)
        {
            return;
        }
        public override int WarningCount =>
            0;

        public override string LogFileName =>
            null;
    }
}
