/*
 * Exposes a sticky note annotation from the 90 library through ILFStickyNote, with LFAnnotation90
 * holding the shared annotation state. Every property reads or writes the backing library object
 * through the LFSO cast, so this wrapper keeps no values of its own.
 */
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.LFSO90
{
    class LFStickyNote90 : LFAnnotation90, ILFStickyNote
    {
        internal LFStickyNote90(LFSO90Lib.ILFStickyNote stickyNote, LFConnection connection)
            : base((LFSO90Lib.ILFAnnotation)stickyNote, connection)
        {
        }

        public uint Color
        {
            get
            {
                return this.LFSO.Color;
            }
            set
            {
                this.LFSO.Color = value;
            }
        }

        public bool KeepHistory
        {
            get
            {
                return this.LFSO.KeepHistory;
            }
            set
            {
                this.LFSO.KeepHistory = value;
            }
        }

        public LFPoint Position
        {
            get
            {
                return new LFPoint90(this.LFSO.Position, this.Connection);
            }
            set
            {
                // A null position is ignored. Otherwise the coordinates are copied onto the
                // wrapper around the note's current position instead of replacing that object.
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
            get { return this.LFSO.Revisions; }
        }

        public string Text
        {
            get
            {
                return this.LFSO.Text;
            }
            set
            {
                this.LFSO.Text = value;
            }
        }

        /// <summary>
        /// Casts the base backing object on each access; the cast holds because the constructor was
        /// given a sticky note.
        /// </summary>
        LFSO90Lib.ILFStickyNote LFSO
        {
            get
            {
                return (LFSO90Lib.ILFStickyNote)base.BackingObject;
            }
        }
    }
}
