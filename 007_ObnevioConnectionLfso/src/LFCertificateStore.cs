namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents a Obnevio certificate store
	/// </summary>
	public abstract class LFCertificateStore : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="connection">The connection associated with this object</param>
		protected LFCertificateStore(object backingObject, LFConnection connection) : base(backingObject, connection)
		{
		}

		#region Implementation

		/// <summary>Gets an array collection of all certificates in the store.</summary>
		public abstract LFCollection<LFX509Certificate> GetAllCertificatesInStore();

		/// <summary>Gets the certificate with the associated thumbprint.</summary>
		/// <param name="thumbprint">The SHA1 thumbprint of the certificate to retrieve.</param>
		public abstract LFX509Certificate GetCertificateByThumbprint(string thumbprint);

		/// <summary>Gets an array collection of all certificates in the store where the specified SID matches exactly</summary>
		/// <param name="sid">SID of the user or group to look for.</param>
		/// <param name="recurseGroup">True to recurse the groups objectSid</param>
		public abstract LFCollection<LFX509Certificate> GetCertificatesWithAssociatedSID(string sid, bool recurseGroup);

		/// <summary>Gets an array collection of all certificates in the store where the specified subject matches exactly</summary>
		public abstract LFCollection<LFX509Certificate> GetCertificatesWithSubject(string subject);

		/// <summary>Removes the specified certificate from the store</summary>
		public abstract void RemoveCertificate(LFX509Certificate certificate);

		/// <summary>Removes the specified certificate from the store</summary>
		public abstract void RemoveCertificateByThumbprint(string thumbprint);

		#endregion
	}
}
