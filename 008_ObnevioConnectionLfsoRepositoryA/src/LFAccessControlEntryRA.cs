using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Wraps one EntryAccessRule as an access control entry.
    /// </summary>
    internal class LFAccessControlEntryRA : LFAccessControlEntry
    {
        internal LFAccessControlEntryRA(EntryAccessRule rule, LFConnection connection) : base(rule, connection) { }

        /// <summary>
        /// The setter ignores assignments, so the scope always reflects the underlying rule.
        /// </summary>
        public override LFEntryAceScope Scope 
        { 
            get
            {
                return EnumRA.ParseEntryAceScope(Info.EntryAccessScope);
            }
            set
            {
            }
        }

        public override string TrusteeName
        {
            get
            {
                return Info.IdentityReference.Value;
            }
        }

        private EntryAccessRule Info
        {
            get
            {
                return (EntryAccessRule)BackingObject;
            }
        }

        /// <summary>
        /// True only when the rule is an allow rule and every flag of the mapped right is set on it.
        /// </summary>
        public override bool GetIsAllowed(LFAccessRight right)
        {
            return Info.AccessControlType == System.Security.AccessControl.AccessControlType.Allow
                && Info.EntryRights.HasFlag(EnumRA.Parse(right));
        }

        /// <summary>
        /// Reports denied only when the rule is a deny rule and every flag of the mapped right is set
        /// on it.
        /// </summary>
        public override bool GetIsDenied(LFAccessRight right)
		{
			return Info.AccessControlType == System.Security.AccessControl.AccessControlType.Deny
				&& Info.EntryRights.HasFlag(EnumRA.Parse(right));
		}

        /// <summary>
        /// The library's access rules cannot be changed once made; rules are added and removed
        /// through the entry's access rule collection instead.
        /// </summary>
        public override void SetIsAllowed(LFAccessRight right, bool isAllowed)
        {
            throw new System.NotSupportedException();
        }

        public override void SetIsDenied(LFAccessRight right, bool isDenied)
        {
            throw new System.NotSupportedException();
        }

        public override void AllowAll(bool set)
        {
            throw new System.NotSupportedException();
        }

        public override void DenyAll(bool set)
        {
            throw new System.NotSupportedException();
        }
    }
}
