/*
 * Wraps an LFSO80Lib group as an ILFGroup trustee, giving indexed access to its members and to the
 * domain accounts linked to it. RetrieveDomainAccounts turns its option into two flags and passes
 * the group's linked-account collection to ProcessDomainAccounts. ProcessDomainAccounts looks up
 * each name through the connection's repository. When asked, it descends into nested groups,
 * sharing one result list and one set of names already seen.
 */
using System.Collections.Generic;
using LFSO80Lib;
using Obnevio.Workflow;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFGroup80 : LFSecurableTrustee80, ILFGroup
    {
        public LFGroup80(LFSO80Lib.ILFGroup backingObject, LFConnection connection) : base( (LFSO80Lib.ILFSecurableTrustee) backingObject, connection )
        {
		}
		public int Count
		{
			get
			{
				return LFSO.Count;
			}
		}
		private LFSO80Lib.ILFGroup LFSO
		{
			get
			{
				return (LFSO80Lib.ILFGroup)BackingObject;
			}
		}

		public ILFSecurableTrustee GetGroupMember(int index)
		{
			// Each member is cast to ILFSecurableTrustee and handed to CreateTrustee on this
			// group's connection.
			LFSO80Lib.ILFSecurableTrustee securableTrustee = (LFSO80Lib.ILFSecurableTrustee)LFSO[index];
			return LFSecurableTrustee80.CreateTrustee(securableTrustee, this.Connection);
		}

		/// <summary>
		/// Any option other than AllUsers or DirectUsersAndGroups sets neither flag, so only users
		/// linked directly to this group are returned.
		/// </summary>
		public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
		{
			// AllUsers sets the recursive flag and DirectUsersAndGroups sets includeGroup.
			return ProcessDomainAccounts(this.Connection, (LFSO80Lib.ILFLinkedDomainAccountCollection)LFSO.LinkedDomainAccounts, option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups);
		}

		private static List<ILFSecurableTrustee> ProcessDomainAccounts(
			LFConnection connection, 
			LFSO80Lib.ILFLinkedDomainAccountCollection collection, 
			bool recursive, 
			bool includeGroup, 
			List<ILFSecurableTrustee> returnList = null, 
			HashSet<string> nameGuard = null)
		{
			// The top-level call creates the list and the name set. Recursive calls receive the
			// same ones, so every level adds to one result.
			if (nameGuard == null)
			{
				nameGuard = new HashSet<string>();
			}
			if (returnList == null)
			{
				returnList = new List<ILFSecurableTrustee>();
			}
			// The collection is indexed from 1 up to and including Count.
			for (int i = 1; i <= collection.Count; i = i + 1)
			{
				string accountName = collection[i];
				// HashSet.Add returns false for a name already seen. This means a duplicate name
				// is looked up only once, and groups that contain each other do not recurse
				// forever.
				if (nameGuard.Add(accountName))
				{
					ILFSecurableTrustee trustee = connection.Repository.LookupDomainAccount(accountName);
					// Users always go into the list; groups go in when includeGroup is set and are
					// expanded when recursive is set.
					if (trustee.IsUser)
					{
						returnList.Add(trustee);
					}
					else
					{
						if (includeGroup)
						{
							returnList.Add(trustee);
						}
						// Only an LFGroup80 can be expanded. A non-user trustee of another type is
						// still kept or dropped according to includeGroup, but its members are not
						// visited.
						LFGroup80 group = trustee as LFGroup80;
						if (recursive && group != null)
						{
							ProcessDomainAccounts(connection, (LFSO80Lib.ILFLinkedDomainAccountCollection)group.LFSO.LinkedDomainAccounts, recursive, includeGroup, returnList, nameGuard);
						}
					}
				}
			}
			return returnList;
		}
    }
}
