/*
 * Wraps a COM common stamp. Name, ID, Data and Update pass through to the COM object; Data1 and
 * Create throw NotSupportedException, and IsCustom always reads false.
 */
using Obnevio.Connection.Lfso;
using LFSO80Lib;
using System;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFCommonStamp80 : LFCommonStamp
    {
        public LFCommonStamp80(ILFCommonStamp stamp, LFConnection conn)
            : base(stamp, conn)
        {
        }
        private ILFCommonStamp LFSO
        {
            get { return (ILFCommonStamp)BackingObject; }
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

        public override bool IsCustom
        {
            get { return false; }
        }

        public override string Data1
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Create(LFDatabase db, string name, bool isPublic)
        {
            throw new NotSupportedException();
        }

        public override void Update()
        {
            // Forwards to the COM object's Update, the only write operation this wrapper supports
            // beyond its property setters.
            LFSO.Update();
        }
    }
}
