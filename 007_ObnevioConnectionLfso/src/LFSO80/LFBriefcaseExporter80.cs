/*
 * Adapts a COM briefcase exporter to LFBriefcaseExporter. Options the COM object supports pass
 * straight through to it; the rest read as false, zero or null and ignore writes. Callers add
 * entries, folders and volumes, set options, then call Export. Export opens the COM exporter,
 * copies its data into the given stream in chunks, and closes it in a finally block whether the
 * copy ends, is cancelled or throws.
 */
using Obnevio.Project;
using LFSO80Lib;
using System.ComponentModel;
using System.IO;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFBriefcaseExporter80 : LFBriefcaseExporter
    {
        /// <summary>
        /// Casts the backing object from the constructor on every access; each pass-through member
        /// relies on it being an ILFBriefcaseExporter.
        /// </summary>
        private ILFBriefcaseExporter Exporter
        {
            get { return (ILFBriefcaseExporter)BackingObject; }
        }

        internal LFBriefcaseExporter80(ILFBriefcaseExporter exporter, LFConnection connection) : base(exporter, connection) { }

        /// <summary>
        /// No export log is produced here: HasLog, WarningCount and LogFileName report false, 0 and
        /// null, and ExportLog writes nothing.
        /// </summary>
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

        public override bool ExcludeAnnotations
        {
            get { return Exporter.ExcludeAnnotations; }
            set { Exporter.ExcludeAnnotations = value; }
        }

        public override bool ExcludeElectFiles
        {
            get { return Exporter.ExcludeElectFiles; }
            set { Exporter.ExcludeElectFiles = value; }
        }

        public override bool ExcludeDocuments
        {
            get { return Exporter.ExcludeDocuments; }
            set { Exporter.ExcludeDocuments = value; }
        }

        public override bool ExcludeImages
        {
            get { return Exporter.ExcludeImages; }
            set { Exporter.ExcludeImages = value; }
        }

        public override bool ExcludeText
        {
            get { return Exporter.ExcludeText; }
            set { Exporter.ExcludeText = value; }
        }

        /// <summary>
        /// Shortcuts, thumbnails, audit data, signatures, records management data and version
        /// history are not forwarded: they always read false, and setting them has no effect.
        /// </summary>
        public override bool ExcludeShortcuts
        {
            get { return false; }
            set {}
        }

        public override bool ExcludeThumbnails
        {
            get { return false; }
            set {}
        }

        public override bool ExcludeUsernames
        {
            get { return Exporter.ExcludeUsernames; }
            set { Exporter.ExcludeUsernames = value; }
        }

        public override bool IncludeAuditData
        {
            get { return false; }
            set {}
        }

        public override bool IncludeDocumentSignatures
        {
            get { return false; }
            set {}
        }

        public override bool IncludeFolderTree
        {
            get { return Exporter.IncludeFolderTree; }
            set { Exporter.IncludeFolderTree = value; }
        }

        public override bool IncludeRMData
        {
            get { return false; }
            set {}
        }

        public override bool IncludeVersionHistory
        {
            get { return false; }
            set {}
        }

        public override bool RecurseSubfolders
        {
            get { return Exporter.RecurseSubfolders; }
            set { Exporter.RecurseSubfolders = value; }
        }

        public override bool RedactFiles
        {
            get { return Exporter.RedactFiles; }
            set { Exporter.RedactFiles = value; }
        }

        /// <summary>
        /// Only an LFEntry80 carries the backing COM entry used here; its BackingObject is cast to
        /// the LFSO80Lib entry interface before being handed to the exporter.
        /// </summary>
        public override void AddEntry(ILFEntry entry)
        {
            LFEntry80 e = entry as LFEntry80;

            Exporter.AddEntry((LFSO80Lib.ILFEntry)e.BackingObject);
        }

        /// <summary>
        /// Folders are also taken as LFEntry80, but their backing object is cast to the COM
        /// LFFolder class rather than an interface.
        /// </summary>
        public override void AddFolder(ILFFolder folder)
        {
            LFEntry80 e = folder as LFEntry80;

            Exporter.AddFolder((LFSO80Lib.LFFolder)e.BackingObject);
        }

        /// <summary>
        /// Passwords and signing thumbprints are accepted and dropped.
        /// </summary>
        public override void AddPassword(string password)
        {
            // Do nothing
        }

        public override void AddServerSigningThumbprint(string thumbprint)
        {
            // Do nothing
        }

        public override void AddVolume(LFVolume volume)
        {
            // A null volume is skipped rather than passed to the COM exporter.
            if (volume != null)
            {
                Exporter.AddVolume((LFSO80Lib.LFVolume)volume.BackingObject);
            }
        }

        public override void Export(Stream exportStream, CancelEventHandler cancelHandler)
        {
            Exporter.Open();
            try
            {
                // Reads are requested in chunks of 131072 bytes (128 KiB); an empty array means
                // the data is exhausted and ends the loop.
                byte[] buffer = (byte[])Exporter.ReadData(131072);

                while (buffer.Length > 0)
                {
                    // The handler is asked before each chunk is written, so a cancel drops the
                    // chunk already read and stops; bytes already written to the stream stay
                    // there.
                    if (cancelHandler != null)
                    {
                        CancelEventArgs e = new CancelEventArgs(false);
                        cancelHandler.Invoke(this, e);
                        if (e.Cancel)
                        {
                            break;
                        }
                    }

                    exportStream.Write(buffer, 0, buffer.Length);
                    buffer = (byte[])Exporter.ReadData(131072);
                }
            }
            finally
            {
                // Runs after a normal end, a cancel or an exception, so every Open is paired with
                // a Close.
                Exporter.Close();
            }
        }
    }
}
