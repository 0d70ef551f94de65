using System;
using Obnevio.DocumentServices;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of a stamp annotation.
    /// </summary>
    public interface ILFStampAnnotation : ILFAnnotation
    {
        /// <summary>
        /// Gets or sets the area on the document that this stamp occupies.
        /// </summary>
        LFRectangle Rectangle { get; set; }

        /// <summary>
        /// Sets the stamp for this stamp annotation.
        /// </summary>
        void SetStamp(LFCommonStamp stamp);

        /// <summary>
        /// Gets the ID for this stamp.
        /// </summary>
        int StampID { get; }

        /// <summary>
        /// Gets or sets the opacity value for this stamp.
        /// </summary>
        int Opacity { get; set; }

        /// <summary>
        /// Gets or sets the rotation value for this stamp.
        /// </summary>
        int Rotation { get; set; }

        /// <summary>
        /// Gets or sets a 3 byte integer that represents the color used for this stamp.
        /// </summary>
        UInt32 Color { get; set; }

        /// <summary>
        /// Image data or alternate voice data.
        /// </summary>
        Object Data { get; }

    }
}
