/*
 * Drives a COM briefcase import through LFBriefcaseImporter. Each protocol step (Start, WriteData,
 * SetMatchTemplates, FinishedSeek, TellLocation, FinishedWait) forwards to the COM importer and
 * wraps the returned request in an LFBriefcaseRequest80 bound to the same connection. The caller
 * reads each request to choose its next step. Streaming, document conflict handling, passwords and
 * logging are fixed values or no-ops.
 */
using System;
using Obnevio.Connection.Lfso;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFBriefcaseImporter80 : LFBriefcaseImporter
    {
        private ILFBriefcaseImporter Importer
        {
            get { return (ILFBriefcaseImporter)BackingObject; }
        }

        internal LFBriefcaseImporter80(ILFBriefcaseImporter importer, LFConnection connection) : base(importer, connection) { }

        public override LFFolderConflictAction FolderConflictOption
        {
            get { return Enum80.ParseFolderConflictOption(Importer.FolderConflictOption); }
            // Enum80 converts the folder conflict option in both directions between the library
            // enum and the COM enum.
            set { Importer.FolderConflictOption = Enum80.ParseFolderConflictOption(value);}
        }

        public override bool AllowCancel
        {
            get { return Importer.AllowCancel; }
        }

        public override string BriefcaseName
        {
            get { return Importer.BriefcaseName; }
            set { Importer.BriefcaseName = value; }
        }

        /// <summary>
        /// Streaming is not offered: it reads false and writes are ignored.
        /// </summary>
        public override bool Stream
        {
            get { return false; }
            set {}
        }

        public override int LastError
        {
            get { return Importer.LastError; }
        }

        public override LFDocumentConflictAction DocumentConflictOption
        {
            // Always reports NewName; any other action that is set is ignored.
            get { return LFDocumentConflictAction.NewName; }
            set { }
        }

        public override LFBriefcaseRequest Start()
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.Start(), this.Connection);
        }

        public override void Cancel()
        {
            Importer.Cancel();
        }

        public override LFBriefcaseRequest WriteData(byte[] buffer)
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.WriteData(buffer), this.Connection);
        }

        public override LFBriefcaseRequest SetMatchTemplates()
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.SetMatchTemplates(), this.Connection);
        }

        public override LFBriefcaseRequest FinishedSeek()
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.FinishedSeek(), this.Connection);
        }

        public override LFBriefcaseRequest TellLocation(Int64 position)
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.TellLocation(position), this.Connection);
        }

        public override LFBriefcaseRequest FinishedWait()
        {
            return new LFBriefcaseRequest80((ILFBriefcaseRequest)Importer.FinishedWait(), this.Connection);
        }

        public override void SetPassword(string password)
        {
            // Do nothing
        }

        /// <summary>
        /// Returns null because no password is ever handed to the COM importer, so callers get no
        /// request object from this step.
        /// </summary>
        public override LFBriefcaseRequest FinishedPassword()
        {
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; the COM importer, reached through BackingObject, is
            // disposed afterwards.
            base.Dispose(disposing);

            Importer.Dispose();
        }

        public override bool HasLog
        {
            get { return false; }
        }

        public override void ExportLog(string fileName)
        {
        }

        public override int WarningCount
        {
            get { return 0; }
        }

        public override string LogFileName
        {
            get { return null; }
        }
    }
}
