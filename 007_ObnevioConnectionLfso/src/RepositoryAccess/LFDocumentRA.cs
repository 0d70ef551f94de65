/*
 * Wraps a server-side DocumentInfo, held as the base class's BackingObject and read through Info,
 * and exposes it through the ILFDocument members. Most properties build a fresh wrapper from Info
 * and the shared Connection on each read rather than caching one. Both Create overloads resolve
 * the parent folder's FolderInfo and an EntryNameOption, then call DocumentInfo.Create. Volume
 * changes go through MigrateTo. Signing members throw not-supported, and version members check
 * IsUnderVersionControl first.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Server side representation of a Document
    /// </summary>
    internal class LFDocumentRA : LFEntryRA, ILFDocument
    {
        /// <summary>
        /// Backs the object with a new DocumentInfo made from the connection's session, for use
        /// with one of the Create overloads.
        /// </summary>
        internal LFDocumentRA(LFConnection connection)
            : base(new DocumentInfo(connection.GetSession()), connection)
        {
        }

        /// <summary>
        /// Wraps an existing DocumentInfo, so reads go straight to that server object.
        /// </summary>
        internal LFDocumentRA(DocumentInfo document, LFConnection connection)
            : base(document, connection)
        {
        }

        /// <summary>
        /// Each read returns a new wrapper, so two reads never share one instance.
        /// </summary>
        public LFDocumentPages Pages => new LFDocumentPagesRA(Info, Connection);

        public LFDocumentPageStats PageStats => new LFDocumentPageStatsRA(Info.GetStatistics(), Connection);

        public LFElectFile ElectFile
        {
            get
            {
                return new LFElectFileRA(Info, Connection);
            }
        }

        public LFVersionControlInfo VersionControlInfo
        {
            get
            {
                return new LFVersionControlInfo.Default(Info, Connection);
            }
        }

        public LFVolume Volume
        {
            get
            {
                // The volume info is looked up by name through the session on every read.
                return new LFVolumeRA(Obnevio.RepositoryAccess.Volume.GetInfo(Info.VolumeName, this.GetSession()), Connection);
            }
            set
            {
                // A null value is ignored, so the volume is left as it is instead of being
                // cleared.
                if (null != value)
                {
                    Info.MigrateTo(value.Name);
                }
            }
        }

        public string VolumeName
        {
            get
            {
                EntryInfo info = Info;
                return info.VolumeName;
            }
        }

        public LFVersionData VersionData
        {
            get
            {
                // When TryGetVersionGroup gives null, the default value is returned instead of a
                // wrapper.
                VersionGroup versionGroup = Info.TryGetVersionGroup();

                return versionGroup == null ? default(LFVersionData) : new LFVersionDataRA(Info, versionGroup, Connection);
            }
        }

        public int Flags
        {
            get
            {
                // Always 0; nothing is read from Info.
                return 0;
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            EntryInfo info = Info;
            // Unlike the Volume setter there is no null check, because volume.Name is read
            // directly; the method returns null rather than a progress object.
            info.MigrateTo(volume.Name);

            return null;
        }

        public LFFieldData FieldData => new LFFieldDataRA(Info, Connection);

        public LFTemplate Template
        {
            get
            {
                // A null or empty TemplateName yields null without any template lookup.
                return string.IsNullOrEmpty(Info.TemplateName) ? null : new LFTemplateRA(Obnevio.RepositoryAccess.Template.GetInfo(Info.TemplateName, this.GetSession()), Connection);
            }
        }

        private DocumentInfo Info
        {
            get
            {
                // The cast holds because both constructors pass a DocumentInfo to the base.
                return (DocumentInfo)BackingObject;
            }
        }

        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // parentFolder must be an LFObject whose BackingObject is a FolderInfo; otherwise a
            // cast throws InvalidCastException.
            LFObject lfFolder = (LFObject)parentFolder;
            FolderInfo parentFolderInfo = (FolderInfo)lfFolder.BackingObject;

            // No option is set by default; autoRename adds Rename.
            EntryNameOption entryNameOption = default(EntryNameOption);

            if (autoRename)
            {
                // For example, autoRename true gives Rename, while false leaves the default value
                // with no option set.
                entryNameOption |= EntryNameOption.Rename;
            }

            // A null volume selects the overload that takes no volume name.
            if (null != volume)
            {
                Info.Create(parentFolderInfo, name, volume.Name, entryNameOption);
            }
            else
            {
                Info.Create(parentFolderInfo, name, entryNameOption);
            }
        }

        /// <summary>
        /// The form of ILFDocument91 that names the volume (CreateEntryTaskModule calls it when the connection supports
        /// volumes by name); without a name, the Create overload that takes no volume name is used.
        /// </summary>
        public void Create(string name, ILFFolder parentFolder, string volumeName, bool autoRename)
        {
            FolderInfo parentFolderInfo = (FolderInfo)((LFObject)parentFolder).BackingObject;
            EntryNameOption entryNameOption = autoRename ? EntryNameOption.Rename : default(EntryNameOption);
            // Both null and empty names take the no-volume path, whereas the other overload only
            // tests the LFVolume for null.
            if (string.IsNullOrEmpty(volumeName))
                Info.Create(parentFolderInfo, name, entryNameOption);
            else
                Info.Create(parentFolderInfo, name, volumeName, entryNameOption);
        }

        /// <summary>
        /// The links come from GetEntryLinks(false) and are wrapped, together with the connection,
        /// in a new collection on each call.
        /// </summary>
        public LFCollection<LFEntryLink> FindLinks() => new LFCollectionRA<LFEntryLink, EntryLinkInfo>(Info.GetEntryLinks(false), Connection);

#pragma warning disable 1591 // Disable missing XML-comment warning

        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            // Passes a null list rather than asking Info for signatures.
            return new LFCollectionRA<LFDocumentSignature, DocumentSignatureInfo>((System.Collections.Generic.IList<DocumentSignatureInfo>)null, this.Connection);
        }

        public LFFieldData PreloadFields()
        {
            // Returns the same kind of fresh wrapper as the FieldData property, with no extra
            // loading done here.
            return FieldData;
        }

        /// <summary>
        /// Signing key pairs and signatures are not made through this library's wrappers.
        /// </summary>
        public LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate)
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        public LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData)
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        public LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair, System.Collections.Generic.IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, string imageMimeType, string comment)
        {
            throw Obnevio.Workflow.WER.NewNotSupportedException();
        }

        /// <summary>
        /// Does nothing when the document is already under version control.
        /// </summary>
        public void PutUnderVersionControl(string comments, string[] labels)
        {
            if (!Info.IsUnderVersionControl)
            {
                Info.PutUnderVersionControl(comments, labels);
            }
        }

        public LFVersionHistory GetVersionHistory()
        {
            // Returns null when the document is not under version control, rather than an empty
            // history.
            return Info.IsUnderVersionControl ? new LFVersionHistoryRA(Info.GetVersionHistory(), Connection) : null;
        }
#pragma warning restore 1591
    }
}
