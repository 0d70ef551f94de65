using System;
using LFSO83Lib;
namespace Obnevio.Connection.Lfso.LFSO83
{
  /// <summary>
  /// Contains information about an X509 certificate.
  /// </summary>
  internal sealed class LFX509Certificate83 : LFX509Certificate
  {
    /// <summary>
    /// Constructs a LFX509Certificate83 object given an ILFX509Certificate and the LFConnection used to get the ILFX509Certificate from the repository.
    /// </summary>
    /// <param name="certificate"></param>
    /// <param name="connection"></param>
    internal LFX509Certificate83(LFSO83Lib.ILFX509Certificate certificate, LFConnection connection)
      : base(certificate, connection)
    {
    }

    /// <summary>Returns the SID of the ILFSecurableTrustee that is associated with this certificate</summary>
    public override string AssociatedTrusteeSID
    {
      get
      {
        return Certificate.AssociatedTrusteeSID;
      }
    }

    /// <summary>Returns the entity that signed the certificate.</summary>
    public override string Issuer
    {
      get
      {
        return Certificate.Issuer;
      }
    }

    /// <summary>Returns the raw data of the certificate</summary>
    public override Array RawData 
    {
      get
      {
        // The raw certificate bytes are returned as an untyped Array, exactly as the COM object
        // supplies them.
        return Certificate.RawData;
      }
    }

    /// <summary>Returns the serial number of the certificate</summary>
    public override string Serial
    {
      get
      {
        return Certificate.Serial;
      }
    }

    /// <summary>Returns the signature algorithm that was used to seal the certificate</summary>
    public override string SignatureAlgorithm
    {
      get
      {
        return Certificate.SignatureAlgorithm;
      }
    }

    /// <summary>Returns the certificate's subject, which is the public key, along with other identifying information such as the common name and country.</summary>
    public override string Subject
    {
      get
      {
        return Certificate.Subject;
      }
    }

    /// <summary>Returns the certificate's thumbprint.</summary>
    public override string Thumbprint
    {
      get
      {
        return Certificate.Thumbprint;
      }
    }

    /// <summary>The date the certificate becomes valid.</summary>
    public override DateTime ValidFrom
    {
      get
      {
        // ValidFrom and ValidTo come straight from the COM certificate; no time-zone conversion is
        // done here.
        return Certificate.ValidFrom;
      }
    }

    /// <summary>The date the certificate expires.</summary>
    public override DateTime ValidTo
    {
      get
      {
        return Certificate.ValidTo;
      }
    }
    
    /// <summary>The underlying ILFX509Certificate object.</summary>
    private LFSO83Lib.ILFX509Certificate Certificate
    {
      get
      {
        // Every certificate property reads through this cast, so the backing object must be an
        // ILFX509Certificate.
        return (LFSO83Lib.ILFX509Certificate)BackingObject;
      }
    }
    /// <summary> <para>Exports the public key of the certificate to the specified flat file</para> <para> </para> </summary>
    /// <param name="path">Specifies the path to export the public key to</param>
    /// <returns></returns>
    public override void Export(string path)
    {
      // Only the public key is written to the file at the given path.
      Certificate.Export(path);
    }
  }
}
