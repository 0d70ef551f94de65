/*
 * Shows a repository EntryAccessRule through the common LFEntryAccessRule. Rights, control type
 * and scope are read from the rule and converted by FromRA and EnumRA. The account or identity the
 * rule names is kept in settable properties, filled by whichever constructor was used.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// An access rule of an entry, naming either a repository account or a Windows identity.
    /// </summary>
    internal class LFEntryAccessRuleRA : LFEntryAccessRule
    {
        /// <summary>
        /// Only AccountReference is set here; IdentityReference stays null until it is assigned.
        /// </summary>
        internal LFEntryAccessRuleRA(EntryAccessRule rule, LFAccountReference account, LFConnection connection)
            : base(rule, connection)
        {
            this.AccountReference = account;
        }

        /// <summary>
        /// Only IdentityReference is set here; AccountReference stays null until it is assigned.
        /// </summary>
        internal LFEntryAccessRuleRA(EntryAccessRule rule, IdentityReference identity, LFConnection connection)
            : base(rule, connection)
        {
            this.IdentityReference = identity;
        }

        private EntryAccessRule Rule
        {
            get { return (EntryAccessRule)BackingObject; }
        }

        /// <summary>
        /// This is held beside the rule, so setting it does not change the backing EntryAccessRule.
        /// </summary>
        public override IdentityReference IdentityReference { get; set; }

        public override LFAccountReference AccountReference { get; set; }

        public override LFAccessRight AccessRights
        {
            get { return Rule.EntryRights.FromRA(); }
        }

        public override AccessControlType AccessControlType
        {
            get { return Rule.AccessControlType; }
        }

        public override LFEntryAceScope Scope
        {
            get { return EnumRA.ParseEntryAceScope(Rule.EntryAccessScope); }
        }
    }
}
