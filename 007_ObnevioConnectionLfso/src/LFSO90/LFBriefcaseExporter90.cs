/*
 * Wraps an LFSO90 briefcase exporter, gating features on the connected server's version and
 * streaming the exported briefcase into a caller's Stream. The constructor turns the cached server
 * version into a number, and each version-dependent member compares against it: log and warning
 * members and the audit and signature options need 840, while the shortcut, thumbnail and RM data
 * options need 810. Only setters are gated; option getters always read the COM object. Export
 * opens the COM exporter, copies its data out buffer by buffer with an optional cancel check, and
 * closes it on every exit.
 */
using System;
using LFSO90Lib;
using Obnevio.Connection.Lfso.LFSO80;
using System.IO;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFBriefcaseExporter90 : LFBriefcaseExporter
    {
        /// <summary>
        /// The default of 800 is overwritten by the constructor from the server version before any
        /// member reads it.
        /// </summary>
        int versionNumber = 800;
        internal LFBriefcaseExporter90(LFSO90Lib.ILFBriefcaseExporter exporter, LFConnection connection)
            : base(exporter, connection)
        {
            LFServerInformation ServerInfo = connection.CachedServerInformation;
            // Major times 100 plus minor times 10: server 8.4 gives 840, 8.1 gives 810 and 9.0
            // gives 900, so 9.x passes every check here.
            versionNumber = (ServerInfo.Version.Major * 100) + (ServerInfo.Version.Minor * 10);
        }

        public override bool HasLog
        {
            get
            {
                // Below 840 the COM HasLog is not read at all and false is returned; ExportLog and
                // LogFileName go through this property and so do nothing or return null on those
                // servers.
                if (versionNumber >= 840)
                    return Exporter.HasLog;
                else
                    return false;
            }
        }

        public override void ExportLog(string fileName)
        {
            // Depends on HasLog, so on servers below 840 no log file is written and no error is
            // raised.
            if(HasLog)
                ((LFSO90Lib.ILFLogFileReadStream)Exporter.LogFileReadStream).Export(fileName);
        }

        public override int WarningCount
        {
            get {
                // Reports 0 below 840 without asking the COM exporter.
                if (versionNumber >= 840)
                    return Exporter.WarningCount;
                else
                    return 0;
            }
        }

        public override string LogFileName
        {
            get
            {
                if(HasLog)
                    return ((LFSO90Lib.ILFLogFileReadStream)Exporter.LogFileReadStream).Filename;
                else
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
                // On servers below 810 the new value is silently dropped, so a later get returns
                // whatever the COM object already held.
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
                // Below 840 the assignment is skipped without error, as with
                // IncludeDocumentSignatures.
                if (versionNumber >= 840)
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
                if (versionNumber >= 840)
                    Exporter.IncludeDocumentSignatures = value;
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
                if (versionNumber >= 810)
                {
                    Exporter.IncludeRMData = value;
                }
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

        public override bool IncludeVersionHistory
        {
            get
            {
                return Exporter.IncludeVersionHistory;
            }
            set
            {
                Exporter.IncludeVersionHistory = value;
            }
        }

        private LFSO90Lib.ILFBriefcaseExporter Exporter
        {
            get { return (ILFBriefcaseExporter)BackingObject; }
        }

        #region ILFBriefcaseExporter Members

        public override void AddEntry(ILFEntry entry)
        {
            // entry must be an LFEntry90; any other implementation of ILFEntry gives null from the
            // as cast and a NullReferenceException on BackingObject.
            LFEntry90 lfsoEntry = entry as LFEntry90;
            Exporter.AddEntry((LFSO90Lib.ILFEntry)lfsoEntry.BackingObject);
        }

        public override void AddFolder(ILFFolder folder)
        {
            LFEntry90 lfsoEntry = folder as LFEntry90;
            // Folders are expected as LFEntry90 too, and their backing object must be the COM
            // LFFolder type for the cast to succeed.
            Exporter.AddFolder((LFSO90Lib.LFFolder)lfsoEntry.BackingObject);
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
            // A null volume is ignored rather than passed to the COM exporter.
            if (volume != null)
                Exporter.AddVolume((LFSO90Lib.LFVolume)volume.BackingObject);
        }

        public override void Export(Stream exportStream, System.ComponentModel.CancelEventHandler cancelHandler)
        {
            // Open must come before ReadData, and the finally below pairs it with Close on every
            // exit, including cancellation and exceptions from the stream or the cancel handler.
            Exporter.Open();

            try
            {
                // Each read asks the COM exporter for 131072 bytes; an empty array ends the loop,
                // so an export with no data writes nothing.
                byte[] buffer = (byte[])Exporter.ReadData(131072);

                while (buffer.Length > 0)
                {
                    // let the caller request cancellation after each buffer transfer
                    if (cancelHandler != null)
                    {
                        System.ComponentModel.CancelEventArgs cancelArgs = new System.ComponentModel.CancelEventArgs();
                        cancelHandler(this, cancelArgs);

                        // Cancelling returns before the current buffer is written; bytes already
                        // written stay in exportStream, and the stream is neither flushed nor
                        // closed here.
                        if (cancelArgs.Cancel)
                            return;
                    }

                    exportStream.Write(buffer, 0, buffer.Length);

                    buffer = (byte[])Exporter.ReadData(131072);
                }
            }
            finally
            {
                Exporter.Close();
            }
        }

        #endregion
    }
}
