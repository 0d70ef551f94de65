/*
 * Presents an entry's security descriptor as a one-based list of access control entries. Count,
 * GetItem, enumeration and name lookup each call GetAccessRules(true, false) on the backing
 * EntrySecurity again, and each rule is wrapped in a fresh LFAccessControlEntryRA. Removal acts
 * directly on the backing EntrySecurity held by this object.
 */
using Obnevio.RepositoryAccess;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFAccessRightsRA : LFAccessRights
    {
        internal LFAccessRightsRA(EntrySecurity entrySecurity, LFConnection connection) : base(entrySecurity, connection) { }

        public override bool ApplyRecursively
        {
            set
            {
            }
        }

        /// <summary>
        /// Counts the same rule list that GetItem indexes, so valid indexes for GetItem run from 1
        /// to Count.
        /// </summary>
        public override int Count
        {
            get
            {
                return ((ObnevioObjectSecurity)Info).GetAccessRules(true, false).Count;
            }
        }

        public override bool InheritsRights
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        private EntrySecurity Info
        {
            get
            {
                return (EntrySecurity)BackingObject;
            }
        }

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            new AccountReference(trustee, Extensions.GetSession(this));
            return null;
        }

        /// <summary>
        /// The index is one-based: index 1 reads element 0, so index 0 or an index above Count
        /// fails in the underlying list lookup.
        /// </summary>
        public override LFAccessControlEntry GetItem(int index)
        {
            return new LFAccessControlEntryRA((EntryAccessRule)((ObnevioObjectSecurity)Info).GetAccessRules(true, false)[index - 1], Connection);
        }

        public override IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            foreach (EntryAccessRule rule in ((ObnevioObjectSecurity)Info).GetAccessRules(true, false))
            {
                yield return new LFAccessControlEntryRA(rule, Connection);
            }
        }

        /// <summary>
        /// A null entry is ignored; otherwise the exact backing rule of that entry is removed from
        /// the EntrySecurity.
        /// </summary>
        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            if (ace != null)
            {
                Info.RemoveAccessRuleSpecific((EntryAccessRule)ace.BackingObject);
            }
        }

        /// <summary>
        /// Resolves the trustee name to an account through the session. It returns a wrapper for
        /// the first rule whose identity string equals that account name under ordinary string
        /// equality, or null if none matches. The scope and obj arguments are not consulted.
        /// </summary>
        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            AccountReference accountReference = new AccountReference(trustee, Extensions.GetSession(this));
            foreach (EntryAccessRule rule in ((ObnevioObjectSecurity)Info).GetAccessRules(true, false))
            {
                if (rule.IdentityReference.Value == accountReference.AccountName)
                {
                    return new LFAccessControlEntryRA(rule, Connection);
                }
            }

            return null;
        }

        public override void Update()
        {
        }
    }
}
