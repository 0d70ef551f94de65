/*
 * Wraps a group's member list and its linked domain accounts as trustee objects for the
 * connection. Members are read by a 1-based index and turned into trustees through the session.
 * Linked accounts are collected by a static helper that calls itself for nested groups. One result
 * list and one set of seen SID strings are shared across all levels of that recursion.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFGroupRA : LFSecurableTrusteeRA, ILFGroup
    {
        #region Data Members
        GroupInfo groupInfo;
        #endregion
        #region Constructor

        internal LFGroupRA(GroupInfo groupInfo,
            LFConnection connection)
            : base(groupInfo, connection)
        {
            this.groupInfo = groupInfo;
        }
        /// <summary>
        /// The base class gets the separate trusteeInfo, while member lookups still read the stored
        /// groupInfo.
        /// </summary>
        internal LFGroupRA(GroupInfo groupInfo, TrusteeInfo trusteeInfo, LFConnection connection)
            : base(trusteeInfo, connection)
        {
            this.groupInfo = groupInfo;
        }

        #endregion
        #region public Properties

        public int Count
        {
            get { return GroupInfo.Members.Count; }
        }

        protected GroupInfo GroupInfo
        {
            get { return groupInfo; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The index is 1-based, so valid values run from 1 to Count; index 1 reads Members[0].
        /// </summary>
        public ILFSecurableTrustee GetGroupMember(int index)
        {
            var group = GroupInfo;
            var account = group.Members[index-1];
            var accountInfo = Trustee.GetInfo(account, this.GetSession());

            return CreateTrustee(accountInfo, this.Connection);
        }

        public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
        {
            // Recursively sets only the recursive flag and Directly sets only the group flag; any
            // other option leaves both false, so only user accounts come back.
            return ProcessDomainAccounts(this.Connection, this.GroupInfo.LinkedAccounts, option == RetrieveDomainAccountOption.Recursively, option == RetrieveDomainAccountOption.Directly);            
        }

        /// <summary>
        /// Users are always added, groups only when includeGroup is true, and nested groups are
        /// expanded only when recursive is true.
        /// </summary>
        static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, SecurityIdentifierCollection collection, bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
        {
            if (nameGuard == null)
                nameGuard = new HashSet<string>();
            if (returnList == null)
                returnList = new List<ILFSecurableTrustee>();
            var session = connection.GetSession();
            for (int i = 0; i < collection.Count; i++)
            {
                SecurityIdentifier linkAccount = collection[i];
                // A SID already in nameGuard is skipped, which drops duplicates and stops cycles
                // between groups.
                if (nameGuard.Add(linkAccount.Value))
                {
                    AccountReference link = new AccountReference(linkAccount, session);
                    TrusteeInfo ldapAccount = Trustee.GetInfo(link, session);

                    //we return users right away, groups only when they are requested
                    if (link.IsUser)
                    {
                        returnList.Add(CreateTrustee(ldapAccount, connection));
                    }
                    else if (includeGroup || recursive)
                    {
                        if (includeGroup)
                        {
                            returnList.Add(CreateTrustee(ldapAccount, connection));
                        }
                        if (recursive && ldapAccount.TrusteeType == Obnevio.RepositoryAccess.TrusteeType.Group)
                        {
                            // Example: links [U1, G1] where G1 links [U1, U2], with Recursively:
                            // U1 is added, G1 is expanded but not added, the repeat U1 is skipped,
                            // and U2 is added, giving [U1, U2].
                            ProcessDomainAccounts(connection, ((GroupInfo)Account.GetInfo(linkAccount, session)).LinkedAccounts, recursive, includeGroup, returnList, nameGuard);
                        }
                    }
                    
                }
            }
            return returnList;
        }
       
        #endregion
    }
}
