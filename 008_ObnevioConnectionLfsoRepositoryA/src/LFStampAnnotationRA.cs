/*
 * Wraps a stamp annotation and exposes its placement, opacity, rotation, color and image. A stamp
 * picked through SetStamp is kept in a field. That field changes two later results. PrepareToAdd
 * builds a new annotation instead of handing back the wrapped one, and Data returns the chosen
 * stamp's image instead of the annotation's own bitmap. Color is converted between the
 * repository's color type and an OLE color value. uint.MaxValue stands for transparent.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;
using System.Drawing;
using System.Drawing.Imaging;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFStampAnnotationRA : LFAnnotationRA, ILFStampAnnotation
    {
        /// <summary>
        /// Null until SetStamp is called.
        /// </summary>
        private StampInfo commonStamp;

        internal LFStampAnnotationRA(StampAnnotation annotation, LFConnection connection)
            :
            base(annotation, connection)
        {
        }

        private StampAnnotation Stamp
        {
            get
            {
                return (StampAnnotation)BackingObject;
            }
        }

        #region ILFStampAnnotation implementation
        public LFRectangle Rectangle
        {
            get
            {
                return new LFRectangleRA(Stamp.Coordinates, this.Connection);
            }
            set
            {
                // The value must be a rectangle wrapper from this layer. Its backing rectangle is
                // stored directly.
                Stamp.Coordinates = (LfRectangle)((LFObject)value).BackingObject;
            }
        }

        /// <summary>
        /// Assign stamp to this annotation.
        /// </summary>
        public void SetStamp(LFCommonStamp stamp)
        {
            // Stores the stamp and also writes its id into the annotation. After this call,
            // StampID reports the chosen stamp.
            StampInfo commonStamp = (StampInfo)((LFObject)stamp).BackingObject;
            this.commonStamp = commonStamp;
            this.Stamp.StampId = commonStamp.Id;
        }

        internal StampAnnotation PrepareToAdd(
            DocumentInfo document,
            PageInfo page)
        {
            // Without a chosen stamp, the wrapped annotation itself is returned unchanged.
            if (this.commonStamp != null)
            {
                var approvedStampAnnotation = Stamp;
                // Builds a fresh annotation from the public stamp named "Approved". It is placed
                // on the given document and page, and the settings of the wrapped annotation are
                // then copied onto it.
                var stampInfo = Obnevio.RepositoryAccess.Stamp.GetInfoPublic("Approved", this.GetSession());
                var annotation = new StampAnnotation(document, page.PageNumber, stampInfo);
                annotation.AccessType = approvedStampAnnotation.AccessType;
                annotation.Color = approvedStampAnnotation.Color;
                annotation.Comment = approvedStampAnnotation.Comment;
                // A zero width or height leaves the coordinates the new annotation got from its
                // constructor.
                if (approvedStampAnnotation.Coordinates.Width != 0 && approvedStampAnnotation.Coordinates.Height != 0)
                {
                    annotation.Coordinates = approvedStampAnnotation.Coordinates;
                }

                // A null value is not copied, so the new annotation keeps its own custom data.
                if (approvedStampAnnotation.CustomData != null)
                {
                    annotation.CustomData = approvedStampAnnotation.CustomData;
                }

                annotation.IsPrivate = approvedStampAnnotation.IsPrivate;
                annotation.IsProtected = approvedStampAnnotation.IsProtected;
                annotation.Opacity = approvedStampAnnotation.Opacity;
                annotation.Position = approvedStampAnnotation.Position;
                annotation.Rotation = approvedStampAnnotation.Rotation;
                // This copies the chosen stamp's id that SetStamp wrote. It replaces the id of the
                // "Approved" stamp used to build the annotation.
                annotation.StampId = approvedStampAnnotation.StampId;
                annotation.ZOrder = approvedStampAnnotation.ZOrder;
                return annotation;
            }

            return this.Stamp;
        }

        public int StampID
        {
            get
            {
                return Stamp.StampId;
            }
        }

        public int Opacity
        {
            get
            {
                return Stamp.Opacity;
            }
            set
            {
                Stamp.Opacity = value;
            }
        }

        public int Rotation
        {
            get
            {
                return Stamp.Rotation;
            }
            set
            {
                Stamp.Rotation = value;
            }
        }

        /// <summary>
        /// Transparent maps to uint.MaxValue. Other colors go through ColorTranslator, which packs
        /// red in the low byte, then green, then blue. For example, pure red (255, 0, 0) becomes
        /// 255, and the setter turns 255 back into red.
        /// </summary>
        public uint Color
        {
            get
            {
                LfColor color = Stamp.Color;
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
                    Stamp.Color = LfColor.TRANSPARENT;
                    return;
                }

                var windowsColor = ColorTranslator.FromOle((int)value);
                Stamp.Color = LfColor.FromArgb(windowsColor.ToArgb());
            }
        }

        /// <summary>
        /// Returns the chosen stamp's image data after SetStamp, or the annotation's bitmap
        /// otherwise.
        /// </summary>
        public object Data
        {
            get
            {
                if (commonStamp != null)
                {
                    return commonStamp.ImageData;
                }
                return Stamp.Bitmap;
            }
        }
        #endregion
    }
}
