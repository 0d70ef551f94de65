using System;
using System.Security.Cryptography.X509Certificates;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents a Obnevio signature on a document version.
	/// </summary>
	public abstract class LFDocumentSignature : LFObject
    {
        /// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFDocumentSignature(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>
		/// Gets any comments included with this signature.
		/// </summary>
		public abstract string Comments { get; }

		/// <summary>
		/// Gets a VB byte array of signature's associated Digital Timestamp,
		/// if one exists. If the document signature does not have a digital timestamp, should not
		/// have a timestamp, this property will throw a COMException. A C# byte[] can be obtained
		/// by invoking ToObject() method of VB.Compatibility.Arrays namespace.
		/// </summary>
		public abstract Array DigitalTimestamp { get; }

		/// <summary>
		/// Gets the version of the document that is referenced by the signature.
		/// </summary>
		public abstract int DocumentVersion { get; }

		/// <summary>
		/// Whether this signature is a counter signature.
		/// </summary>
        public abstract bool IsCounterSignature { get; }

		/// <summary>
		/// Retrieves a list of counter signatures referencing this signature.
		/// </summary>
		public abstract LFCollection<LFDocumentSignature> GetCounterSignatures();

		/// <summary>
		/// Gets a byte array which represents the image of the signature, if one exists.
		/// May return a null-reference (Nothing in VB.NET) if there is no signature image.
		/// </summary>
		public abstract byte[] Image { get; }

		/// <summary>
		/// Gets the MIME type encoding of the signature image. May return a null-reference (Nothing in VB.NET)
		/// if there is no signature image.
		/// </summary>
		public abstract string ImageMimeType { get; }

		/// <summary>
		/// Gets a unique id for this signature. May return -1 if the signature has been deleted.
		/// </summary>
		public abstract int SignatureId { get; }

		/// <summary>
		/// Gets the signature method URI embedded in the signature.
		/// </summary>
		public abstract string SignatureMethod { get; }

		/// <summary>
		/// Gets the Security Identifier of the user or group that signed the document version.
		/// </summary>
		public abstract string SignerSID { get; }

		/// <summary>
		/// Gets the thumbprint of the certificate used to sign the document.
		/// </summary>
		public abstract string SigningCertificateThumbprint { get; }

		/// <summary>
		/// Gets a VB byte array of the signature value of this signature object. A C#
		/// byte[] can be obtained by invoking ToObject() method of VB.Compatibility.Arrays.
		/// </summary>
		public abstract Array SignatureValue { get; }

		/// <summary>
		/// Returns the signing time as reported by the client (not used if the signature contains a digital timestamp).
		/// </summary>
		public abstract DateTime TimeStamp { get; }

		/// <summary>
		/// Deletes a document signature.
		/// </summary>
		/// <param name="invalidateCounterSignatures">True to invalidate all counter signatures to this signature</param>
		public abstract void Delete(bool invalidateCounterSignatures);

		/// <summary>
		/// Retrieves a list of target signatures referenced by this signature.
		/// </summary>
		public abstract LFCollection<LFDocumentSignature> GetTargetSignatures();

		/// <summary>
		/// Verifies the signature object against the current signature, certificate, and signing and content framework data.
		/// Trust checking of the CA is also performed.
		/// </summary>
		/// <remarks>
		/// Stores certificates to trust in the Trusted People / Trusted Root stores of the Local Machine registry hive.
		/// If eObnevio integration is enabled, stores certificates to trust on the Obnevio server.
		/// </remarks>
		/// <param name="verificationFlags">Flags determining what parts of the Obnevio signature should be verified.</param>
		public abstract SignatureVerificationStatus Verify(SignatureVerificationFlags verificationFlags);

		/// <summary>
		/// Verifies the signature object against the current signature, certificate, and signing and content framework data.
		/// Trust checking of the CA is also performed.
		/// </summary>
		/// <remarks>
		/// Allows the caller to choose which certificate stores to trust certificates in.
		/// If eObnevio integration is enabled, sets the LFSThumbprint property on the certificate object if the
		/// user certificates were retrieved from the eObnevio server.
		/// </remarks>
		/// <param name="verificationFlags">Flags determining what parts of the Obnevio signature should be verified.</param>
		/// <param name="certificateStore">The certificate store to check for trusted certificates.</param>
		public abstract SignatureVerificationStatus VerifyEx(SignatureVerificationFlags verificationFlags, LFCertificateStore certificateStore);

		/// <summary>
		/// Unlike VerifyEx, which takes an LFCertificateStore, this takes a framework X509Store.
		/// The caller creates the store object, so opening it before the call and closing it
		/// afterwards stays with the caller. An X509Store must be opened with X509Store.Open before
		/// its certificates can be used. It must be opened with OpenFlags.ReadWrite if a
		/// certificate is to be added to it.
		/// </summary>
		public abstract bool EnsureCertificateIsInStore(X509Store certificateStore);

		#endregion

	}
}
