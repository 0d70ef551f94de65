/*
 * Adapts the 8.1 library's briefcase exporter to the LFBriefcaseExporter base. Most option flags
 * are read and written straight through the wrapped library object. Features this version lacks
 * report fixed defaults and ignore writes. Callers set the flags and add entries, folders and
 * volumes first, then call Export. Export opens the library exporter, copies its data in chunks
 * into the given stream and closes it again.
 */
using System.ComponentModel;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFBriefcaseExporter81 : LFBriefcaseExporter
    {
        internal LFBriefcaseExporter81(LFSO81Lib.ILFBriefcaseExporter exporter, LFConnection connection)
            : base(exporter, connection)
        { }

        /// <summary>
        /// There is no export log for this library version, so HasLog is false, ExportLog does
        /// nothing, WarningCount is 0 and LogFileName is null.
        /// </summary>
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

        /// <summary>
        /// Each Exclude and Include flag that has a library counterpart is forwarded on every get
        /// and set, so no value is cached in this wrapper.
        /// </summary>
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
                Exporter.ExcludeShortcuts = value;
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
                Exporter.ExcludeThumbnails = value;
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

        /// <summary>
        /// Audit data is not offered here: the getter always returns false and a set is silently
        /// dropped, so reading back after setting true still gives false.
        /// </summary>
        public override bool IncludeAuditData
        {
            get
            {
                return false;
            }

            set
            { }
        }

        /// <summary>
        /// Document signatures behave the same way: always false, and writes are ignored.
        /// </summary>
        public override bool IncludeDocumentSignatures
        {
            get
            {
                return false;
            }

            set
            { }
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
                Exporter.IncludeRMData = value;
            }
        }

        /// <summary>
        /// Version history is likewise fixed at false, and any value set is discarded.
        /// </summary>
        public override bool IncludeVersionHistory
        {
            get
            {
                return false;
            }

            set
            { }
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

        /// <summary>
        /// Typed view of the object passed to the constructor, which the base class holds as
        /// BackingObject.
        /// </summary>
        private LFSO81Lib.ILFBriefcaseExporter Exporter =>
            (LFSO81Lib.ILFBriefcaseExporter)this.BackingObject;

        /// <summary>
        /// Only LFEntry81 wrappers work here, because the library object they hold is what gets
        /// handed to the exporter.
        /// </summary>
        public override void AddEntry(ILFEntry entry)
        {
            var e = entry as LFEntry81;
            this.Exporter.AddEntry((LFSO81Lib.ILFEntry)e.BackingObject);
        }

        /// <summary>
        /// The folder must also be an LFEntry81 wrapper, and its backing object is passed on as an
        /// LFSO81Lib.LFFolder.
        /// </summary>
        public override void AddFolder(ILFFolder folder)
        {
            LFEntry81 folder2 = folder as LFEntry81;
            this.Exporter.AddFolder((LFSO81Lib.LFFolder)folder2.BackingObject);
        }

        /// <summary>
        /// Passwords and server signing thumbprints have no counterpart in this version and are
        /// ignored.
        /// </summary>
        public override void AddPassword(string password)
        { }

        public override void AddServerSigningThumbprint(string thumbprint)
        { }

        public override void AddVolume(LFVolume volume)
        {
            // A null volume is skipped rather than passed on.
            if (volume is object)
            {
                this.Exporter.AddVolume((LFSO81Lib.LFVolume)volume.BackingObject);
            }
        }

        /// <summary>
        /// Open must come before the first ReadData. The loop reads, checks for cancellation and
        /// writes, repeating until the library returns no more data.
        /// </summary>
        public override void Export(System.IO.Stream exportStream, CancelEventHandler cancelHandler)
        {
            byte[] buffer;

            this.Exporter.Open();
            try
            {
                // Each read asks the library for 131072 bytes (128 KiB), and an empty array marks
                // the end of the data.
                buffer = (byte[])this.Exporter.ReadData(131072);
                while (buffer.Length > 0)
                {
                    // The handler is asked before each chunk is written. If it sets Cancel, the
                    // loop stops and the chunk just read is dropped, so a cancel at the first
                    // check leaves the stream untouched.
                    if (cancelHandler is object)
                    {
                        var e = new CancelEventArgs(false);
                        cancelHandler(this, e);

                        if (e.Cancel)
                        {
                            break;
                        }
                    }

                    exportStream.Write(buffer, 0, buffer.Length);
                    buffer = (byte[])this.Exporter.ReadData(131072);
                }
            }
            finally
            {
                // Close runs on a normal end, on cancel, and when a read or write throws, so the
                // library exporter is not left open once Open has succeeded.
                this.Exporter.Close();
            }
        }
    }
}
