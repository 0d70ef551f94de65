/*
 * Wraps a backing LFSO82Lib document object so it can be used through the connection's shared
 * document interface. Each getter reads one member of the backing object and wraps it in a new
 * matching 82 wrapper that carries this object's connection. Methods that take wrappers as
 * arguments unwrap them through BackingObject before passing them to the backing object. The
 * constructors either create a new backing document or wrap an existing one.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    using System;

    internal sealed partial class LFDocument82 : LFEntry82, ILFDocument
    {
        /// <summary>
        /// A constructor that instantiates LfDocument82 object
        /// </summary>
        /// <param name="connection">LFConnection object to be used with the newly constructed object</param>
        public LFDocument82(LFConnection connection)
            : base(new LFSO82Lib.LFDocumentClass(), connection)
        {
        }

        /// <summary>
        /// A constructor that wraps a document object with an LFDocument82 object
        /// </summary>
        /// <param name="doc">the document object to wrap with an LFDocument82 object</param>
        /// <param name="connection">LFConnection object to be used with the newly constructed object</param>
        public LFDocument82(object doc, LFConnection connection)
            : base(doc, connection)
        {
        }

        /// <summary>
        /// Convenient reference to the backing object.
        /// </summary>
        private LFSO82Lib.ILFDocument LFSO
        {
            get
            {
                // The cast runs on every access, so if the backing object is not an
                // LFSO82Lib.ILFDocument, each member that uses LFSO throws InvalidCastException.
                return (LFSO82Lib.ILFDocument)this.BackingObject;
            }
        }

        /// <inheritdoc />
        public LFDocumentPages Pages
        {
            get
            {
                // A new wrapper is built on every read and none is cached, so two reads give two
                // distinct wrapper objects over the backing pages.
                return new LFDocumentPages82(this.LFSO.Pages, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFVersionControlInfo VersionControlInfo
        {
            get
            {
                // Unlike the other getters, this passes the whole backing document rather than one
                // of its sub-objects.
                return new LFVersionControlInfo.Default(this.LFSO, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFDocumentPageStats PageStats
        {
            get
            {
                return new LFDocumentPageStats82(this.LFSO.PageStats, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFElectFile ElectFile
        {
            get
            {
                return new LFElectFile82(this.LFSO.ElectFile, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFVolume Volume
        {
            get
            {
                return new LFVolume82(this.LFSO.Volume, this.Connection);
            }

            set
            {
                // The value must wrap an LFSO82Lib.LFVolume; because value.BackingObject is read
                // directly, a null value throws NullReferenceException.
                this.LFSO.Volume = (LFSO82Lib.LFVolume)value.BackingObject;
            }
        }

        /// <inheritdoc />
        public string VolumeName
        {
            get
            {
                // This goes through the Volume getter, so each read builds a new volume wrapper
                // just to get its name.
                return this.Volume.Name;
            }
        }

        /// <inheritdoc />
        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // parentFolder must be an LFFolder82, or the cast throws InvalidCastException; a null
            // parentFolder casts to null and then throws NullReferenceException when BackingObject
            // is read.
            var parent = (LFSO82Lib.LFFolder)((LFFolder82)parentFolder).BackingObject;
            LFSO82Lib.LFVolume vol = null;
            // A null volume is not rejected; it is passed to the backing Create as a null
            // LFSO82Lib.LFVolume.
            if (volume != null)
            {
                vol = (LFSO82Lib.LFVolume)volume.BackingObject;
            }

            this.LFSO.Create(name, parent, vol, autoRename);
        }

        /// <inheritdoc />
        public LFProgress Migrate(LFVolume volume)
        {
            LFSO82Lib.LFVolume vol = null;
            if (volume != null)
            {
                vol = (LFSO82Lib.LFVolume)volume.BackingObject;
            }

            // This follows the same null-volume handling as Create, and the backing progress
            // object is wrapped so callers see it through the connection's LFProgress type.
            LFSO82Lib.ILFProgress progress = this.LFSO.Migrate(vol);
            return new LFProgress82(progress, this.Connection);
        }

        /// <inheritdoc />
        public LFCollection<LFEntryLink> FindLinks()
        {
            LFSO82Lib.ILFCollection links = this.LFSO.FindLinks();
            // The untyped backing collection is exposed as a collection of LFEntryLink, so its
            // items are read as entry links.
            return new LFCollection82<LFEntryLink>(links, this.Connection);
        }

        /// <inheritdoc />
        public LFFieldData FieldData
        {
            get
            {
                return new LFFieldData82(this.LFSO.FieldData, this.Connection);
            }
        }

        /// <inheritdoc />
        public LFTemplate Template
        {
            get
            {
                LFSO82Lib.ILFTemplate temp = this.LFSO.Template;
                // Unlike most getters here, this checks for a missing template, so a document
                // without one yields null instead of a wrapper around null.
                if (temp != null)
                {
                    return new LFTemplate82(temp, this.Connection);
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <inheritdoc />
        public LFVersionData VersionData
        {
            get
            {
                return new LFVersionData82(this.LFSO.VersionData, this.Connection);
            }
        }

        /// <inheritdoc />
        public int Flags
        {
            get
            {
                // The raw integer from the backing object is returned as is, with no decoding of
                // its bits.
                return this.LFSO.Flags;
            }
        }

        /// <inheritdoc />
        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            return new LFCollection82<LFDocumentSignature>(null, this.Connection);
        }

        /// <inheritdoc />
        public LFFieldData PreloadFields()
        {
            // Unlike the FieldData property, this reads get_FieldDataEx with true, so the returned
            // field data comes from the extended accessor and not the plain FieldData member.
            return new LFFieldData82(this.LFSO.get_FieldDataEx(true), this.Connection);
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

        public void PutUnderVersionControl(string comments, string[] labels)
        {
            throw new System.NotImplementedException();
        }

        public LFVersionHistory GetVersionHistory()
        {
            throw new System.NotImplementedException();
        }
    }
}
