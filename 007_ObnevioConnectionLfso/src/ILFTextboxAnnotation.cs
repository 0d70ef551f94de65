using System;
using Obnevio.DocumentServices;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents a Textbox Annotation and its properties.
    /// </summary>
    public interface ILFTextboxAnnotation : ILFAnnotation
    {
        /// <summary>
        /// The rectangular area encompassing the Textbox annotation object on the designated page.
        /// </summary>
        LFRectangle Rectangle { get; set; }

        /// <summary>
        /// Gets or sets the text to be displayed inside the annotation.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the border style for this textbox annotation.
        /// </summary>
        BorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Gets or sets the border color for this textbox annotation.
        /// </summary>
        UInt32 BorderColor { get; set; }

        /// <summary>
        /// Gets or sets the background color for this textbox annotation.
        /// </summary>
        UInt32 BackColor { get; set; }

        /// <summary>
        /// Gets or sets the border thickness for this textbox annotation.
        /// </summary>
        Int32 BorderThickness { get; set; }

        /// <summary>
        /// Gets or sets the opacity for this textbox annotation.
        /// </summary>
        Int32 Opacity { get; set; }

        /// <summary>
        /// Gets or sets the rotation for this textbox annotation.
        /// </summary>
        Int32 Rotation { get; set; }

        /// <summary>
        /// Gets or sets the text size (font size) for this textbox annotation.
        /// </summary>
        Int32 TextSize { get; set; }

    }
}
