using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a document.
    /// </summary>
    public interface ILFDocument : ILFEntry, System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject, Obnevio.Connection.Lfso.ILFHasTemplate
    {
        /// <summary>
        /// Gets the collection of document pages
        /// </summary>
        LFDocumentPages Pages { get; }

        /// <summary>
        /// Gets the collection of document page statistics
        /// </summary>
        LFDocumentPageStats PageStats { get; }

        /// <summary>
        /// Gets the location where electronically attached files will be stored.
        /// </summary>
        LFElectFile ElectFile { get; }

        /// <summary>
        /// Gets or sets the volume or tape group that will be used to store pages
        /// </summary>
        LFVolume Volume { get; set; }

        /// <summary>
        /// Gets the LFVersionData object for this document.
        /// </summary>
        LFVersionData VersionData { get; }

        /// <summary>
        /// Gets the LFVersionControlInfo object for this document.
        /// </summary>
        LFVersionControlInfo VersionControlInfo { get; }
        /// <summary>
        /// Gets the flags associated with this document.
        /// </summary>
        Int32 Flags { get; }

        /// <summary>
        /// Initializes the newly created object with a parent folder, volume, and the name of the object.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <param name="parentFolder">The parent folder.</param>
        /// <param name="volume">The volume where the document will be stored.</param>
        /// <param name="autoRename">Whether or not to auto rename this document</param>
        void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename);

        /// <summary>
        /// Finds all embedded links for the current entry.
        /// </summary>
        /// <returns>Collection of document links</returns>
        LFCollection<LFEntryLink> FindLinks();

        /// <summary>
        /// Moves pages or an electronic file with pages attached from one location to another, or between fixed and removable media volumes.
        /// </summary>
        /// <param name="volume">The destination volume.</param>
        /// <returns>Migrate LFProgress</returns>
        LFProgress Migrate(LFVolume volume);

        /// <summary>
        /// Returns a collection of LFDocumentSignature objects representing the signatures attached to this document.
        /// </summary>
        LFCollection<LFDocumentSignature> GetDocumentSignatures();

        /// <summary>
        /// Constructs a key pair for use when constructing an LFDocumentSignature object.
        /// </summary>
        /// <param name="certificate">A LFX509Certificate to use.</param>
        LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate);
        /// <summary>
        /// Constructs a key pair for use when constructing an LFDocumentSignature object.
        /// </summary>
        /// <param name="rawCertificateData">Raw data for the X509Certificate to use.</param>
        LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData);
        /// <summary>
        /// Constructs an LFDocumentSignature using the parameters provided and then attaches it to this document.
        /// </summary>
        /// <param name="signatureMethod">The signature method to use.</param>
        /// <param name="documentManifest">The raw data for the manifest of this document.</param>
        /// <param name="keyPair">The involved public/private keypair.</param>
        /// <param name="signaturesToTarget">Targeted signatures included in this new signature.</param>
        /// <param name="imageRawData">The raw data for an image to include.</param>
        /// <param name="imageMimeType">The mime type of the data in imageRawData.</param>
        /// <param name="comment">A comment to include in the signature.</param>
        LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair, IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, String imageMimeType, String comment);

        /// <summary>
        /// Places this document under version control, creating a child version document to this version source document.
        /// </summary>
        /// <param name="comments">The comments to associate with this document.</param>
        /// <param name="labels">The LFVersionLabels to include in this document's version data.</param>
        void PutUnderVersionControl(
            String comments = null,
            String[] labels = null);

        /// <summary>
        /// Returns this document's version history.
        /// </summary>
        LFVersionHistory GetVersionHistory();
    }
}
