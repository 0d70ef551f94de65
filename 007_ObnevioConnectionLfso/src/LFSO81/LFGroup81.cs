/*
 * Wraps an LFSO81 group as a securable trustee and lists its members. A single member comes from
 * the backing group by index. RetrieveDomainAccounts walks the group's linked domain accounts,
 * optionally descending into nested groups. Every result goes through
 * LFSecurableTrustee81.CreateTrustee, so each trustee kind gets its matching wrapper.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements

    using System.Collections;
    using System.Collections.Generic;

    #endregion Using Statements

    internal sealed class LFGroup81 : LFSecurableTrustee81, ILFGroup
    {
        #region Constructors

        public LFGroup81(LFSO81Lib.ILFGroup backingObject, LFConnection connection) :
            base((LFSO81Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }

        #endregion Constructors

        #region Properties

        public int Count
        {
            get { return LFSO.Count; }
        }

        private LFSO81Lib.ILFGroup LFSO
        {
            get { return (LFSO81Lib.ILFGroup)this.BackingObject; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The index goes straight to the backing group's indexer. The returned member is cast to
        /// the trustee interface before the factory picks a wrapper.
        /// </summary>
        public ILFSecurableTrustee GetGroupMember(int index)
        {
            LFSO81Lib.ILFSecurableTrustee trustee = (LFSO81Lib.ILFSecurableTrustee)this.LFSO[index];
            return LFSecurableTrustee81.CreateTrustee(trustee, this.Connection);
        }

        public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
        {
            // AllUsers turns on recursion without adding groups, and DirectUsersAndGroups adds
            // groups without recursion. Any other option sets both flags false, which yields the
            // direct users only.
            return ProcessDomainAccounts(this.Connection, this.LFSO.LinkedDomainAccountsEx, option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups);
        }

        #endregion Methods

        #region Utility Methods

        /// <summary>
        /// returnList and nameGuard are shared across the recursive calls. Callers leave them null,
        /// so one list and one set are created per top-level call.
        /// </summary>
        private static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, LFSO81Lib.ILFLinkedDomainAccountObjectCollection collection, bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
        {
            if (nameGuard == null)
            {
                nameGuard = new HashSet<string>();
            }

            if (returnList == null)
            {
                returnList = new List<ILFSecurableTrustee>();
            }

            // The backing collection is indexed from 1 to Count inclusive.
            for (int i = 1; i <= collection.Count; ++i)
            {
                LFSO81Lib.ILFSecurableTrustee member = collection[i];
                // A name already seen is skipped, so a trustee reached through two groups appears
                // once and no group is expanded twice. For example, if top-level group A contains
                // B and B contains A: B is recorded and expanded, and A is recorded and expanded
                // once when B lists it. When A's list reaches B again, B is skipped and the
                // recursion ends.
                if (nameGuard.Add(member.Name))
                {
                    if (member.IsUser == true)
                    {
                        returnList.Add(LFSecurableTrustee81.CreateTrustee(member, connection));
                    }
                    else
                    {
                        if (includeGroup || recursive)
                        {
                            if (includeGroup)
                            {
                                returnList.Add(LFSecurableTrustee81.CreateTrustee(member, connection));
                            }

                            if (recursive)
                            {
                                // Members that do not cast to the LFSO81 group interface are not
                                // descended into.
                                LFSO81Lib.ILFGroup subGroup = member as LFSO81Lib.ILFGroup;
                                if (subGroup != null)
                                {
                                    ProcessDomainAccounts(connection, subGroup.LinkedDomainAccountsEx, recursive, includeGroup, returnList, nameGuard);
                                }
                            }
                        }
                    }
                }
            }

            return returnList;
        }

        #endregion Utility Methods
    }
}
