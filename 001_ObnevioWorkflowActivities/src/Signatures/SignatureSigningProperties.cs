using System;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Describes all of the information needed to sign an Annotation
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class SignatureSigningProperties : ILfSerializable, ICloneable, IEquatable<SignatureSigningProperties>
    {
        #region Strings
        /// <summary>
        /// These names form the stored XML layout, and renaming any of them stops earlier saved
        /// workflows from loading.
        /// </summary>
        public const string XmlElementName = "SigningProperties";
        public const string XmlElementComment = "Comment";
        public const string XmlElementImage = "Image";
        public const string XmlAttributeIncludeImage = "IncludeImage";
        public const string XmlAttributeIncludeComment = "IncludeComment";
        #endregion
        #region Variables

        /// <summary>
        /// Holds an attachment id that the signing activity looks up in the workflow's attachment
        /// collection, not a file path.
        /// </summary>
        private string imageAttachmentId;
        private string comment;
        private bool includeImage;
        private bool includeComment;
        #endregion

        public SignatureSigningProperties()
        { 
        }

        /// <summary>
        /// Creates a new set of signing properties to be used when signing
        /// a document
        /// </summary>
        /// <param name="includeImage">includes the signature image</param>
        /// <param name="imageAttachmentId">attachmentId of the image for the signature image</param>
        /// <param name="includeComment">includes the comment on the signature</param>
        /// <param name="comment">the comment to display on the signature</param>
        public SignatureSigningProperties(bool includeImage, string imageAttachmentId, bool includeComment, string comment)
        {
            this.includeImage = includeImage;
            this.imageAttachmentId = imageAttachmentId;
            this.includeComment = includeComment; 
            this.comment = comment;
        }

        /// <summary>
        /// Indicates if the signing operation will include the image on the signature
        /// </summary>
        public bool IncludeImage
        {
            get { return includeImage; }
            set { includeImage = value; }
        }
        /// <summary>
        /// The attachmentId of the image to add to the signature
        /// </summary>
        public string ImageAttachmentId
        {
            get { return imageAttachmentId; }
            set { imageAttachmentId = value; }
        }
        /// <summary>
        /// Indicates if the signing operation will include the comment on the signature
        /// </summary>
        public bool IncludeComment
        {
            get { return includeComment; }
            set { includeComment = value; }
        }
        /// <summary>
        /// The comment to include on the signature
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Creates a new SigningProperties that is an exact copy of the current one.
        /// </summary>
        /// <returns>A new instance of SignatureSigningProperties</returns>
        public SignatureSigningProperties Clone()
        {
            // A shallow copy is enough because every field is a string or a bool.
            var clone = (SignatureSigningProperties)this.MemberwiseClone();

            return clone;
        }
        /// <inheritdoc />
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <inheritdoc />
        public bool Equals(SignatureSigningProperties other)
        {
            if (other == null)
            {
                return false;
            }
            // The flags are compared first, so text is compared only when both flags match.
            if (other.includeImage != this.includeImage || other.includeComment != this.includeComment)
            {
                return false;
            }
            // The comment is compared case-sensitively, while the attachment id ignores case, so
            // "A1" and "a1" are treated as the same image.
            if (!string.Equals(other.comment, this.comment) || !string.Equals(other.imageAttachmentId, this.imageAttachmentId, StringComparison.OrdinalIgnoreCase))
            { 
                return false;
            }
            return true;
        }
        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the SigningProperties start element; any other
            // element raises an error instead of being skipped.
            if (reader.Name == XmlElementName)
            {
                // The attributes are read before ReadStartElement, because once the reader moves
                // into the children the attributes are no longer available.
                includeImage = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIncludeImage, false);
                includeComment = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIncludeComment, false);
                reader.ReadStartElement(XmlElementName);
                // Child elements are read by position, so Comment must come before Image, matching
                // the order WriteXml uses.
                comment = reader.ReadElementContentAsString();
                imageAttachmentId = reader.ReadElementContentAsString();//image
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Comment and Image are always written, even when their include flag is false, so
            // ReadXml can rely on both being present.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIncludeImage, this.IncludeImage);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIncludeComment, this.IncludeComment);
            writer.WriteElementString(XmlElementComment, this.Comment);
            writer.WriteElementString(XmlElementImage, this.ImageAttachmentId);
            writer.WriteEndElement();
        }
    }
}
