/*
 * Wraps an 8.1 library stamp. Name and Data read and write through to the library object, and
 * Update commits changes there, while ID is read-only.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFCommonStamp81 : LFCommonStamp
    {
        public LFCommonStamp81(LFSO81Lib.ILFCommonStamp stamp, LFConnection conn)
            : base(stamp, conn)
        { }

        private LFSO81Lib.ILFCommonStamp LFSO =>
            (LFSO81Lib.ILFCommonStamp)this.BackingObject;

        public override string Name
        {
            get
            {
                return this.LFSO.Name;
            }

            set
            {
                this.LFSO.Name = value;
            }
        }

        public override int ID =>
            this.LFSO.ID;

        public override object Data
        {
            get
            {
                return this.LFSO.Data;
            }

            set
            {
                this.LFSO.Data = value;
            }
        }

        /// <summary>
        /// Custom stamps are not distinguished in this version, so IsCustom is always false.
        /// </summary>
        public override bool IsCustom =>
            false;

        /// <summary>
        /// Data1 is not available here, and any get or set throws NotSupportedException.
        /// </summary>
        public override string Data1
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// Creating a stamp through this wrapper always throws NotSupportedException.
        /// </summary>
        public override void Create(LFDatabase db, string name, bool isPublic)
        {
            throw new System.NotSupportedException();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }
    }
}
