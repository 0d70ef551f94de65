/*
 * Wraps a sticky-note annotation and exposes its color, position, text, history setting and
 * revision count. It reads and writes the underlying note directly. Color uses uint.MaxValue for
 * transparent and an OLE color value for anything else, so a value read from Color can be written
 * back unchanged.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;
using System.Drawing;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFStickyNoteRA : LFAnnotationRA, ILFStickyNote
    {
        internal LFStickyNoteRA(NoteAnnotation annotation, LFConnection connection)
            :
            base(annotation, connection)
        {
        }

        private NoteAnnotation Info
        {
            get
            {
                return (NoteAnnotation)BackingObject;
            }
        }
        #region ILFStickyNoteAnnotation implementation
        /// <summary>
        /// For example, pure blue (0, 0, 255) reads as 0xFF0000. Writing 0xFF0000 stores blue
        /// again.
        /// </summary>
        public uint Color
        {
            get
            {
                LfColor color = Info.Color;
                if (color == LfColor.TRANSPARENT)
                {
                    return uint.MaxValue;
                }

                Color windowsColor = System.Drawing.Color.FromArgb(color.ToArgb());
                return (uint)ColorTranslator.ToOle(windowsColor);
            }
            set
            {
                if (value == uint.MaxValue)
                {
                    Info.Color = LfColor.TRANSPARENT;
                    return;
                }

                var windowsColor = ColorTranslator.FromOle((int)value);
                Info.Color = LfColor.FromArgb(windowsColor.ToArgb());
            }
        }

        public bool KeepHistory
        {
            get
            {
                return Info.KeepHistory;
            }
            set
            {
                Info.KeepHistory = value;
            }
        }

        public LFPoint Position
        {
            get
            {
                // Each read returns a new point wrapper around the note's current position.
                return new LFPointRA(Info.Position, this.Connection);
            }
            set
            {
                // The value must be a point wrapper from this layer. Its backing point is assigned
                // to the note.
                Info.Position = (LfPoint)((LFObject)value).BackingObject;
            }
        }

        public int Revisions
        {
            get
            {
                // Fetches the note's history on every read and returns how many entries it holds.
                return Info.GetHistory().Count;
            }
        }

        public string Text
        {
            get
            {
                return Info.Text;
            }
            set
            {
                Info.Text = value;
            }
        }
        #endregion
    }
}
