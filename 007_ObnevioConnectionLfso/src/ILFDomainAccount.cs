namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// A Windows domain account known to the repository (a trustee whose type is a Windows account).
    /// </summary>
    public interface ILFDomainAccount : ILFSecurableTrustee
    {
    }
}
