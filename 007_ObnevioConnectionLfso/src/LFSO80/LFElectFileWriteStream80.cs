/*
 * Forwards writing of an electronic file's content to an LFSO80Lib write stream behind the
 * LFElectFileWriteStream base. State queries, opening with a size, writing, importing from a path,
 * locking and closing all pass straight through. Only lock types are converted: ToLFSO80 on the
 * way in and Enum80.ParseLockType on the way out. Nothing is stored in this class beyond the
 * base's backing object.
 */
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFElectFileWriteStream80 : LFElectFileWriteStream
    {
        #region Constructors

        /// <summary>
        /// Takes the LFSO80Lib.LFElectFileWriteStream class type rather than an interface, matching
        /// the cast that LFElectFile80.WriteStream performs.
        /// </summary>
        internal LFElectFileWriteStream80(LFSO80Lib.LFElectFileWriteStream writeStream, LFConnection connection)
            : base(writeStream, connection)
        {
        }

        #endregion

        #region Native
        private LFSO80Lib.LFElectFileWriteStream LFSO
        {
            get { return (LFSO80Lib.LFElectFileWriteStream)BackingObject; }
        }

        #endregion

        #region General

        public override bool IsLocked
        {
            get
            {
                return LFSO.IsLocked;
            }
        }

        public override bool IsWritable
        {
            get
            {
                return LFSO.IsWritable;
            }
        }

        /// <summary>
        /// Each read maps the library's current lock type back through Enum80.ParseLockType.
        /// </summary>
        public override LFLockType LockType
        {
            get
            {
                return Enum80.ParseLockType(LFSO.LockType);
            }
        }

        #region Methods

        public override void Close()
        {
            LFSO.Close();
        }

        public override void Import(string filepath)
        {
            LFSO.Import(filepath);
        }

        public override void LockObject(LFLockType lockType)
        {
            LFSO.LockObject(lockType.ToLFSO80());
        }

        /// <summary>
        /// size is a long and is passed to the library unchanged.
        /// </summary>
        public override void Open(long size)
        {
            LFSO.Open(size);
        }

        public override void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public override void Update()
        {
            LFSO.Update();
        }

        /// <summary>
        /// byteArray goes to the library as an untyped object, with no check or conversion here.
        /// </summary>
        public override void Write(object byteArray)
        {
            LFSO.Write(byteArray);
        }

        #endregion
        #endregion
    }
}
