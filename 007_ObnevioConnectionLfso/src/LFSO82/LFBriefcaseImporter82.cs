/*
 * Adapts an LFSO82Lib briefcase importer. The import runs as a series of steps: Start, WriteData,
 * SetMatchTemplates, FinishedSeek, TellLocation, FinishedWait and FinishedPassword each return the
 * library's next request, wrapped in an LFBriefcaseRequest82 that exposes its type, seek position,
 * data amount and progress. Conflict options are translated in both directions through Enum82. As
 * with the exporter, the cached server version gates the log and the warning count at 820.
 */
using System;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFBriefcaseImporter82 : LFBriefcaseImporter
    {
        private int versionNumber = 800;
        internal LFBriefcaseImporter82(LFSO82Lib.ILFBriefcaseImporter importer, LFConnection connection)
            : base(importer, connection) 
        {
            LFServerInformation information = connection.CachedServerInformation;
            // The version number uses the same scheme as the exporter; for example, 8.2 gives 820.
            versionNumber = information.Version.Major * 100 + information.Version.Minor * 10;
        }

        private LFSO82Lib.ILFBriefcaseImporter Importer
        {
            get { return (LFSO82Lib.ILFBriefcaseImporter)BackingObject; }
        }

        public override LFFolderConflictAction FolderConflictOption
        {
            get
            {
                return Enum82.ParseFolderConflictOption(Importer.FolderConflictOption);
            }
            set
            {
                // Enum82.ParseFolderConflictOption is overloaded and maps the other way here, from
                // this library's enum to the LFSO82Lib value.
                Importer.FolderConflictOption = Enum82.ParseFolderConflictOption(value);
            }
        }

        public override LFBriefcaseRequest Start()
        {
            return new LFBriefcaseRequest82(Importer.Start(), Connection);
        }

        public override void Cancel()
        {
            Importer.Cancel();
        }

        public override bool AllowCancel
        {
            get 
            {
                return Importer.AllowCancel;
            }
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

        public override int LastError
        {
            get 
            {
                return Importer.LastError;
            }
        }

        public override LFBriefcaseRequest WriteData(byte[] buffer)
        {
            // The whole buffer is handed to the library in one call, and the request that comes
            // back is wrapped.
            return new LFBriefcaseRequest82(Importer.WriteData(buffer), Connection);
        }

        public override LFDocumentConflictAction DocumentConflictOption
        {
            get
            {
                return Enum82.ParseDocumentConflictOption(Importer.DocumentConflictOption);
            }
            set
            {
                Importer.DocumentConflictOption = Enum82.ParseDocumentConflictOption(value);
            }
        }

        public override LFBriefcaseRequest SetMatchTemplates()
        {
            return new LFBriefcaseRequest82(Importer.SetMatchTemplates(), Connection);
        }

        public override LFBriefcaseRequest FinishedSeek()
        {
            return new LFBriefcaseRequest82(Importer.FinishedSeek(), Connection);
        }

        public override LFBriefcaseRequest TellLocation(long position)
        {
            return new LFBriefcaseRequest82(Importer.TellLocation(position), Connection);
        }

        public override LFBriefcaseRequest FinishedWait()
        {
            return new LFBriefcaseRequest82(Importer.FinishedWait(), Connection);
        }

        public override void SetPassword(string password)
        {
            // Only stores the password on the library object and issues no request;
            // FinishedPassword is the call that returns the next request.
            Importer.Password = password;
        }

        public override LFBriefcaseRequest FinishedPassword()
        {
            return new LFBriefcaseRequest82(Importer.FinishedPassword(), Connection);
        }

        protected override void Dispose(bool disposing)
        {
            // Importer is null when there is no backing object. The library importer is disposed
            // whatever the disposing flag is, and only then does the base class dispose.
            if (Importer != null)
            {
                Importer.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool HasLog
        {
            get
            {
                // The short-circuit keeps Importer.HasLog from being read on servers below 820.
                return versionNumber >= 820 && Importer.HasLog;
            }
        }

        public override void ExportLog(string fileName)
        {
            if(HasLog)
            {
                LFSO82Lib.ILFLogFileReadStream readStream = (LFSO82Lib.ILFLogFileReadStream)Importer.LogFileReadStream;
                readStream.Export(fileName);
            }
        }

        public override int WarningCount
        {
            get 
            {
                // Servers below 820 report 0 without asking the library.
                if (versionNumber >= 820)
                {
                    return Importer.WarningCount;
                }
                return 0;
            }
        }

        public override string LogFileName
        {
            get 
            {
                // Returns null when there is no log.
                if (HasLog)
                {
                    LFSO82Lib.ILFLogFileReadStream readStream = (LFSO82Lib.ILFLogFileReadStream)Importer.LogFileReadStream;
                    return readStream.Filename;
                }
                return null;
            }
        }
    }
}
