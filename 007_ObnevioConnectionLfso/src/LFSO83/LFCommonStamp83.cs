/*
 * Wraps a common stamp from LFSO83Lib. Its name, identifier and data members are forwarded to the
 * backing object, and a check for custom stamps is added.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFCommonStamp83 : LFCommonStamp
    {
        public LFCommonStamp83(LFSO83Lib.ILFCommonStamp stamp, LFConnection conn) : base(stamp, conn) { }

        private LFSO83Lib.ILFCommonStamp LFSO
        {
            get { return (LFSO83Lib.ILFCommonStamp)BackingObject; }
        }
        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }

        public override int ID
        {
            get { return LFSO.ID; }
        }

        public override object Data
        {
            get { return LFSO.Data; }
            set { LFSO.Data = value; }
        }

        public override string Data1
        {
            get { return LFSO.Data1; }
            set { LFSO.Data1 = value; }
        }

        /// <summary>
        /// The database wrapper's backing object must be the library's LFDatabase coclass.
        /// </summary>
        public override void Create(LFDatabase db, string name, bool isPublic)
        {
            LFSO.Create((LFSO83Lib.LFDatabase)db.BackingObject, name, isPublic);
        }

        public override bool IsCustom
        {
            get
            {
                try
                {
                    // A stamp is custom when Data1 starts with "<StampProperties" under an
                    // ordinal, case-insensitive comparison. A null or empty Data1, or any
                    // exception while reading it, counts as not custom.
                    return (!string.IsNullOrEmpty(LFSO.Data1)) && LFSO.Data1.StartsWith("<StampProperties", StringComparison.OrdinalIgnoreCase);
                }
                catch
                {
                    return false;
                }
            }
        }

        public override void Update()
        {
            LFSO.Update();
        }
    }
}
