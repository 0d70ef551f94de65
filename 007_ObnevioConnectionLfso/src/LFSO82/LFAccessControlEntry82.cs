using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Wraps an 8.2 access control entry. Every right and scope is mapped to the 8.2 enumerations
    /// at the call.
    /// </summary>
    internal sealed class LFAccessControlEntry82 : LFAccessControlEntry
    {
        public LFAccessControlEntry82(LFSO82Lib.ILFAccessControlEntry ace, LFConnection conn)
            : base(ace, conn)
        { }

        private LFSO82Lib.ILFAccessControlEntry LFSO
        {
            get { return (LFSO82Lib.ILFAccessControlEntry)BackingObject; }
        }
        /// <summary>
        /// Represents the scope of the ACE (access control entry) settings.
        /// </summary>
        public override LFEntryAceScope Scope
        {
            get { return Enum82.ParseEntryAceScope(LFSO.Scope); }
            set { LFSO.Scope = value.ToLFSO82(); }
        }

        /// <summary>
        /// Changes the allow flag for one right only; the other rights and the deny flags stay as
        /// they are.
        /// </summary>
        public override void SetIsAllowed(LFAccessRight right, bool isAllowed)
        {
            LFSO82Lib.Access_Right nativeRight = right.ToLFSO82();
            LFSO.set_Allow(nativeRight, isAllowed);
        }

        /// <summary>
        /// Changes the deny flag for one right only; the allow flags stay as they are.
        /// </summary>
        public override void SetIsDenied(LFAccessRight right, bool isDenied)
        {
            LFSO82Lib.Access_Right nativeRight = right.ToLFSO82();
            LFSO.set_Deny(nativeRight, isDenied);
        }
        /// <summary>
        /// Gets the name of the trustee the entry applies to.
        /// </summary>
        public override string TrusteeName
        {
            get { return LFSO.TrusteeName; }
        }
        /// <summary>
        /// Sets the allow flag for all settings to the specified flag.
        /// </summary>
        /// <param name="set">The boolean value to apply to all access settings.</param>
        public override void AllowAll(bool set)
        {
            // Applies the same value to every allow flag. Deny flags are left alone, so use
            // DenyAll to clear those.
            LFSO.AllowAll(set);
        }
        /// <summary>
        /// Sets the deny flag for all settings to the specified value.
        /// </summary>
        /// <param name="set">The boolean value to apply to all deny settings.</param>
        public override void DenyAll(bool set)
        {
            LFSO.DenyAll(set);
        }
        /// <summary>
        /// Gets a flag indicating whether the specified right is allowed.
        /// </summary>
        /// <param name="right">Specified right to check.</param>
        /// <returns>Flag indicating if the specified right is allowed.</returns>
        public override bool GetIsAllowed(LFAccessRight right)
        {
            return LFSO.get_Allow(right.ToLFSO82()); 
        }
        /// <summary>
        /// Gets a flag indicating whether the specified right is denied.
        /// </summary>
        /// <param name="right">Specified right to check.</param>
        /// <returns>Flag indicating if the specified right is denied.</returns>
        public override bool GetIsDenied(LFAccessRight right)
        {
            return LFSO.get_Deny(right.ToLFSO82());
        }
    }
}
