using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess;
using Obnevio.Connection;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary>
  /// Defines a class that exposes methods to administer the X.509 certificates 
  /// in a Obnevio Repository. The certificates are used to secure digital signatures 
  /// made by the Repository on documents. You can create a collection of all
  /// certificates in a LFCertificateStore object with <see cref="LFCertificateStore.GetAllCertificatesInStore"/>.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> <term>Web,</term> <term>.NET Client</term><br/>
  /// <b>Licensing:</b> Requires a Security license to execute<br/>
  /// </remarks>
  /// <example>
  /// <code sample="Enumerate Repository Certificates" lang="cs">
  /// repo.Connect();
  /// try
  /// {
  ///   LFCertificateStore serverStore = repo.ServerCertificateStore;
  ///   LFCollection collection = serverStore.GetAllCertificatesInStore(); 
  ///   foreach (LFX509Certificate certificate in collection)
  ///   {
  ///     Console.WriteLine("Key Thumbprint: " + certificate.KeyThumbprint);
  ///     Console.WriteLine("Thumbprint: " + certificate.Thumbprint);
  ///     Console.WriteLine("Private Key Stored: " + certificate.StorePrivateKey);
  ///     Console.WriteLine("End of Repository Certificate Information");
  ///     Console.WriteLine();
  ///   }
  /// }
  /// finally
  /// {
  ///   repo.Disconnect();
  /// }
  /// </code> 
  /// <code sample="Enumerate Repository Certificates" lang="vbnet">
  /// obnevioServer.Repository.Connect()  
  /// Try
  ///     Dim serverStore As LFCertificateStore = obnevioServer.Repository.ServerCertificateStore
  ///     Dim collection As LFCollection = serverStore.GetAllCertificatesInStore()      
  ///     For Each certificate As LFX509Certificate In collection
  ///         Console.WriteLine("Key Thumbprint: " + certificate.KeyThumbprint)
  ///         Console.WriteLine("Thumbprint: " + certificate.Thumbprint)
  ///         Console.WriteLine("Private Key Stored: " + certificate.StorePrivateKey)
  ///         Console.WriteLine("End of Repository Certificate Information")
  ///         Console.WriteLine()
  ///     Next       
  /// Finally
  ///     obnevioServer.Repository.Disconnect()  
  /// End Try
  /// </code>
  /// </example>
  internal sealed class LFCertificateStoreRA : LFCertificateStore
  {
    public LFCertificateStoreRA(LfCertificateStore store, LFConnection connection)
      : base(store, connection)
    {
    }

    private LfCertificateStore Store
    {
      get { return (LfCertificateStore)BackingObject; }
    }

    /// <summary> Returns a LFCollection with all the X.509 repository certificates. </summary>
    /// <returns> A LFCollection of LFX509Certificate objects </returns>    
    public override LFCollection<LFX509Certificate> GetAllCertificatesInStore()
    {
      // Each store certificate is wrapped lazily as LFX509CertificateRA while the collection is
      // enumerated.
      return new LFCollectionRA<LFX509Certificate, LfX509Certificate>(Store.GetAllCertificates(), Connection);
    }

    /// <summary> Returns an LFX509Certificate with specific thumbprint. </summary>
    /// <param name="thumbprint"> A string containing the thumbprint of the certificate. </param>
    /// <returns> An LFX509Certificate with the specified thumbprint </returns>    
    public override LFX509Certificate GetCertificateByThumbprint(string thumbprint)
    {
      // Wraps the result without a null check for an unknown thumbprint.
      return new LFX509CertificateRA(Store.GetCertificate(thumbprint), Connection);
    }

    /// <summary> Gets an LFCollection of X.509 repository certificates with a specific SID. </summary>
    /// <param name="sid"> A string containing the SID associated with the certificates. </param>
    /// <param name="recurseGroup"> A bool indicating whether to recurse to the SID group if the SID is a group. </param>
    /// <returns> An LFCollection of LFX509Certificate objects </returns>    
    public override LFCollection<LFX509Certificate> GetCertificatesWithAssociatedSID(string sid, bool recurseGroup)
    {
      // A malformed SID string throws from the SecurityIdentifier constructor before the store is
      // queried.
      return new LFCollectionRA<LFX509Certificate, LfX509Certificate>(Store.GetCertificates(new System.Security.Principal.SecurityIdentifier(sid), recurseGroup), Connection);
    }

    /// <summary> Gets an LFCollection of X.509 repository certificates with a specific subject. </summary>
    /// <param name="subject"> A string containing the subject of the certificate. </param>
    /// <returns> An LFCollection of LFX509Certificate objects </returns>    
    public override LFCollection<LFX509Certificate> GetCertificatesWithSubject(string subject)
    {
      // Filters on the client after fetching every certificate, so the cost grows with the size of
      // the store.
      List<LFX509Certificate> foundCertificates = new List<LFX509Certificate>();
      foreach (LFX509Certificate certificate in GetAllCertificatesInStore())
      {
        // Ordinal and case-sensitive; a null subject only matches certificates whose Subject is
        // null.
        if (string.Equals(certificate.Subject, subject))
          foundCertificates.Add(certificate);
      }

      // The items are already wrappers, which ConvertObject passes through unchanged.
      return new LFCollectionRA<LFX509Certificate, LFX509Certificate>(foundCertificates, Connection);
    }

    /// <summary> 
    /// Deletes an X.509 certificate from the repository. 
    /// </summary>
    /// <param name="certificate"> LFX509Certificate to remove. </param>
    public override void RemoveCertificate(LFX509Certificate certificate)
    {
      // Needs an RA-created certificate whose backing object is a LfX509Certificate; anything else
      // throws InvalidCastException.
      Store.RemoveCertificate((LfX509Certificate)certificate.BackingObject);
    }

    /// <summary> 
    /// Deletes an X.509 certificate from the repository. 
    /// </summary>
    /// <param name="thumbprint"> A string containing the thumbprint of the certificate. </param>
    public override void RemoveCertificateByThumbprint(string thumbprint)
    {
      Store.RemoveCertificate((thumbprint));
    }
  }
}
