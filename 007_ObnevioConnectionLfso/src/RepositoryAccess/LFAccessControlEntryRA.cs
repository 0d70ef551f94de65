/*
 * Wraps a repository EntryAccessRule as an access control entry. Its scope is read through
 * EnumRA.ParseEntryAceScope and its trustee name from the rule's identity reference.
 */
using Obnevio.RepositoryAccess;
using System.Security.AccessControl;
using System.Security;
using System.Security.Permissions;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFAccessControlEntryRA : LFAccessControlEntry
    {
        internal LFAccessControlEntryRA(EntryAccessRule rule, LFConnection connection) : base(rule, connection)
        {
        }

        private EntryAccessRule Info
        {
            get { return (EntryAccessRule)this.BackingObject; }
        }

        public override LFEntryAceScope Scope
        {
            get
            {
                // A scope value the mapping does not list reads back as LFEntryAceScope.None.
                return EnumRA.ParseEntryAceScope(this.Info.EntryAccessScope);
            }
            set
            {
            }
        }

        public override string TrusteeName
        {
            get
            {
                // This is the raw identity string stored on the rule, with no lookup through the
                // session.
                return Info.IdentityReference.Value;
            }
        }
    }
}
