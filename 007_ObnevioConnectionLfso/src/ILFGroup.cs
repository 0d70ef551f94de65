using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a group.
    /// </summary>
    public interface ILFGroup : ILFSecurableTrustee, System.IDisposable
    {
        /// <summary>
        /// Gets the number of members of this group.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the member of the group in the given index.
        /// </summary>
        /// <param name="index">The index of the member.</param>
        /// <returns>The member of the group at the index.</returns>
        Obnevio.Connection.Lfso.ILFSecurableTrustee GetGroupMember(int index);

        /// <summary>
        /// Retrieves the domain accounts associated with this group.
        /// </summary>
        /// <param name="option">The mode of retrieval.</param>
        /// <returns>The collection of domain accounts.</returns>
        System.Collections.Generic.ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option);
    }
}
