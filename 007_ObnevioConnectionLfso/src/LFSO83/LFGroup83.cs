using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Encapsulates a group.
	/// </summary>
	internal sealed class LFGroup83 : LFSecurableTrustee83, ILFGroup
	{
		/// <summary>
		/// The group is stored as a securable trustee in the base class and cast back to ILFGroup
		/// by LFSO.
		/// </summary>
		public LFGroup83(LFSO83Lib.ILFGroup backingObject, LFConnection connection)
			: base((LFSO83Lib.ILFSecurableTrustee)backingObject, connection)
		{
		}

		#region Public Properties

		/// <summary>
		/// Gets the number of group members that the group has.
		/// </summary>
		public int Count
		{
			get { return this.LFSO.Count; }
		}

		#endregion // Public Properties

		#region Private Properties

		private LFSO83Lib.ILFGroup LFSO
		{
			get { return (LFSO83Lib.ILFGroup)this.BackingObject; }
		}

		#endregion // Private Properties

		#region Public Methods

		/// <summary>
		/// Returns a <see cref="ILFSecurableTrustee">member</see> defined in the group marked by the specified index.
		/// </summary>
		/// <param name="index">An index designating which member in the Group to get. Index begins at 1.</param>
		/// <returns>A <see cref="ILFSecurableTrustee">securable trustee</see> that is a member of the group designated by index.</returns>
		public ILFSecurableTrustee GetGroupMember(int index)
		{
			// The COM indexer starts at 1; the member is wrapped by whatever trustee type
			// CreateTrustee picks.
			LFSO83Lib.ILFSecurableTrustee member = (LFSO83Lib.ILFSecurableTrustee)this.LFSO[index];
			return LFSecurableTrustee83.CreateTrustee(member, this.Connection);
		}

		/// <summary>
		/// Determines to retrieve the first level of domain accounts for this <see cref="LFGroup83"/> object, direct users and groups for this group object, or all the users recursively within this Group object.
		/// </summary>
		/// <param name="option">The <see cref="RetrieveDomainAccountOption"/> value.</param>
		/// <returns>The returned collection will include objects from the Obnevio repository and domain objects, both are instances of <see cref="ILFSecurableTrustee"/> interfaces.
		/// The order of the data in the list is organized by the order defined in <paramref name="option"/>.
		/// To get additional information about the domain account, cast <see cref="ILFSecurableTrustee"/> as a LFDomainAccount object with dynamic keyword.</returns>
		public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
		{
			// Only AllUsers sets the recursive flag and only DirectUsersAndGroups adds groups; any
			// other option returns users alone.
			return LFGroup83.ProcessDomainAccounts(this.Connection, this.LFSO.LinkedDomainAccountsEx, option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups, null, null);
		}
		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Goes through the 1-based COM collection and removes duplicates by trustee name, so a
		/// second account with the same name is dropped.
		/// </summary>
		private static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, LFSO83Lib.ILFLinkedDomainAccountObjectCollection collection, bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
		{
			if (nameGuard == null)
			{
				nameGuard = new HashSet<string>();
			}
			if (returnList == null)
			{
				returnList = new List<ILFSecurableTrustee>();
			}

			for (int i = 1; i <= collection.Count; i++)
			{
				LFSO83Lib.ILFSecurableTrustee trustee = collection[i];

				// Add returns false for a name already seen, and that trustee is skipped whether
				// it is a user or a group.
				if (nameGuard.Add(trustee.Name))
				{
					if (trustee.IsUser)
					{
						returnList.Add(LFSecurableTrustee83.CreateTrustee(trustee, connection));
					}
					else if (includeGroup || recursive)
					{
						// With recursive set but includeGroup clear, a group is not added here but
						// its members are read, so users of nested groups come back too.
						if (includeGroup)
						{
							returnList.Add(LFSecurableTrustee83.CreateTrustee(trustee, connection));
						}
						if (recursive && trustee is LFSO83Lib.ILFGroup)
						{
							LFGroup83.ProcessDomainAccounts(connection, ((LFSO83Lib.ILFGroup)trustee).LinkedDomainAccountsEx, recursive, includeGroup, returnList, nameGuard);
						}
					}
				}
			}

			return returnList;
		}
		#endregion // Private Methods
	}
}
