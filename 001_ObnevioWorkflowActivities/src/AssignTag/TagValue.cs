/*
 * One tag to set or remove: its name, a comment that may contain workflow tokens, and a TagType.
 * It is stored as a TagValue element with Name and Type attributes and a Comment child, copied
 * with a memberwise clone, and compared field by field.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using System.Xml.Serialization;
namespace Obnevio.Workflow.Activities.AssignTag
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class TagValue : ILfSerializable, ICloneable, IEquatable<TagValue>
    {
        public const string XmlElementName = "TagValue";
        public const string XmlAttributeName = "Name";
        public const string XmlElementComment = "Comment";
        public const string XmlAttributeType = "Type";
        #region Constructors
        public TagValue()
        {
        }

        public TagValue(
          string name,
          string comment)
        {
            this.name = name;
            this.comment = comment;
        }

        #endregion Constructors

        #region Properties

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        public TagType TagType
        {
            get { return this.tagType; }
            set { this.tagType = value; }
        }

        #endregion Properties

        #region Private Members

        private string name;
        private string comment;
        private TagType tagType;

        #endregion Private Members

        #region ILfSerializable impelementation
        /// <summary>
        /// Attributes are read while the reader is still on the start tag. Read then moves to the
        /// Comment child, which ReadElementContentAsString consumes, and ReadEndElement consumes
        /// the closing tag, leaving the reader on the next sibling for the loop in
        /// AssignTagOptions.ReadXml. Any other element raises an unexpected-element error.
        /// </summary>
        public void ReadXml(
          XmlReader reader,
          Version version,
          IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.Name = reader.GetAttribute(XmlAttributeName);
                this.tagType = XmlUtility.GetAttributeAsEnum<TagType>(reader, XmlAttributeType);

                reader.Read();
                this.Comment = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(
                  reader,
                  XmlElementName,
                  false);
            }
        }

        public void WriteXml(
          XmlWriter writer,
          IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeName, this.Name);
            XmlUtility.WriteAttributeString(writer, XmlAttributeType, this.tagType);
            writer.WriteElementString(XmlElementComment, this.Comment);
            writer.WriteEndElement();
        }
        #endregion ILfSerializable impelementation

        /// <summary>
        /// A shallow copy is enough because the fields are two strings and a TagType read as an
        /// enum. Setting Comment on the clone, as AssignTagTaskActivity does when resolving tokens,
        /// leaves the original unchanged.
        /// </summary>
        public TagValue Clone()
        {
            return (TagValue)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Compares name, type and comment, with ordinal, case-sensitive string comparison; two
        /// null names or two null comments count as equal.
        /// </summary>
        public bool Equals(TagValue other)
        {
            if (other == null)
            {
                return false;
            }

            if (!string.Equals(this.name, other.name))
            {
                return false;
            }

            if (this.TagType != other.TagType)
            {
                return false;
            }

            if (!string.Equals(this.comment, other.comment))
            {
                return false;
            }

            return true;
        }
    }
}
