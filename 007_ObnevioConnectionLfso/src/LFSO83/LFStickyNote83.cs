/*
 * Extends the LFSO83 annotation wrapper with sticky-note properties, each read and written on the
 * COM sticky note cast from the backing object.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal class LFStickyNote83 : LFAnnotation83, ILFStickyNote
	{
		internal LFStickyNote83( global::LFSO83Lib.ILFStickyNote stickyNote, Obnevio.Connection.Lfso.LFConnection connection )
			: base( (global::LFSO83Lib.ILFAnnotation) stickyNote, connection )
		{
		}

        public uint Color
        {
            get { return LFSO.Color; }
            set { LFSO.Color = value; }
        }

        public bool KeepHistory
        {
            get { return LFSO.KeepHistory; }
            set { LFSO.KeepHistory = value; }
        }

        /// <summary>
        /// Each get builds a new LFPoint83 around the COM position. A null value is ignored.
        /// Otherwise the new coordinates are copied into the point returned by the getter, whose
        /// setters write straight to the COM point, instead of assigning a different point object.
        /// </summary>
        public LFPoint Position
        {
            get { return new LFPoint83(LFSO.Position, this.Connection); }
            set
            {
                if (value != null)
                {
                    LFPoint oldPoint = this.Position;
                    oldPoint.X = value.X;
                    oldPoint.Y = value.Y;
                }
            }
        }

        public int Revisions
        {
            get { return LFSO.Revisions; }
        }

        public string Text
        {
            get { return LFSO.Text; }
            set { LFSO.Text = value; }
        }

        private global::LFSO83Lib.ILFStickyNote LFSO
		{
			get { return (global::LFSO83Lib.ILFStickyNote) BackingObject; }
		}
	}
}
