/*
 * Wraps an LFSO90 briefcase importer, forwarding options and import steps to the COM object and
 * converting conflict options through Enum90. Each step method returns the importer's next request
 * as a new LFBriefcaseRequest90, through which the caller reads the request's type, data amount
 * and seek position. As in the exporter, the server version is turned into a number in the
 * constructor, and below 840 the log and warning members return false, 0 or null, or do nothing.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFBriefcaseImporter90 : LFBriefcaseImporter
    {
        int versionNumber = 800;
        internal LFBriefcaseImporter90(ILFBriefcaseImporter importer, LFConnection connection)
            : base(importer, connection)
        {
            LFServerInformation ServerInfo = connection.CachedServerInformation;
            // Same formula as the exporter: version 8.4 gives 840, so HasLog, ExportLog,
            // WarningCount and LogFileName reach the COM object only from 8.4 up.
            versionNumber = (ServerInfo.Version.Major * 100) + (ServerInfo.Version.Minor * 10);
        }

        public override LFFolderConflictAction FolderConflictOption
        {
            get
            {
                return Enum90.ParseFolderConflictOption(Importer.FolderConflictOption);
            }
            set
            {
                // The setter uses the Enum90.ParseFolderConflictOption overload that takes this
                // library's enum, converting back to the COM value; DocumentConflictOption does
                // the same.
                Importer.FolderConflictOption = Enum90.ParseFolderConflictOption(value);
            }
        }

        public override bool AllowCancel
        {
            get { return Importer.AllowCancel; }
        }

        public override string BriefcaseName
        {
            get
            {
                return Importer.BriefcaseName;
            }
            set
            {
                Importer.BriefcaseName = value;
            }
        }

        public override bool Stream
        {
            get
            {
                return Importer.Stream;
            }
            set
            {
                Importer.Stream = value;
            }
        }

        /// <summary>
        /// LastError is the COM importer's value as an int, with no conversion and no exception
        /// raised here.
        /// </summary>
        public override int LastError
        {
            get { return Importer.LastError; }
        }

        public override LFDocumentConflictAction DocumentConflictOption
        {
            get
            {
                return Enum90.ParseDocumentConflictOption(Importer.DocumentConflictOption);
            }
            set
            {
                Importer.DocumentConflictOption = Enum90.ParseDocumentConflictOption(value);
            }
        }

        private ILFBriefcaseImporter Importer
        {
            get { return (ILFBriefcaseImporter)BackingObject; }
        }
        #region ILFBriefcaseImporter Members

        /// <summary>
        /// Every step call builds a new request wrapper around what the COM call returned, so a
        /// request object describes only the step that produced it.
        /// </summary>
        public override LFBriefcaseRequest Start()
        {
            return new LFBriefcaseRequest90(Importer.Start(), Connection);
        }

        public override void Cancel()
        {
            Importer.Cancel();
        }

        public override LFBriefcaseRequest WriteData(byte[] buffer)
        {
            return new LFBriefcaseRequest90(Importer.WriteData(buffer), Connection);
        }

        public override LFBriefcaseRequest SetMatchTemplates()
        {
            return new LFBriefcaseRequest90(Importer.SetMatchTemplates(), Connection);
        }

        public override LFBriefcaseRequest FinishedSeek()
        {
            return new LFBriefcaseRequest90(Importer.FinishedSeek(), Connection);
        }

        public override LFBriefcaseRequest TellLocation(long position)
        {
            return new LFBriefcaseRequest90(Importer.TellLocation(position), Connection);
        }

        public override LFBriefcaseRequest FinishedWait()
        {
            return new LFBriefcaseRequest90(Importer.FinishedWait(), Connection);
        }

        public override void SetPassword(string password)
        {
            // Unlike FinishedPassword, this only assigns the COM Password property and returns no
            // request.
            Importer.Password = password;
        }

        public override LFBriefcaseRequest FinishedPassword()
        {
            return new LFBriefcaseRequest90(Importer.FinishedPassword(), Connection);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // The COM importer is disposed whether disposing is true or false, and before the base
            // class runs its own cleanup.
            if (Importer != null)
                Importer.Dispose();

            base.Dispose(disposing);
        }

        public override bool HasLog
        {
            get
            {
                // Below 840 the COM HasLog is never read; ExportLog and LogFileName rely on this
                // and so do nothing or return null on those servers.
                if (versionNumber >= 840)
                {
                    return Importer.HasLog;
                }
                else
                {
                    return false;
                }
            }
        }

        public override void ExportLog(string fileName)
        {
            if (HasLog)
            {
                ((LFSO90Lib.ILFLogFileReadStream)Importer.LogFileReadStream).Export(fileName);
            }
        }

        public override int WarningCount
        {
            get {
                if (versionNumber >= 840)
                {
                    return Importer.WarningCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public override string LogFileName
        {
            get
            {
                if (HasLog)
                {
                    return ((LFSO90Lib.ILFLogFileReadStream)Importer.LogFileReadStream).Filename;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
