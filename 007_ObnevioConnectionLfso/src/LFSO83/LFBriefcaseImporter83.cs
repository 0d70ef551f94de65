/*
 * Wraps the LFSO83Lib briefcase importer, which is driven one step at a time. Start, WriteData,
 * SetMatchTemplates, TellLocation and the Finished… calls each return the backend's next request.
 * That request is wrapped in a new LFBriefcaseRequest83 for the caller to inspect before choosing
 * the next call. Conflict options are converted through Enum83 in both directions. Log and warning
 * features are gated on the server version number in the same way as in the exporter.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFBriefcaseImporter83 : LFBriefcaseImporter
    {
        private int versionNumber = 800;
        internal LFBriefcaseImporter83(LFSO83Lib.ILFBriefcaseImporter importer, LFConnection connection)
            : base(importer, connection)
        {
            LFServerInformation info = connection.CachedServerInformation;
            // Version 8.3 gives 8*100 + 3*10 = 830, the threshold for log and warning support
            // below.
            versionNumber = info.Version.Major * 100 + info.Version.Minor * 10;
        }

        public override LFFolderConflictAction FolderConflictOption
        {
            get { return Enum83.ParseFolderConflictOption(this.Importer.FolderConflictOption); }
            // The same Enum83 method name serves both directions; the overload picked by the
            // argument type converts to the library enum here.
            set { this.Importer.FolderConflictOption = Enum83.ParseFolderConflictOption(value); }
        }

        public override bool AllowCancel
        {
            get { return this.Importer.AllowCancel; }
        }

        public override string BriefcaseName
        {
            get { return this.Importer.BriefcaseName; }
            set { this.Importer.BriefcaseName = value; }
        }

        public override bool Stream
        {
            get { return this.Importer.Stream; }
            set { this.Importer.Stream = value; }
        }

        public override int LastError
        {
            get { return this.Importer.LastError; }
        }

        public override LFDocumentConflictAction DocumentConflictOption
        {
            get { return Enum83.ParseDocumentConflictOption(this.Importer.DocumentConflictOption); }
            set { this.Importer.DocumentConflictOption = Enum83.ParseDocumentConflictOption(value); }
        }

        private LFSO83Lib.ILFBriefcaseImporter Importer
        {
            get { return (LFSO83Lib.ILFBriefcaseImporter)this.BackingObject; }
        }

        public override LFBriefcaseRequest Start()
        {
            return new LFBriefcaseRequest83(this.Importer.Start(), this.Connection);
        }

        public override void Cancel()
        {
            this.Importer.Cancel();
        }

        public override LFBriefcaseRequest WriteData(byte[] buffer)
        {
            return new LFBriefcaseRequest83(this.Importer.WriteData(buffer), this.Connection);
        }

        public override LFBriefcaseRequest SetMatchTemplates()
        {
            return new LFBriefcaseRequest83(this.Importer.SetMatchTemplates(), this.Connection);
        }

        public override LFBriefcaseRequest FinishedSeek()
        {
            return new LFBriefcaseRequest83(this.Importer.FinishedSeek(), this.Connection);
        }

        public override LFBriefcaseRequest TellLocation(long position)
        {
            // The position is handed to the importer, which returns the next request.
            return new LFBriefcaseRequest83(this.Importer.TellLocation(position), this.Connection);
        }

        public override LFBriefcaseRequest FinishedWait()
        {
            return new LFBriefcaseRequest83(this.Importer.FinishedWait(), this.Connection);
        }

        public override void SetPassword(string password)
        {
            // Only stores the password on the importer; FinishedPassword is the separate call that
            // returns the next request.
            this.Importer.Password = password;
        }

        public override LFBriefcaseRequest FinishedPassword()
        {
            return new LFBriefcaseRequest83(this.Importer.FinishedPassword(), this.Connection);
        }

        protected override void Dispose(bool disposing)
        {
            // The backing importer is disposed whatever the value of disposing, and before the
            // base class cleanup runs; a null backing object skips it.
            if (this.Importer != null)
            {
                this.Importer.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool HasLog
        {
            get
            {
                // Short-circuits below 830, so older servers are never asked for a log.
                return versionNumber >= 830 && this.Importer.HasLog;
            }
        }

        public override void ExportLog(string fileName)
        {
            if (this.HasLog)
            {
                LFSO83Lib.ILFLogFileReadStream stream = (LFSO83Lib.ILFLogFileReadStream)this.Importer.LogFileReadStream;
                stream.Export(fileName);
            }
        }

        public override int WarningCount
        {
            get
            {
                if (versionNumber >= 830)
                {
                    return this.Importer.WarningCount;
                }
                // Numbers below 830 report zero warnings without querying the importer.
                return 0;
            }
        }

        public override string LogFileName
        {
            get
            {
                if (this.HasLog)
                {
                    LFSO83Lib.ILFLogFileReadStream stream = (LFSO83Lib.ILFLogFileReadStream)this.Importer.LogFileReadStream;
                    return stream.Filename;
                }
                // Null when there is no log, including for numbers below 830.
                return null;
            }
        }
    }
}
