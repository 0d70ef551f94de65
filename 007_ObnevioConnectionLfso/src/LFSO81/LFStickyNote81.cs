/*
 * Extends the general annotation wrapper with sticky-note members, reading and writing color,
 * history, text and position on the native ILFStickyNote, which is also passed to the base as an
 * annotation.
 */
using System.Windows.Forms;
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFStickyNote81 : LFAnnotation81, ILFStickyNote
    {
        internal LFStickyNote81(LFSO81Lib.ILFStickyNote stickyNote, LFConnection connection)
            : base((LFSO81Lib.ILFAnnotation)stickyNote, connection)
        { }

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
            get { return new LFPoint81(LFSO.Position, this.Connection); }
            // Assigning copies X and Y into the point wrapper returned by the getter rather than
            // swapping the native point; assigning null leaves the position as it was.
            set 
            {
                if (value != null)
                { 
                    LFPoint pt = this.Position;
                    pt.X = value.X;
                    pt.Y = value.Y;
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

        private LFSO81Lib.ILFStickyNote LFSO
        {
            get { return (LFSO81Lib.ILFStickyNote)BackingObject; }
        }
    }
}
