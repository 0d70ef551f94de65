using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a sticky note annotation.
    /// </summary>
    public interface ILFStickyNote : ILFAnnotation
    {

        /// <summary>
        /// Gets or sets the color of the note.
        /// </summary>
        UInt32 Color { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether KeepHistory is enabled for the StickyNote.
        /// </summary>
        bool KeepHistory { get; set; }

        /// <summary>
        /// Gets or sets the coordinate of the point.
        /// </summary>
        LFPoint Position { get; set; }

        /// <summary>
        /// Gets the number of revisions to the annotation.
        /// </summary>
        Int32 Revisions { get; }

        /// <summary>
        /// Gets or sets the text to be placed on the note.
        /// </summary>
        string Text { get; set; }

    }
}
