/*
 * Adapts an LFSO90 stamp to the common-layer LFCommonStamp, forwarding name, id and data
 * properties to the library object. Update saves those changes. Create takes a common-layer
 * database and hands the library its backing database object.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFCommonStamp90 : LFCommonStamp
    {
        public LFCommonStamp90(LFSO90Lib.ILFCommonStamp stamp, LFConnection conn) : base(stamp, conn) { }

        private LFSO90Lib.ILFCommonStamp LFSO { get { return (LFSO90Lib.ILFCommonStamp)this.BackingObject; } }

        public override string Name { get { return this.LFSO.Name; } set { this.LFSO.Name = value; } }
        public override int ID { get { return this.LFSO.ID; } }
        public override object Data { get { return this.LFSO.Data; } set { this.LFSO.Data = value; } }
        public override string Data1 { get { return this.LFSO.Data1; } set { this.LFSO.Data1 = value; } }

        public override void Create(LFDatabase db, string name, bool isPublic)
        {
            // The database's backing object must be an LFSO90 database, or the cast throws.
            this.LFSO.Create((LFSO90Lib.LFDatabase)db.BackingObject, name, isPublic);
        }

        /// <summary>
        /// A stamp counts as custom when Data1 begins with "&lt;StampProperties", ignoring case. An
        /// empty or null Data1, or any exception thrown while reading it, gives false.
        /// </summary>
        public override bool IsCustom
        {
            get
            {
                try
                {
                    return !string.IsNullOrEmpty(LFSO.Data1) && LFSO.Data1
                        .StartsWith("<StampProperties", StringComparison.OrdinalIgnoreCase);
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
