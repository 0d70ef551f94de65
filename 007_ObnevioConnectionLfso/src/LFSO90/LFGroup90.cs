/*
 * Wraps an LFSO90Lib group as a securable trustee that can list its members by index and collect
 * its linked domain accounts. RetrieveDomainAccounts turns the option into two flags and passes
 * them to ProcessDomainAccounts. That method walks the linked accounts, creates trustee wrappers
 * and may descend into nested groups.
 */
using LFSO90Lib;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFGroup90 : LFSecurableTrustee90, ILFGroup
    {
        public LFGroup90(LFSO90Lib.ILFGroup backingObject, LFConnection connection) :
            base((LFSO90Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        public int Count
        {
            get { return LFSO.Count; }
        }

        private LFSO90Lib.ILFGroup LFSO
        {
            get { return (LFSO90Lib.ILFGroup)BackingObject; }
        }

        public Obnevio.Connection.Lfso.ILFSecurableTrustee GetGroupMember(int index)
        {
            LFSO90Lib.ILFSecurableTrustee trustee = (LFSO90Lib.ILFSecurableTrustee)LFSO[index];
            return LFSecurableTrustee90.CreateTrustee(trustee, this.Connection);
        }

        public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
        {
            // AllUsers sets only recursive, so nested groups are expanded but not returned.
            // DirectUsersAndGroups sets only includeGroup, so groups are returned but not
            // expanded. Any other option returns only the directly linked users.
            return LFGroup90.ProcessDomainAccounts(this.Connection, LFSO.LinkedDomainAccountsEx, option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups, null, null);
        }

        private static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, LFSO90Lib.ILFLinkedDomainAccountObjectCollection collection, bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
        {
            if (nameGuard == null)
            {
                nameGuard = new HashSet<string>();
            }
            if (returnList == null)
            {
                returnList = new List<ILFSecurableTrustee>();
            }
            // The collection is indexed from 1 through Count inclusive.
            for (int i = 1; i <= collection.Count; i++)
            {
                LFSO90Lib.ILFSecurableTrustee trustee = collection[i];
                // nameGuard is shared across the whole recursion, so any name already seen is
                // skipped. This includes a group reached again through nesting, which stops the
                // walk from looping.
                if (nameGuard.Add(trustee.Name))
                {
                    if (trustee.IsUser)
                    {
                        returnList.Add(LFSecurableTrustee90.CreateTrustee(trustee, connection));
                        continue;
                    }
                    // This reduces to includeGroup, so groups are added only with that option and
                    // are expanded only when recursive is set.
                    if ((includeGroup || recursive) && includeGroup)
                    {
                        returnList.Add(LFSecurableTrustee90.CreateTrustee(trustee, connection));
                    }
                    if (recursive && trustee is LFSO90Lib.ILFGroup)
                    {
                        LFGroup90.ProcessDomainAccounts(connection, ((LFSO90Lib.ILFGroup)trustee).LinkedDomainAccountsEx, recursive, includeGroup, returnList, nameGuard);
                    }
                }
            }
            // Every recursive call fills the same returnList instance, and that list is returned
            // at the top.
            return returnList;
        }
    }
}
