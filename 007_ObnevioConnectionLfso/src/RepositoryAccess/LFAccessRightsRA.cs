/*
 * Presents an EntrySecurity as a collection of access control entries. Count, enumeration and the
 * by-name lookup all read GetAccessRules(true, false), so they agree on which rules exist. Each
 * rule found is wrapped in a new LFAccessControlEntryRA that shares this object's connection.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Collections;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFAccessRightsRA : LFAccessRights
    {
        internal LFAccessRightsRA(EntrySecurity entrySecurity, LFConnection connection) : base(entrySecurity, connection)
        {
        }

        /// <summary>
        /// Casts the base class's backing object back to the EntrySecurity passed to the
        /// constructor.
        /// </summary>
        EntrySecurity Info
        {
            get
            {
                return (EntrySecurity)this.BackingObject;
            }
        }

        public override bool ApplyRecursively
        {
            set
            {
            }
        }

        public override int Count
        {
            get
            {
                // Asks for the rule list again on every read, so the count reflects any rules
                // removed since the last call.
                return Info.GetAccessRules(true, false).Count;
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

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            AccountReference account = new AccountReference(trustee, this.GetSession());
            return null;
        }

        public override LFAccessControlEntry GetItem(int index)
        {
            return null;
        }

        /// <summary>
        /// This is an iterator, so rules are fetched only when enumeration begins. Each pass builds
        /// fresh wrapper objects, so two passes never hand out the same instances.
        /// </summary>
        public override IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            foreach(var rule in Info.GetAccessRules(true, false))
            { 
                yield return new LFAccessControlEntryRA((EntryAccessRule)rule, this.Connection);
            }
        }

        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            // A null entry is ignored. A non-null entry must be backed by an EntryAccessRule, or
            // the cast throws InvalidCastException.
            if (ace != null)
            {
                Info.RemoveAccessRuleSpecific((EntryAccessRule)ace.BackingObject);
            }
        }

        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            // Resolves the trustee text through the current session, so the comparison below uses
            // the account name the server reports rather than the caller's spelling.
            AccountReference account = new AccountReference(trustee, this.GetSession());
            foreach (var rule in Info.GetAccessRules(true, false))
            {
                // The string == test is ordinal and case-sensitive. The first matching rule wins,
                // and the match is made by name alone. If nothing matches, the method returns
                // null.
                if (((EntryAccessRule)rule).IdentityReference.Value == account.AccountName)
                {
                    return new LFAccessControlEntryRA((EntryAccessRule)rule, this.Connection);
                }
            }

            return null;
        }

        public override void Update()
        {
        }
    }
}
