using System.Collections.Generic;
using System.Diagnostics;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>
    /// This class wraps the group account object so that it matches the ILFGroup interface definition.
    /// </summary>
    internal class LFGroupRA : LFSecurableTrusteeRA, ILFGroup
    {
        private GroupInfo groupInfo;

        /// <summary>
        /// Creates an LFGroupRA wrapper instance for an account.
        /// </summary>
        /// <param name="groupInfo"></param>
        internal LFGroupRA(GroupInfo groupInfo, LFConnection connection)
            : this(groupInfo, groupInfo.GetTrusteeInfo(), connection) { }

        /// <summary>
        /// Creates an LFGroupRA wrapper instance for an account.
        /// </summary>
        /// <param name="groupInfo"></param>
        /// <param name="trusteeInfo"></param>
        internal LFGroupRA(GroupInfo groupInfo, TrusteeInfo trusteeInfo, LFConnection connection)
            : base(trusteeInfo, connection)
        {
            this.groupInfo = groupInfo;
        }

        #region Interface Implementation

        /// <summary>
        /// This property returns the number of users or groups that belong to this group.
        /// </summary>
        public int Count
        {
            get { return GroupInfo.Members.Count; }
        }

        /// <summary>
        /// This property returns the group info property for this object.
        /// </summary>
        protected GroupInfo GroupInfo
        {
            get { return this.groupInfo; }
        }

        /// <summary>
        /// Retrieves a group member by a specified index.
        /// </summary>
        /// <param name="index">The 1-based index of the member to retrieve.</param>
        /// <returns>The GroupMember found at the specified index.</returns>        
        public ILFSecurableTrustee GetGroupMember(int index)
        {
            // 1-based index; the member SID is resolved to a trustee and wrapped by type.
            var memberSid = GroupInfo.Members[index - 1];
            TrusteeInfo trusteeInfo = Trustee.GetInfo(memberSid, this.GetSession());

            return CreateTrustee(trusteeInfo, this.Connection);
        }

        /// <summary>
        /// This methods returns the accounts linked to this group.
        /// </summary>
        /// <returns>A list of linked accounts.</returns>
        public ICollection<ILFSecurableTrustee> RetrieveDomainAccounts(RetrieveDomainAccountOption option)
        {
            // AllUsers turns on recursion and DirectUsersAndGroups includes groups; any other
            // option returns direct users only.
            return ProcessDomainAccounts(this.Connection, this.GroupInfo.LinkedAccounts, option == RetrieveDomainAccountOption.AllUsers, option == RetrieveDomainAccountOption.DirectUsersAndGroups);
        }

        /// <summary>
        /// The optional list and guard are shared with the calls that recurse into nested groups'
        /// linked accounts when recursive is set.
        /// </summary>
        private static List<ILFSecurableTrustee> ProcessDomainAccounts(LFConnection connection, Obnevio.RepositoryAccess.SecurityIdentifierCollection collection, bool recursive, bool includeGroup, List<ILFSecurableTrustee> returnList = null, HashSet<string> nameGuard = null)
        {
            if (nameGuard == null)
            {
                // SIDs already seen are skipped, so a repeated SID yields one trustee.
                nameGuard = new HashSet<string>();
            }

            if (returnList == null)
            {
                returnList = new List<ILFSecurableTrustee>();
            }

            var session = connection.GetSession();

            for (int i = 0; i < collection.Count; i++)
            {
                var sid = collection[i];
                // this statement makes sure we don't process the same group multiple times.
                // Since LinkedAccounts/Members are all SIDs, I will simple use SID as the name.
                if (nameGuard.Add(sid.Value))
                {
                    var account = new AccountReference(sid, session);
                    var info = Trustee.GetInfo(sid, session);
                    if (account.IsUser)
                    {
                        returnList.Add(CreateTrustee(info, connection));
                    }
                    else if (includeGroup || recursive)
                    {
                        // Non-user accounts are expected to be groups or domain accounts.
                        Debug.Assert(info.TrusteeType == TrusteeType.WindowsDomain || info.TrusteeType == TrusteeType.Group);

                        if (includeGroup)
                        {
                            returnList.Add(CreateTrustee(info, connection));
                        }
                        if (recursive && info.TrusteeType == Obnevio.RepositoryAccess.TrusteeType.Group)
                        {
                            ProcessDomainAccounts(connection, ((GroupInfo)Account.GetInfo(sid, session)).LinkedAccounts, recursive, includeGroup, returnList, nameGuard);
                        }
                    }
                }
            }

            return returnList;
        }

        #endregion
    }
}
