using LFSO82Lib;
namespace Obnevio.Connection.Lfso.LFSO82
{
  /// <summary>
  /// Represents a Obnevio User.
  /// </summary>
  internal sealed class LFUser82 : LFSecurableTrustee82, ILFUser
  {
    /// <summary>
    /// Constructs a LFUser82 given the ILFUser object and the LFConnection used to retrieve the ILFUser object from the repository.
    /// </summary>
    /// <param name="backingObject"></param>
    /// <param name="connection"></param>
    public LFUser82(LFSO82Lib.ILFUser backingObject, LFConnection connection)
      : base((LFSO82Lib.ILFSecurableTrustee)backingObject, connection)
    {
    }

    /// <summary>Indicates whether this account is disabled.</summary>
    public bool Disabled
    {
      get
      {
        // Reads the Disabled state from the COM user through the ILFUser cast below.
        return LFSO.Disabled;
      }
      set
      {
        LFSO.Disabled = value;
      }
    }
    
    /// <summary>The underlying ILFUser object.</summary>
    private LFSO82Lib.ILFUser LFSO
    {
      get
      {
        // The constructor passes the object to the base as ILFSecurableTrustee, so this cast back
        // to ILFUser only works because the object is both.
        return (LFSO82Lib.ILFUser)BackingObject;
      }
    }
    /// <summary> <para>Sets the new password of the user account when a user is changing their own user account password.</para> <para> </para> </summary>
    /// <param name="oldPassword">Specifies the current password.</param>
    /// <param name="newPassword">Specifies the new password.</param>
    /// <returns></returns>
    public void SetAccountPassword(string oldPassword,string newPassword)
    {
      // Both the current and the new password are passed; the COM property setter takes the old
      // password as its index argument.
      LFSO.set_AccountPassword( oldPassword, newPassword);
    }
  }
}
