/*
 * Wraps an access control entry from the LFSO90 COM library behind the shared LFAccessControlEntry
 * base. Every member reads or writes the COM object held as BackingObject, reached through the
 * LFSO cast, and Enum90 converts between this library's scope and right enums and the COM enums.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFAccessControlEntry90 : LFAccessControlEntry
    {
        public LFAccessControlEntry90(ILFAccessControlEntry ace, LFConnection conn)
            : base(ace, conn)
        { }

        private ILFAccessControlEntry LFSO
        {
            get { return (ILFAccessControlEntry)BackingObject; }
        }

        #region ILFAccessControlEntry Members

        /// <summary>
        /// Gets and sets the ACE calculation scope.
        /// </summary>
        public override LFEntryAceScope Scope
        {
            get
            {
                return Enum90.ParseEntryAceScope(LFSO.Scope);
            }
            set
            {
                LFSO.Scope = Enum90.ToLFSO90(value);
            }
        }


        /// <summary>
        /// Allow and deny are set per right through separate COM calls, so setting one leaves the
        /// other untouched here; GetIsAllowed and GetIsDenied read the same two flags back.
        /// </summary>
        public override void SetIsAllowed(LFAccessRight right, bool isAllowed)
        {
            Access_Right rightLFSO = Enum90.ToLFSO90(right);
            LFSO.set_Allow(rightLFSO, isAllowed);
        }

        public override void SetIsDenied(LFAccessRight right, bool isDenied)
        {
            Access_Right rightLFSO = Enum90.ToLFSO90(right);
            LFSO.set_Deny(rightLFSO, isDenied);
        }


        /// <summary>
        /// Gets a string containing the name of the trustee.
        /// </summary>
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
            return LFSO.get_Allow(Enum90.ToLFSO90(right));
        }

        public override bool GetIsDenied(LFAccessRight right)
        {
            return LFSO.get_Deny(Enum90.ToLFSO90(right));
        }

        #endregion
    }
}
