/*
 * Presents an LFSO81Lib document object through the library-neutral document, template and entry
 * interfaces, and inherits the common entry behaviour from LFEntry81. Each member reads or writes
 * the backing object through the LFSO cast. Object-valued results come back wrapped in a new
 * 81-specific class that shares this instance's connection, so every property read builds a fresh
 * wrapper. Neutral arguments such as folders and volumes are unwrapped to their LFSO81Lib backing
 * objects before being passed down.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// This class represents a document in Obnevio including its metadata and its page content.
    /// </summary>
    internal sealed class LFDocument81 : LFEntry81, ILFDocument, ILFEntry, System.IDisposable, ISupportJournals, IBackingObject, ILFHasTemplate
    {
        /// <summary>
        /// Builds a brand-new LFSO81Lib.LFDocumentClass as the backing object; Create is the member
        /// that later calls Create on it.
        /// </summary>
        public LFDocument81(LFConnection connection)
            : base(new LFSO81Lib.LFDocumentClass(), connection)
        {
        }

        /// <summary>
        /// Wraps an existing library document; CreateLFEntry uses this overload for DOCUMENT
        /// entries.
        /// </summary>
        public LFDocument81(object doc, LFConnection connection)
            : base(doc, connection)
        {
        }

        /// <summary>
        /// Casts on every access, so a backing object that is not an LFSO81Lib.ILFDocument raises
        /// InvalidCastException when any document member is first used.
        /// </summary>
        private LFSO81Lib.ILFDocument LFSO
        {
            get
            {
                return (LFSO81Lib.ILFDocument)this.BackingObject;
            }
        }

        #region ILFDocument implementation

        public LFVersionControlInfo VersionControlInfo
        {
            get
            {
                // Uses the shared LFVersionControlInfo.Default wrapper rather than an 81-specific
                // class.
                return new LFVersionControlInfo.Default(this.LFSO, this.Connection);
            }
        }

        public LFDocumentPages Pages
        {
            get
            {
                return new LFDocumentPages81(this.LFSO.Pages, this.Connection);
            }
        }

        public LFDocumentPageStats PageStats
        {
            get
            {
                return new LFDocumentPageStats81(this.LFSO.PageStats, this.Connection);
            }
        }

        public LFElectFile ElectFile
        {
            get
            {
                return new LFElectFile81(this.LFSO.ElectFile, this.Connection);
            }
        }

        public LFVolume Volume
        {
            get
            {
                return new LFVolume81(this.LFSO.Volume, this.Connection);
            }

            set
            {
                // The value must expose an LFSO81Lib.LFVolume backing object; a null value throws
                // NullReferenceException when BackingObject is read.
                this.LFSO.Volume = (LFSO81Lib.LFVolume)value.BackingObject;
            }
        }

        public string VolumeName
        {
            get
            {
                // Goes through Volume, so each read builds a new LFVolume81 wrapper before taking
                // its name.
                return this.Volume.Name;
            }
        }

        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // The parent must be an LFFolder81: another ILFFolder type throws
            // InvalidCastException, and null casts to null and then fails on BackingObject.
            LFSO81Lib.LFFolder parent = (LFSO81Lib.LFFolder)((LFFolder81)parentFolder).BackingObject;
            LFSO81Lib.LFVolume pVolume = null;
            // A null volume is passed down as null instead of being rejected.
            if (volume != null)
            {
                pVolume = (LFSO81Lib.LFVolume)volume.BackingObject;
            }

            this.LFSO.Create(name, parent, pVolume, autoRename);
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            // Hides the base LFEntry81.FindLinks, so a call through an LFEntry81-typed reference
            // reaches the base member instead of this one.
            LFSO81Lib.ILFCollection links = this.LFSO.FindLinks();
            return new LFCollection81<LFEntryLink>(links, this.Connection);
        }
        #endregion

        #region ILFHasTemplate implementation

        public LFFieldData FieldData
        {
            get
            {
                return new LFFieldData81(this.LFSO.FieldData, this.Connection);
            }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO81Lib.ILFTemplate template = this.LFSO.Template;
                // When the document has no template, this returns null rather than a wrapper
                // around null.
                if (template != null)
                {
                    return new LFTemplate81(template, this.Connection);
                }

                return null;
            }
        }

        public LFVersionData VersionData
        {
            get
            {
                return new LFVersionData81(this.LFSO.VersionData, this.Connection);
            }
        }

        public int Flags
        {
            get
            {
                // Returns the raw library integer without translating it.
                return this.LFSO.Flags;
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            // As in Create, a null volume goes to the library as null; the returned LFProgress81
            // wraps the library progress object.
            LFSO81Lib.LFVolume lfsoVolume = null;
            if (volume != null)
            {
                lfsoVolume = (LFSO81Lib.LFVolume)volume.BackingObject;
            }

            LFSO81Lib.ILFProgress progress = this.LFSO.Migrate(lfsoVolume);
            return new LFProgress81(progress, this.Connection);
        }

        #endregion

        #region Obnevio API 9.3 ILFDocument implementation

        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            return new LFCollection81<LFDocumentSignature>(null, this.Connection);
        }

        public LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate)
        {
            throw new System.NotImplementedException();
        }

        public LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData)
        {
            throw new System.NotImplementedException();
        }

        public LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair, System.Collections.Generic.IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, string imageMimeType, string comment)
        {
            throw new System.NotImplementedException();
        }

        #endregion

        #region Laserfiece 10 ILFDocument implementation
        public LFFieldData PreloadFields()
        {
            // Reads the FieldDataEx indexer with true, whereas FieldData uses the plain property;
            // each call returns a new wrapper.
            return new LFFieldData81(this.LFSO.FieldDataEx[true], this.Connection);
        }

        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP1101", Justification = "This is the absence of a feature on Obnevio 8.1 Workflow Components")]
        public void PutUnderVersionControl(string comments, string[] labels)
        {
            throw new System.NotImplementedException();
        }

        public LFVersionHistory GetVersionHistory()
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
