/*
 * Adapts an LFSO82Lib briefcase exporter. The constructor turns the connection's cached server
 * version into a number that gates features: the log and the warning count need 820 or more; the
 * shortcut, thumbnail and RM-data setters need 810; the audit-data and signature setters need 820.
 * Gated setters are silently ignored on older servers, while their getters still read the library.
 * Entries, folders, volumes and options are set first, and then Export opens the exporter, streams
 * its output in chunks and closes it again.
 */
using System;
using Obnevio;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFBriefcaseExporter82 : LFBriefcaseExporter
    {
        private int versionNumber = 800;
        internal LFBriefcaseExporter82(LFSO82Lib.ILFBriefcaseExporter exporter, LFConnection connection)
            : base(exporter, connection)
        {
            LFServerInformation information = connection.CachedServerInformation;
            // For example, server 8.1 gives 8*100 + 1*10 = 810, and 8.2 gives 820; the initial
            // value of 800 applies only until this line runs.
            versionNumber = information.Version.Major * 100 + information.Version.Minor * 10;
        }

        private LFSO82Lib.ILFBriefcaseExporter Exporter
        {
            get { return (LFSO82Lib.ILFBriefcaseExporter)BackingObject; }
        }

        public override bool HasLog
        {
            get
            {
                // The short-circuit means Exporter.HasLog is never touched on servers below 820.
                return versionNumber >= 820 && Exporter.HasLog;
            }
        }

        public override void AddEntry(ILFEntry entry)
        {
            // The entry must be an LFEntry82. Any other ILFEntry makes the as-cast return null,
            // and reading BackingObject then throws.
            LFEntry82 lfEntry = entry as LFEntry82;
            Exporter.AddEntry((LFSO82Lib.ILFEntry)lfEntry.BackingObject);
        }

        public override void AddFolder(ILFFolder folder)
        {
            LFEntry82 lfFolder = folder as LFEntry82;
            // Folders are also expected to be LFEntry82 wrappers, and their backing object must be
            // the library's LFFolder class.
            Exporter.AddFolder((LFSO82Lib.LFFolder)lfFolder.BackingObject);
        }

        public override void AddPassword(string password)
        {
            Exporter.AddPassword(password);
        }

        public override void AddServerSigningThumbprint(string thumbprint)
        {
            Exporter.AddServerSigningThumbprint(thumbprint);
        }

        public override void AddVolume(LFVolume volume)
        {
            // A null volume is ignored instead of being passed to the library.
            if (volume != null)
            {
                Exporter.AddVolume((LFSO82Lib.LFVolume)volume.BackingObject);
            }
        }

        public override void ExportLog(string fileName)
        {
            // When there is no log, for example on servers below 820, nothing is written to
            // fileName.
            if(HasLog)
            {
                LFSO82Lib.ILFLogFileReadStream readStream = (LFSO82Lib.ILFLogFileReadStream)Exporter.LogFileReadStream;
                readStream.Export(fileName);
            }
        }

        /// <summary>
        /// Reads 131072-byte (128 KiB) chunks until the library returns an empty array. The cancel
        /// handler is asked before each chunk is written; if it sets Cancel, the loop stops and
        /// that chunk is dropped. Close runs in finally, so it happens on completion, on cancel and
        /// on exceptions. exportStream is written to but not flushed or closed here.
        /// </summary>
        public override void Export(System.IO.Stream exportStream, System.ComponentModel.CancelEventHandler cancelHandler)
        {
            Exporter.Open();
            try
            {
                // read data
                // note that the size specified here should not exceed 2G
                byte[] data = (byte[])Exporter.ReadData(131072);
                while (data.Length > 0)
                {
                    if (cancelHandler != null)
                    {
                        System.ComponentModel.CancelEventArgs cancelEvent = new System.ComponentModel.CancelEventArgs(false);
                        cancelHandler(this, cancelEvent);
                        if (cancelEvent.Cancel) break;
                    }
                    // write file
                    exportStream.Write(data, 0, data.Length);
                    // read data again
                    data = (byte[])Exporter.ReadData(131072);
                }
            }
            finally
            {
                Exporter.Close();
            }
        }

        public override int WarningCount
        {
            get 
            {
                // Servers below 820 report 0 without asking the library.
                if (versionNumber >= 820)
                {
                    return Exporter.WarningCount;
                }
                return 0;
            }
        }

        public override string LogFileName
        {
            get
            {
                // Returns null when there is no log, so callers must allow for a missing file
                // name.
                if (HasLog)
                {
                    LFSO82Lib.ILFLogFileReadStream readStream = (LFSO82Lib.ILFLogFileReadStream)Exporter.LogFileReadStream;
                    return readStream.Filename;
                }
                return null;
            }
        }

        public override bool ExcludeAnnotations
        {
            get
            {
                return Exporter.ExcludeAnnotations;
            }
            set
            {
                Exporter.ExcludeAnnotations = value;
            }
        }

        public override bool ExcludeElectFiles
        {
            get
            {
                return Exporter.ExcludeElectFiles;
            }
            set
            {
                Exporter.ExcludeElectFiles = value;
            }
        }

        public override bool ExcludeDocuments
        {
            get
            {
                return Exporter.ExcludeDocuments;
            }
            set
            {
                Exporter.ExcludeDocuments = value;
            }
        }

        public override bool ExcludeImages
        {
            get
            {
                return Exporter.ExcludeImages;
            }
            set
            {
                Exporter.ExcludeImages = value;
            }
        }

        public override bool ExcludeText
        {
            get
            {
                return Exporter.ExcludeText;
            }
            set
            {
                Exporter.ExcludeText = value;
            }
        }

        public override bool ExcludeShortcuts
        {
            get
            {
                return Exporter.ExcludeShortcuts;
            }
            set
            {
                // Below 810 the value is discarded without any error, so the getter may not
                // reflect what was set.
                if (versionNumber >= 810)
                {
                    Exporter.ExcludeShortcuts = value;
                }
            }
        }

        public override bool ExcludeThumbnails
        {
            get
            {
                return Exporter.ExcludeThumbnails;
            }
            set
            {
                if (versionNumber >= 810)
                {
                    Exporter.ExcludeThumbnails = value;
                }
            }
        }

        public override bool ExcludeUsernames
        {
            get
            {
                return Exporter.ExcludeUsernames;
            }
            set
            {
                Exporter.ExcludeUsernames = value;
            }
        }

        public override bool IncludeAuditData
        {
            get
            {
                return Exporter.IncludeAuditData;
            }
            set
            {
                //Not available in server 8
                if (versionNumber >= 820)
                {
                    Exporter.IncludeAuditData = value;
                }
            }
        }

        public override bool IncludeDocumentSignatures
        {
            get
            {
                return Exporter.IncludeDocumentSignatures;
            }
            set
            {
                //Not available in server 8
                if (versionNumber >= 820)
                {
                    Exporter.IncludeDocumentSignatures = value;
                }
            }
        }

        public override bool IncludeFolderTree
        {
            get
            {
                return Exporter.IncludeFolderTree;
            }
            set
            {
                Exporter.IncludeFolderTree = value;
            }
        }

        public override bool IncludeRMData
        {
            get
            {
                return Exporter.IncludeRMData;
            }
            set
            {
                // Same gating as the shortcut and thumbnail setters: ignored below 810.
                if (versionNumber >= 810)
                {
                    Exporter.IncludeRMData = value;
                }
            }
        }

        public override bool IncludeVersionHistory
        {
            get
            {
                // Always reports false, and the setter discards its value.
                return false;
            }
            set
            {
                //Not available in server 8
            }
        }

        public override bool RecurseSubfolders
        {
            get
            {
                return Exporter.RecurseSubfolders;
            }
            set
            {
                Exporter.RecurseSubfolders = value;
            }
        }

        public override bool RedactFiles
        {
            get
            {
                return Exporter.RedactFiles;
            }
            set
            {
                Exporter.RedactFiles = value;
            }
        }
    }
}
