/*
 * Wraps a library document object so callers can create, migrate, sign and version documents
 * through the connection-level interfaces. Most getters build a new 90-suffixed wrapper around the
 * matching library member each time they are read, and pass along the shared connection. Arguments
 * that arrive as wrappers are turned back into library objects by casting their BackingObject.
 * Signing uses two steps: ConstructKeyPair loads a key pair from certificate data, and
 * AddSignature then uses it to sign the latest checked-in version, the current document, or a
 * caller-supplied manifest.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    using System;
    using System.Collections.Generic;
    using Obnevio.Connection.Lfso;

    internal sealed class LFDocument90 : LFEntry90, ILFDocument
    {
        /// <summary>
        /// Starts from a new library document object rather than an existing entry; Create is what
        /// names it and places it under a parent folder.
        /// </summary>
        public LFDocument90(LFConnection connection)
            : base(new LFSO90Lib.LFDocumentClass(), connection)
        {
        }

        /// <summary>
        /// Wraps an existing library document, for example one that LFEntry90.CreateLFEntry finds
        /// to be of document type.
        /// </summary>
        public LFDocument90(object doc, LFConnection connection)
            : base(doc, connection)
        {
        }

        /// <summary>
        /// Every document member goes through this cast of BackingObject; if the backing object is
        /// not a library document, every access throws InvalidCastException.
        /// </summary>
        private LFSO90Lib.ILFDocument LFSO
        {
            get
            {
                return (LFSO90Lib.ILFDocument)this.BackingObject;
            }
        }

        public LFDocumentPages Pages
        {
            get
            {
                // Each read builds a new wrapper, so two reads return two distinct objects.
                return new LFDocumentPages90(this.LFSO.Pages, this.Connection);
            }
        }

        public LFDocumentPageStats PageStats
        {
            get
            {
                return new LFDocumentPageStats90(this.LFSO.PageStats, this.Connection);
            }
        }

        public LFElectFile ElectFile
        {
            get
            {
                return new LFElectFile90(this.LFSO.ElectFile, this.Connection);
            }
        }

        public LFVolume Volume
        {
            get
            {
                return new LFVolume90(this.LFSO.Volume, this.Connection);
            }

            set
            {
                // The value must be a non-null wrapper whose backing object is a library LFVolume;
                // a null value throws NullReferenceException before anything reaches the library.
                this.LFSO.Volume = (LFSO90Lib.LFVolume)value.BackingObject;
            }
        }

        public string VolumeName
        {
            get
            {
                // Goes through the Volume getter, so each call builds a temporary volume wrapper
                // only to read its name.
                return this.Volume.Name;
            }
        }

        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // parentFolder must be an LFFolder90; any other ILFFolder implementation fails this
            // cast with InvalidCastException.
            LFSO90Lib.LFFolder lfsoParentFolder = (LFSO90Lib.LFFolder)((LFFolder90)parentFolder).BackingObject;
            // A null volume is handed to the library as null instead of being unwrapped.
            LFSO90Lib.LFVolume lfsoVolume = null;
            if (volume != null)
            {
                lfsoVolume = (LFSO90Lib.LFVolume)volume.BackingObject;
            }

            this.LFSO.Create(name, lfsoParentFolder, lfsoVolume, autoRename);
        }

        public LFProgress Migrate(LFVolume volume)
        {
            // As in Create, a null volume is passed through unchanged.
            LFSO90Lib.LFVolume lfsoVolume = null;
            if (volume != null)
            {
                lfsoVolume = (LFSO90Lib.LFVolume)volume.BackingObject;
            }

            LFSO90Lib.ILFProgress progress = this.LFSO.Migrate(lfsoVolume);
            return new LFProgress90(progress, this.Connection);
        }

        public LFCollection<LFEntryLink> FindLinks()
        {            
            LFSO90Lib.ILFCollection links = this.LFSO.FindLinks();
            return new LFCollection90<LFEntryLink>(links, this.Connection);
        }

        public LFFieldData FieldData
        {
            get
            {
                return new LFFieldData90(this.LFSO.FieldData, this.Connection);
            }
        }

        public LFTemplate Template
        {
            get
            {
                // A document without a template yields null here, and the getter returns null
                // rather than a wrapper around null.
                LFSO90Lib.ILFTemplate template = this.LFSO.Template;
                if (template != null)
                {
                    return new LFTemplate90(template, this.Connection);
                }

                return null;
            }
        }

        public LFVersionData VersionData
        {
            get
            {
                return new LFVersionData90(this.LFSO.VersionData, this.Connection);
            }
        }

        public LFVersionControlInfo VersionControlInfo
        {
            get
            {
                return new LFVersionControlInfo90(this.LFSO.VersionControlInfo, this.Connection);
            }
        }

        public int Flags
        {
            get
            {
                return this.LFSO.Flags;
            }
        }

        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            // Asks the library for signatures using the SIG_DEFAULT property and wraps the
            // resulting collection.
            return new LFCollection90<LFDocumentSignature>(
                this.LFSO.GetSignatures(LFSO90Lib.Document_Signature_Property.SIG_DEFAULT), 
                this.Connection);
        }

        public LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate)
        {
            // Loads the key through the "LFLoadKeyFromCertData" loader, whose argument array pairs
            // the name "CertificateData" with the certificate's RawData bytes.
            LFSO90Lib.LFSigningKeyPairFactory factory = new LFSO90Lib.LFSigningKeyPairFactoryClass();
            return new LFSigningKeyPair90(
                factory.GetSigningKeyPair("LFLoadKeyFromCertData", new object[]{"CertificateData", certificate.RawData}), 
                this.Connection);
        }

        public LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData)
        {
            // The factory is released in the finally block whether GetSigningKeyPair returns or
            // throws.
            LFSO90Lib.LFSigningKeyPairFactory factory = new LFSO90Lib.LFSigningKeyPairFactoryClass();
            try
            {
                return new LFSigningKeyPair90(
                    factory.GetSigningKeyPair("LFLoadKeyFromCertData", new object[] { "CertificateData", rawCertificateData }), 
                    this.Connection);                
            }
            finally
            {
                ReleaseCOMObject(factory);
            }
        }

        public LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair, 
            IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, string imageMimeType, string comment)
        {
            // The method starts as RSA-SHA1, so an unlisted enum value reaches the default case,
            // reports through Debug.Fail in debug builds only, and still signs with RSA-SHA1.
            string method = "RSA-SHA1";
            switch(signatureMethod)
            {
                case LFSignatureMethod.RsaSha1:                    
                    method = "RSA-SHA1";
                    break;
                case LFSignatureMethod.DsaSha1:
                    // DsaSha1 throws before any library call is made.
                    throw new NotSupportedException("DSA_SHA1 is not supported by Obnevio versions prior to 9.1"); 
                default:
                    System.Diagnostics.Debug.Fail("'method' is either 'RSA-SHA1' or 'DSA-SHA1'"); 
                    break;
            }
            
            // The collection is created lazily, so a null or empty signaturesToTarget passes null
            // to the library rather than an empty collection. Otherwise it holds each target's
            // backing object in enumeration order.
            LFSO90Lib.LFDocumentSignatureCollection signatures = null;
            if (signaturesToTarget != null)
            {
                foreach (LFDocumentSignature signatureToTarget in signaturesToTarget)
                {
                    if (signatures == null)
                    {
                        signatures = new LFSO90Lib.LFDocumentSignatureCollectionClass();
                    }
                    signatures.AddSignature((LFSO90Lib.LFDocumentSignature)signatureToTarget.BackingObject);
                }
            }

            // keyPair must be non-null and wrap a library LFSigningKeyPair.
            LFSO90Lib.LFSigningKeyPair lfsoKeyPair = (LFSO90Lib.LFSigningKeyPair)keyPair.BackingObject;
            LFSO90Lib.LFDocumentSignature lfsoSignature = null;
            // Three paths: with no manifest, a version-controlled document has its latest version
            // signed and any other document is signed as it stands; with a manifest,
            // AddRawSignature signs the supplied bytes.
            if (documentManifest == null)
            {
                // Sign the latest checked in document version
                LFSO90Lib.ILFVersionControlInfo lfsoVersionControlInfo = this.LFSO.VersionControlInfo;
                if (lfsoVersionControlInfo.IsVersionControlled)
                {
                    LFSO90Lib.ILFVersionHistory lfsoVersionHistory = lfsoVersionControlInfo.VersionHistory;
                    // The latest number is read first and then used to fetch that version; if
                    // LatestVersionNumber is 3, version 3 is the one signed.
                    LFSO90Lib.ILFDocumentVersion documentVersion = lfsoVersionHistory.get_VersionByNumber(lfsoVersionHistory.LatestVersionNumber);
                    lfsoSignature = documentVersion.SignDocumentVersion(
                        method,
                        lfsoKeyPair,
                        signatures,
                        imageRawData,
                        imageMimeType,
                        comment,
                        null);
                }
                else
                {
                    // Sign the current document
                    lfsoSignature = this.LFSO.SignDocument(
                        method,
                        lfsoKeyPair,
                        signatures,
                        imageRawData,                            
                        imageMimeType,
                        comment,
                        null);
                }
            }
            else
            {
                lfsoSignature = this.LFSO.AddRawSignature(
                    method,                        
                    documentManifest,
                    lfsoKeyPair,
                    signatures,
                    imageRawData,
                    imageMimeType,
                    comment);
            }

            return new LFDocumentSignature90(lfsoSignature, this.Connection);
        }

        public LFFieldData PreloadFields()
        {
            // Unlike the FieldData getter, this reads field data through get_FieldDataEx with
            // true.
            return new LFFieldData90(this.LFSO.get_FieldDataEx(true), this.Connection);
        }

        public LFVersionHistory GetVersionHistory()
        {
            // Returns null for a document that is not under version control, so callers must check
            // for null before using the history.
            if (this.VersionControlInfo.IsUnderVersionControl)
            {
                return new LFVersionHistory90(this.LFSO.VersionControlInfo.VersionHistory, this.Connection);
            }

            return null;
        }

        public void PutUnderVersionControl(string comments, string[] labels)
        {
            LFVersionControlInfo versionCtrlInfo = this.VersionControlInfo;

            // Does nothing if the document is already versioned. Otherwise the comment is saved
            // with Update before the document is put under version control, and labels is not
            // used.
            if (!versionCtrlInfo.IsUnderVersionControl)
            {
                this.LFSO.Comment = comments;
                this.LFSO.Update();
                this.VersionControlInfo.PutUnderVersionControl();
            }
        }
    }
}
