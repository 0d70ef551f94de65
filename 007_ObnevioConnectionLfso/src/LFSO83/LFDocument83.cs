/*
 * Wraps an LFSO83Lib document behind the connection's ILFDocument and ILFHasTemplate interfaces.
 * Behaviour shared by all entries comes from the base LFEntry83. This class reaches the
 * document-specific COM interface by casting the shared BackingObject on every access. Each
 * property that exposes a related object builds a fresh wrapper over the COM value with this
 * wrapper's connection, so every read returns a new object. Wrapper arguments are unwrapped to
 * their BackingObject before the COM call, so they must be the matching 83 implementations.
 */
using System;
using System.Collections.Generic;
using LFSO83Lib;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFDocument83 : LFEntry83, ILFDocument, ILFHasTemplate
    {
        /// <summary>
        /// Constructs a new LFDocument.  Will not be added to the repository until Create is called.
        /// </summary>
        /// <param name="connection"></param>
        public LFDocument83(LFConnection connection) : base(new LFDocumentClass(), connection)
        {
        }

        /// <summary>
        /// Wraps an existing COM document, for example one handed over by LFEntry83.CreateLFEntry
        /// when an entry's type is document.
        /// </summary>
        public LFDocument83(object doc, LFConnection connection) : base(doc, connection) { }

        /// <summary>
        /// The cast is redone on each read, so it always reflects the current BackingObject,
        /// including after the base class replaces it while relocking.
        /// </summary>
        private LFSO83Lib.ILFDocument LFSO
        {
            get
            {
                return (LFSO83Lib.ILFDocument)BackingObject;
            }
        }
  


        /// <summary>
        /// A new LFDocumentPages83 is built on every read, so keep the result instead of reading
        /// the property repeatedly in a loop.
        /// </summary>
        public LFDocumentPages Pages
        {
            get { return new LFDocumentPages83(LFSO.Pages, this.Connection); }
        }

        public LFDocumentPageStats PageStats
        {
            get { return new LFDocumentPageStats83(LFSO.PageStats, this.Connection); }
        }

        public LFElectFile ElectFile
        {
            get { return new LFElectFile83(LFSO.ElectFile, this.Connection); }
        }
        /// <summary>
        /// Returns the LFVolume on which the LFDocument is.
        /// To move the LFDocument to different LFVolume, set LFDocument's LFVolume to move the document.
        /// </summary>
        public LFVolume Volume
        {
            get { return new LFVolume83(LFSO.Volume, this.Connection); }
            // The assigned volume's BackingObject must be an LFSO83Lib volume, and a null value
            // throws NullReferenceException before the COM object is reached.
            set { LFSO.Volume = (LFSO83Lib.LFVolume)value.BackingObject; }
        }

        public string VolumeName
        {
            // Each read goes through Volume, so a volume wrapper is created just to fetch the
            // name.
            get { return this.Volume.Name; }
        }

        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // parentFolder must be an LFFolder83. Any other ILFFolder throws InvalidCastException,
            // and null throws NullReferenceException when BackingObject is read.
            LFFolder backingParentFolder = (LFFolder)(((LFFolder83)parentFolder).BackingObject);
            // A null volume is not rejected; it is passed to the COM Create call as null.
            LFSO83Lib.LFVolume backingVolume = null;
            if (volume != null)
                backingVolume = (LFSO83Lib.LFVolume)volume.BackingObject;
            LFSO.Create(name, backingParentFolder, backingVolume, autoRename);
        }

        public LFProgress Migrate(LFVolume volume)
        {
            LFSO83Lib.LFVolume backingVolume = null;
            if (volume != null)
                backingVolume = (LFSO83Lib.LFVolume)volume.BackingObject;
            // The COM migration progress object is wrapped and returned straight away, and nothing
            // here waits for the migration to finish.
            ILFProgress progress = LFSO.Migrate(backingVolume);

            return new LFProgress83(progress, this.Connection);

        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            ILFCollection collection = LFSO.FindLinks();
            return new LFCollection83<LFEntryLink>(collection, this.Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData83(LFSO.FieldData, this.Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                // Checked for null so that a document without a template yields null instead of a
                // wrapper around nothing.
                ILFTemplate template = LFSO.Template;
                if (template != null)
                    return new LFTemplate83(template, this.Connection);
                return null;
            }
        }

        public LFVersionData VersionData
        {
            get { return new LFVersionData83(LFSO.VersionData, this.Connection); }
        }

        public LFVersionControlInfo VersionControlInfo
        {
            get { return new LFVersionControlInfo83(LFSO.VersionControlInfo, this.Connection); }
        }

        public int Flags
        {
            get { return LFSO.Flags; }
        }

        /// <summary>
        /// Gets all the signatures in the document.
        /// </summary>
        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            // The ALL property flag asks the COM layer for every signature, and the result is
            // wrapped as a typed collection on this connection.
            return new LFCollection83<LFDocumentSignature>(LFSO.GetSignatures(LFSO83Lib.Document_Signature_Property.LFDOCSIG_PROP_ALL), this.Connection);
        }
        /// <summary>
        /// Constructs a signing key pair using certificate.  This will be used to digitally sign a document.
        /// </summary>
        /// <param name="certificate">X509 Certificate. If a X509 certificate instance exists supplying raw certificate data is unnecessary.</param>
        public LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate)
        {
            LFSigningKeyPairFactory factory = new LFSigningKeyPairFactory();
            // The loader name and the name/value argument pair have the same form as in the
            // raw-data overload, with the certificate's RawData as the value.
            object[] args = new object[] { "CertificateData", certificate.RawData };
            return new LFSigningKeyPair83(factory.GetSigningKeyPair("LFLoadKeyFromCertData", args), Connection);
        }
        /// <summary>
        /// Constructs a signing key pair using raw certificate data.  This will be used to digitally sign a document.
        /// </summary>
        /// <param name="rawCertificateData">Raw certificate data.</param>
        public LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData)
        {
            LFSigningKeyPairFactory factory = new LFSigningKeyPairFactory();
            try
            {
                object[] args = new object[] { "CertificateData", rawCertificateData };
                return new LFSigningKeyPair83(factory.GetSigningKeyPair("LFLoadKeyFromCertData", args), Connection);
            }
            finally
            {
                // The factory is released in finally, so its COM reference is dropped whether
                // GetSigningKeyPair returns or throws. The returned key pair is already wrapped by
                // then.
                this.ReleaseCOMObject(factory);
            }
        }

        /// <summary>
        /// Digitally signs the document (or imports a third party signature provided documentManifest!=null).
        /// </summary>
        /// <param name="signatureMethod">Type of key algorithm and digest method used to produce the signature.</param>
        /// <param name="documentManifest">In a third party signing scenario, this will be the raw data of the document manifest. For a Obnevio signing scenario, pass in null.</param>
        /// <param name="keyPair">Signing keypair (certificate plus private key) that will be used to digitally sign the electronic document.</param>
        /// <param name="signaturesToTarget">Collection of previous document signatures to target.</param>
        /// <param name="imageRawData">Image raw data to associate with the sign action. Use null if no data desired.</param>
        /// <param name="imageMimeType">Image mime type to associate with the sign action. Use null if no data desired.</param>
        /// <param name="comment">Comment for the sign action.</param>
        public LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair,
            IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, string imageMimeType, string comment)
        {
            string signatureMethodString = "RSA-SHA1";

            // The backing collection is created only when the first signature is enumerated, so
            // both a null and an empty sequence pass null targets to the COM call.
            LFDocumentSignatureCollection backingSignaturesToTarget = null;
            if (signaturesToTarget != null)
            {
                foreach (var sig in signaturesToTarget)
                {
                    if (backingSignaturesToTarget == null)
                        backingSignaturesToTarget = new LFDocumentSignatureCollectionClass();
                    backingSignaturesToTarget.AddSignature((LFSO83Lib.LFDocumentSignature)sig.BackingObject);
                }
            }

            // keyPair must not be null, and its BackingObject must be an LFSO83Lib signing key
            // pair, or the cast throws.
            LFSO83Lib.LFSigningKeyPair backingKeyPair = (LFSO83Lib.LFSigningKeyPair)keyPair.BackingObject;

            LFSO83Lib.LFDocumentSignature backingDocSig = null;
            // A null manifest selects SignDocument, which signs the document itself. A supplied
            // manifest selects AddRawSignature, which imports a signature over that data. Both
            // calls receive the same key pair, targets, image data and comment.
            if (documentManifest == null)
                backingDocSig = LFSO.SignDocument(signatureMethodString, backingKeyPair, backingSignaturesToTarget, imageRawData, imageMimeType, comment, null);
            else
                backingDocSig = LFSO.AddRawSignature(signatureMethodString, documentManifest, backingKeyPair, backingSignaturesToTarget, imageRawData, imageMimeType, comment);

            return new LFDocumentSignature83(backingDocSig, Connection);
        }


        public LFFieldData PreloadFields()
        {
            // Uses the extended field-data accessor with its argument set to true instead of the
            // FieldData property, and wraps the result on this connection.
            ILFFieldData preloadedData = LFSO.get_FieldDataEx(true);
            return new LFFieldData83(preloadedData, this.Connection);
        }

        /// <summary>
        /// Does nothing when the document is already under version control. Otherwise the comment
        /// is stored and committed with Update before the version-control call.
        /// </summary>
        public void PutUnderVersionControl(string comments, string[] labels)
        {
            // IsUnderVersionControl is read from this wrapper. The later call reads
            // VersionControlInfo again, which builds a second wrapper over the COM info.
            LFVersionControlInfo versionCtrlInfo = this.VersionControlInfo;

            if (!versionCtrlInfo.IsUnderVersionControl)
            {
                this.LFSO.Comment = comments;
                this.LFSO.Update();
                this.VersionControlInfo.PutUnderVersionControl();
            }
        }

        public LFVersionHistory GetVersionHistory()
        {
            throw new System.NotImplementedException();
        }
    }
}
