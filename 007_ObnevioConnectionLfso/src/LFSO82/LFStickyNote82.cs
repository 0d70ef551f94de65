/*
 * Extends the 8.2 annotation wrapper with sticky-note data: colour, text, position, history
 * keeping and revision count. It reads a narrower interface over the same backing object as its
 * base, so the inherited annotation members and these extra members all act on one COM object.
 */
using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFStickyNote82 : LFAnnotation82, ILFStickyNote
    {
        internal LFStickyNote82(LFSO82Lib.ILFStickyNote stickyNote, LFConnection connection)
            : base(stickyNote, connection)
        { }

        /// <summary>
        /// This accessor is separate from the base class's private one, and both cast the same
        /// BackingObject.
        /// </summary>
        private LFSO82Lib.ILFStickyNote LFSO
        {
            get
            {
                return (LFSO82Lib.ILFStickyNote)this.BackingObject;
            }
        }

        #region LFStickyNote Members

        public uint Color
        {
            get
            {
                return LFSO.Color;
            }
            set
            {
                LFSO.Color = value;
            }
        }

        public bool KeepHistory
        {
            get
            {
                return LFSO.KeepHistory;
            }
            set
            {
                LFSO.KeepHistory = value;
            }
        }

        public LFPoint Position
        {
            get
            {
                // A new LFPoint82 is built around the backing position on every read.
                return new LFPoint82(LFSO.Position, this.Connection);
            }
            set
            {
                // A null value is ignored. Otherwise X and Y are copied one at a time onto a
                // wrapper over the note's current backing position rather than replacing that
                // position object; a point at (10, 20) sets x to 10 and then y to 20.
                if (value != null)
                {
                    LFPoint pos = this.Position;
                    pos.X = value.X;
                    pos.Y = value.Y;
                }
            }
        }

        public int Revisions
        {
            get
            {
                return LFSO.Revisions;
            }
        }

        public string Text
        {
            get
            {
                return LFSO.Text;
            }
            set
            {
                LFSO.Text = value;
            }
        }

        #endregion
    }
}
