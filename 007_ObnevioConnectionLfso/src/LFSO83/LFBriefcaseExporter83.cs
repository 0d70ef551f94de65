/*
 * Drives a briefcase export through the LFSO83Lib exporter and gates newer features on the server
 * version. The constructor turns the connection's cached server version into a number such as 830.
 * Each option guarded by that number has a threshold: below it, setters ignore the value, and log
 * and warning queries report nothing without touching the exporter. Callers set options and add
 * entries, folders, volumes and passwords first. They then call Export, which opens the exporter,
 * copies its data into the caller's stream, and closes it in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFBriefcaseExporter83 : LFBriefcaseExporter
    {
        private int versionNumber = 800;
        internal LFBriefcaseExporter83(LFSO83Lib.ILFBriefcaseExporter exporter, LFConnection connection)
            : base(exporter, connection)
        {
            LFServerInformation info = connection.CachedServerInformation;
            // Major times 100 plus minor times 10. For example, 8.3 gives 830, 8.1 gives 810 and
            // 10.0 gives 1000, so the >= checks below also accept any later major version.
            versionNumber = info.Version.Major * 100 + info.Version.Minor * 10;
        }

        public override bool HasLog
        {
            get
            {
                // The && short-circuits, so for a number below 830 the exporter is never asked for
                // HasLog.
                return versionNumber >= 830 && this.Exporter.HasLog;
            }
        }

        public override void ExportLog(string fileName)
        {
            // Without a log this does nothing and no file is written.
            if (this.HasLog)
            {
                LFSO83Lib.ILFLogFileReadStream stream = (LFSO83Lib.ILFLogFileReadStream)this.Exporter.LogFileReadStream;
                stream.Export(fileName);
            }
        }

        public override int WarningCount
        {
            get
            {
                if (versionNumber >= 830)
                {
                    return this.Exporter.WarningCount;
                }
                return 0;
            }
        }

        public override string LogFileName
        {
            get
            {
                if (this.HasLog)
                {
                    LFSO83Lib.ILFLogFileReadStream stream = (LFSO83Lib.ILFLogFileReadStream)this.Exporter.LogFileReadStream;
                    return stream.Filename;
                }
                return null;
            }
        }

        public override bool ExcludeAnnotations
        {
            get { return this.Exporter.ExcludeAnnotations; }
            set { this.Exporter.ExcludeAnnotations = value; }
        }

        public override bool ExcludeElectFiles
        {
            get { return this.Exporter.ExcludeElectFiles; }
            set { this.Exporter.ExcludeElectFiles = value; }
        }

        public override bool ExcludeDocuments
        {
            get { return this.Exporter.ExcludeDocuments; }
            set { this.Exporter.ExcludeDocuments = value; }
        }

        public override bool ExcludeImages
        {
            get { return this.Exporter.ExcludeImages; }
            set { this.Exporter.ExcludeImages = value; }
        }

        public override bool ExcludeText
        {
            get { return this.Exporter.ExcludeText; }
            set { this.Exporter.ExcludeText = value; }
        }

        public override bool ExcludeShortcuts
        {
            get { return this.Exporter.ExcludeShortcuts; }
            // Only the setter is gated; the getter still reads the exporter whatever the version.
            set { if (versionNumber >= 810) this.Exporter.ExcludeShortcuts = value; }
        }

        public override bool ExcludeThumbnails
        {
            get { return this.Exporter.ExcludeThumbnails; }
            set { if (versionNumber >= 810) this.Exporter.ExcludeThumbnails = value; }
        }

        public override bool ExcludeUsernames
        {
            get { return this.Exporter.ExcludeUsernames; }
            set { this.Exporter.ExcludeUsernames = value; }
        }

        public override bool IncludeAuditData
        {
            get { return this.Exporter.IncludeAuditData; }
            // Audit data and document signatures need 830; shortcuts, thumbnails and IncludeRMData
            // need 810.
            set { if (versionNumber >= 830) this.Exporter.IncludeAuditData = value; }
        }

        public override bool IncludeDocumentSignatures
        {
            get { return this.Exporter.IncludeDocumentSignatures; }
            set { if (versionNumber >= 830) this.Exporter.IncludeDocumentSignatures = value; }
        }

        public override bool IncludeFolderTree
        {
            get { return this.Exporter.IncludeFolderTree; }
            set { this.Exporter.IncludeFolderTree = value; }
        }

        public override bool IncludeRMData
        {
            get { return this.Exporter.IncludeRMData; }
            set { if (versionNumber >= 810) this.Exporter.IncludeRMData = value; }
        }

        public override bool RecurseSubfolders
        {
            get { return this.Exporter.RecurseSubfolders; }
            set { this.Exporter.RecurseSubfolders = value; }
        }

        public override bool RedactFiles
        {
            get { return this.Exporter.RedactFiles; }
            set { this.Exporter.RedactFiles = value; }
        }

        public override bool IncludeVersionHistory
        {
            get { return this.Exporter.IncludeVersionHistory; }
            set { this.Exporter.IncludeVersionHistory = value; }
        }

        private LFSO83Lib.ILFBriefcaseExporter Exporter
        {
            get { return (LFSO83Lib.ILFBriefcaseExporter)this.BackingObject; }
        }

        public override void AddEntry(ILFEntry entry)
        {
            LFEntry83 entry83 = entry as LFEntry83;
            // The entry must be an LFEntry83 wrapper; its backing object is passed to the exporter
            // as an ILFEntry.
            this.Exporter.AddEntry((LFSO83Lib.ILFEntry)entry83.BackingObject);
        }

        public override void AddFolder(ILFFolder folder)
        {
            LFEntry83 folder83 = folder as LFEntry83;
            // Folders are also expected as LFEntry83 wrappers, and their backing object must be
            // the library's LFFolder coclass.
            this.Exporter.AddFolder((LFSO83Lib.LFFolder)folder83.BackingObject);
        }

        public override void AddPassword(string password)
        {
            this.Exporter.AddPassword(password);
        }

        public override void AddServerSigningThumbprint(string thumbprint)
        {
            this.Exporter.AddServerSigningThumbprint(thumbprint);
        }

        public override void AddVolume(LFVolume volume)
        {
            // The volume's backing object must be the library's LFVolume coclass, or the cast
            // throws.
            this.Exporter.AddVolume((LFSO83Lib.LFVolume)volume.BackingObject);
        }

        public override void Export(Stream exportStream, CancelEventHandler cancelHandler)
        {
            // Open must come before ReadData. The finally block pairs it with Close even when a
            // read, the cancel handler or the stream write throws.
            this.Exporter.Open();
            try
            {
                // Data is requested 131072 bytes (128 KiB) at a time; an empty array returned by
                // the exporter ends the loop.
                byte[] data = (byte[])this.Exporter.ReadData(131072);
                while (data.Length > 0)
                {
                    if (cancelHandler != null)
                    {
                        // The handler is asked before each chunk is written. If it sets Cancel,
                        // the chunk already read is dropped and the loop stops, leaving a partial
                        // export in the stream.
                        CancelEventArgs args = new CancelEventArgs(false);
                        cancelHandler(this, args);
                        if (args.Cancel)
                            break;
                    }
                    exportStream.Write(data, 0, data.Length);
                    data = (byte[])this.Exporter.ReadData(131072);
                }
            }
            finally
            {
                this.Exporter.Close();
            }
        }
    }
}
