/*
 * Adapts an LFSO80Lib sticky note by extending LFAnnotation80 and implementing ILFStickyNote,
 * forwarding color, history, text and position to the COM object.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFStickyNote80 : LFAnnotation80, ILFStickyNote
    {
        /// <summary>
        /// The note reaches the annotation base cast to the COM annotation interface; the LFSO
        /// property casts it back.
        /// </summary>
        internal LFStickyNote80(LFSO80Lib.ILFStickyNote stickyNote, LFConnection connection)
            : base((LFSO80Lib.ILFAnnotation)stickyNote, connection)
        {
        }

        #region Public Methods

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

        public LFPoint Position
        {
            // Each read wraps the COM position in a new LFPoint80, so edits to the returned point
            // go to that COM point.
            get { return new LFPoint80((ILFPoint)LFSO.Position, this.Connection); }
            set 
            {
                // A null value is ignored; otherwise the note's current point gets the new X and
                // then Y, instead of the position object being replaced.
                if (value != null)
                {
                    LFPoint point = this.Position;
                    point.X = value.X;
                    point.Y = value.Y;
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

        #endregion Public Methods

        #region Private Methods

        private LFSO80Lib.ILFStickyNote LFSO
        {
            get { return (LFSO80Lib.ILFStickyNote)BackingObject; }
        }
        #endregion Private Methods
    }
}
