namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An account of a directory server (LDAP) known to the repository.
    /// </summary>
    public interface ILFLDAPAccount : ILFSecurableTrustee
    {
    }
}
