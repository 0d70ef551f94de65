using System.Drawing;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    using RepositoryAccess = global::Obnevio.RepositoryAccess;

    /// <summary>
    /// Represents a sticky note annotation on LF documents.
    /// </summary>
    class LFStickyNoteRA : LFAnnotationRA, ILFStickyNote
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LFStickyNoteRA"/> class using the specified note annotation and connection info.
        /// </summary>
        /// <param name="annotation">
        /// The note annotation used to store the actual info and perform write operations on this object.
        /// </param>
        /// <param name="connection">
        /// The connection that impacts read and write operations on this object.
        /// </param>
        internal LFStickyNoteRA(RepositoryAccess.NoteAnnotation annotation, LFConnection connection)
            : base(annotation, connection)
        {

        }

        // Helper property - Gets the casted annotation.
        private RepositoryAccess.NoteAnnotation Info
        {
            get { return (RepositoryAccess.NoteAnnotation)this.BackingObject; }
        }

        /// <summary>
        /// Gets or sets the color of this <see cref="ILFStickyNote" />.
        /// </summary>
        public uint Color
        {
            get 
            { 
                // The stored color goes through a 32-bit ARGB value, then out as an OLE color
                // (0x00BBGGRR) with alpha dropped. For example, opaque red 0xFFFF0000 is returned
                // as 0x000000FF, which is 255.
                Color col = System.Drawing.Color.FromArgb(this.Info.Color.ToArgb());
                return (uint)ColorTranslator.ToOle(col);
            }
            set
            {
                // The value goes back in as an OLE color. For example, 255 gives red with alpha
                // 255, so a stored note color always comes back opaque after a set.
                Color reg = ColorTranslator.FromOle((int)value);
                this.Info.Color = RepositoryAccess.Common.LfColor.FromArgb(reg.ToArgb());
            }
        }

        /// <summary>
        /// Gets a value indicating whether this annotation history should be
        /// kept when annotation will be changed.
        /// </summary>
        public bool KeepHistory
        {
            get { return this.Info.KeepHistory; }
            set { this.Info.KeepHistory = value; }
        }

        /// <summary>
        /// Gets the position of this <see cref="ILFStickyNote" />.
        /// </summary>
        public LFPoint Position
        {
            // Each get returns a new LFPointRA. The setter needs a point whose BackingObject is an
            // LfPoint; otherwise the cast throws.
            get { return new LFPointRA(this.Info.Position, this.Connection); }
            set { this.Info.Position = (RepositoryAccess.Common.LfPoint)value.BackingObject; }
        }

        /// <summary>
        /// Gets the number of revisions in the history.
        /// </summary>
        public int Revisions
        {
            // Each read loads the full history just to count it.
            get { return this.Info.GetHistory().Count; }
        }

        /// <summary>Gets or sets the textual contents of this <see cref="ILFStickyNote" />.</summary>
        /// <returns>A string containing the textual contents of this <see cref="ILFStickyNote" />.</returns>
        public string Text
        {
            get { return this.Info.Text; }
            set { this.Info.Text = value; }
        }
    }

}
