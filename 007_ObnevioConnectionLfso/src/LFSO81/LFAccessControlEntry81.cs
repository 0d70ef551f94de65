/*
 * Adapts an LFSO81 access control entry to the LFAccessControlEntry base, forwarding each member
 * to the wrapped COM object. Rights and scopes are converted between wrapper and LFSO81 enums on
 * the way. Scope reads through Enum81.ParseEntryAceScope and writes through ToLFSO81, while rights
 * go through the indexed Allow and Deny accessors.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    internal sealed class LFAccessControlEntry81 : LFAccessControlEntry
    {
        public LFAccessControlEntry81(LFSO81.ILFAccessControlEntry ace, LFConnection conn) : base(ace, conn) { }

        private LFSO81.ILFAccessControlEntry LFSO
        {
            get
            {
                // Recovers the typed interface from BackingObject on every access; a backing
                // object of any other type makes the cast throw InvalidCastException.
                return (LFSO81.ILFAccessControlEntry)BackingObject;
            }
        }

        public override LFEntryAceScope Scope
        {
            get
            {
                // Throws ArgumentException if the COM object reports a scope that Enum81 does not
                // map.
                return Enum81.ParseEntryAceScope(LFSO.Scope);
            }
            set
            {
                LFSO.Scope = value.ToLFSO81();
            }
        }

        public override void SetIsAllowed(LFAccessRight right, bool pVal)
        {
            var x = right.ToLFSO81();
            // set_Allow and get_Allow are the interop accessor form of the COM indexed property
            // Allow, keyed here by the converted right; set_Deny and get_Deny work the same way
            // for Deny.
            LFSO.set_Allow(x, pVal);
        }

        public override void SetIsDenied(LFAccessRight right, bool pVal)
        {
            var x = right.ToLFSO81();
            LFSO.set_Deny(x, pVal);
        }

        public override string TrusteeName
        {
            get
            {
                return LFSO.TrusteeName;
            }
        }

        public override void AllowAll(bool set)
        {
            LFSO.AllowAll(set);
        }

        public override void DenyAll(bool set)
        {
            LFSO.DenyAll(set);
        }

        public override bool GetIsAllowed(LFAccessRight right)
        {
            return LFSO.get_Allow(right.ToLFSO81());
        }

        public override bool GetIsDenied(LFAccessRight right)
        {
            return LFSO.get_Deny(right.ToLFSO81());
        }
    }
}
