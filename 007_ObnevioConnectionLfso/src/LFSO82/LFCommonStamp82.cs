/*
 * Wraps an LFSO82Lib common stamp. Name, Data and Data1 are forwarded to the library, and IsCustom
 * is worked out from Data1. Create registers the stamp in a database by unwrapping that database's
 * backing object, and Update forwards to the library.
 */
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFCommonStamp82 : LFCommonStamp
    {
        public LFCommonStamp82(LFSO.ILFCommonStamp stamp, LFConnection conn)
            : base(stamp, conn)
        {
        }

        private LFSO.ILFCommonStamp LFSO
        {
            get { return (LFSO.ILFCommonStamp)BackingObject; }
        }

        public override string Name
        {
            get
            {
                return LFSO.Name;
            }
            set
            {
                LFSO.Name = value;
            }
        }

        public override int ID
        {
            get
            {
                return LFSO.ID;
            }
        }

        public override object Data
        {
            get
            {
                return LFSO.Data;
            }
            set
            {
                LFSO.Data = value;
            }
        }

        public override bool IsCustom
        {
            // Data1 is read twice. Null or empty gives false, and a value starting with
            // "<stampproperties" in any letter case gives true; leading whitespace before the '<'
            // gives false.
            get
            {
                //custom stamp xml begins with StampProperties (case insensitive)
                return !string.IsNullOrEmpty(LFSO.Data1) && LFSO.Data1.StartsWith("<StampProperties", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        public override string Data1
        {
            get
            {
                return LFSO.Data1;
            }
            set
            {
                LFSO.Data1 = value;
            }
        }

        public override void Create(LFDatabase db, string name, bool isPublic)
        {
            // The database wrapper must hold the library's LFDatabase class as its backing object,
            // or the cast throws.
            LFSO.Create((LFSO82Lib.LFDatabase)db.BackingObject, name, isPublic);
        }

        public override void Update()
        {
           LFSO.Update();
        }
    }
}
