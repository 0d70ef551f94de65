/*
 * Wraps an access control entry from the LFSO83Lib library behind the shared LFAccessControlEntry
 * type. Every read and write is forwarded to the backing COM object. Rights and scopes are
 * converted between the shared enums and the library's enums through Enum83 on each call, so
 * nothing is cached here.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFAccessControlEntry83 : LFAccessControlEntry
    {
        public LFAccessControlEntry83(LFSO83Lib.ILFAccessControlEntry ace, LFConnection conn) : base(ace, conn) { }

        private LFSO83Lib.ILFAccessControlEntry LFSO
        {
            get { return (LFSO83Lib.ILFAccessControlEntry)BackingObject; }
        }

        public override LFEntryAceScope Scope
        {
            get { return Enum83.ParseEntryAceScope(LFSO.Scope); }
            set { LFSO.Scope = Enum83.ToLFSO83(value); }
        }

        public override void SetIsAllowed(LFAccessRight right, bool isAllowed)
        {
            LFSO83Lib.Access_Right lfsoRight = Enum83.ToLFSO83(right);
            // Allow and Deny are parameterized COM properties, so they are reached through the
            // set_ and get_ accessor methods, with the converted right as the index.
            LFSO.set_Allow(lfsoRight, isAllowed);
        }

        public override void SetIsDenied(LFAccessRight right, bool isDenied)
        {
            LFSO83Lib.Access_Right lfsoRight = Enum83.ToLFSO83(right);
            LFSO.set_Deny(lfsoRight, isDenied);
        }

        public override string TrusteeName
        {
            get { return LFSO.TrusteeName; }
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
            return LFSO.get_Allow(Enum83.ToLFSO83(right));
        }

        public override bool GetIsDenied(LFAccessRight right)
        {
            return LFSO.get_Deny(Enum83.ToLFSO83(right));
        }
    }
}
