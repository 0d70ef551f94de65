/*
 * Presents an 8.2 group as a trustee with indexed members and a way to list the domain accounts
 * linked to it. Members and linked accounts are turned into wrappers by
 * LFSecurableTrustee82.CreateTrustee. RetrieveDomainAccounts maps the option to two flags and
 * hands the group's linked-account collection to ProcessDomainAccounts. That method can walk
 * nested groups, and one shared set of names stops any name from being returned or visited twice.
 */
using Obnevio.Connection.Lfso;
using System.Collections.Generic;

using L_COR = Obnevio.Connection.Lfso.LFSO82;
using System.Collections;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFGroup82 : LFSecurableTrustee82, ILFGroup
    {
        public LFGroup82(LFSO82Lib.ILFGroup backingObject, LFConnection connection) : base(backingObject, connection)
        {
        }

        private LFSO82Lib.ILFGroup LFSO
        {
            get
            {
                return ((LFSO82Lib.ILFGroup)this.BackingObject);
            }
        }

        public int Count
        {
            get
            {
                return this.LFSO.Count;
            }
        }

        public ILFSecurableTrustee GetGroupMember(int index)
        {
            LFSO82Lib.ILFSecurableTrustee rValue = (LFSO82Lib.ILFSecurableTrustee)LFSO[index];
            return LFSecurableTrustee82.CreateTrustee(rValue, this.Connection);
        }

        /// <summary>
        /// AllUsers gives recursive=true and includeGroup=false, which returns users only,
        /// including those in nested groups. DirectUsersAndGroups gives the reverse, which returns
        /// direct users and direct groups. Any other option leaves both flags false and returns
        /// only direct users.
        /// </summary>
        public System.Collections.Generic.ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
        {
            return ProcessDomainAccounts(this.Connection, LFSO.LinkedDomainAccountsEx
                , option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups);
        }

        /// <summary>
        /// returnList and nameGuard are created on the first call and passed down unchanged on
        /// recursion. Every level therefore appends to one list and checks one set of seen names.
        /// </summary>
        private static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, LFSO82Lib.ILFLinkedDomainAccountObjectCollection collection,
            bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
        {
            if (nameGuard == null)
            {
                nameGuard = new HashSet<string>();
            }

            if (returnList == null)
            {
                returnList = new List<ILFSecurableTrustee>();
            }

            // The linked collection is read from 1 through Count inclusive; a collection with
            // Count 3 is read at 1, 2 and 3.
            for (int i = 1; i <= collection.Count; i++)
            {
                LFSO82Lib.ILFSecurableTrustee lfTrustee = collection[i];
                
                //add the name to the current list of names, if it is already in the list then we have
                //already processed this trustee and can skip processing
                if (!nameGuard.Add(lfTrustee.Name))
                {
                    continue;
                }

                // The name was recorded before this test, so a group that is neither returned nor
                // walked still blocks any later trustee with the same name.
                if (lfTrustee.IsUser)
                {
                    returnList.Add(LFSecurableTrustee82.CreateTrustee(lfTrustee, connection));
                }
                //if not an User, it is a group
                else if (includeGroup || recursive)
                {
                    if(includeGroup)
                    {
                        returnList.Add(LFSecurableTrustee82.CreateTrustee(lfTrustee, connection));
                    }
                    // Recursion enters only trustees that are also ILFGroup. For example, group A
                    // links user U and group B, and B links U and user V. With AllUsers the result
                    // is U then V, because the second U is skipped by name.
                    if (recursive && lfTrustee is LFSO82Lib.ILFGroup)
                    {
                        ProcessDomainAccounts(connection, ((LFSO82Lib.ILFGroup)lfTrustee).LinkedDomainAccountsEx, recursive, includeGroup, returnList, nameGuard);
                    }
                }
            }

            return returnList;
        }
    }
}
