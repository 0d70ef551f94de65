/*
 * Describes a tag by name, ID, comment, description text and a secure flag. It can be cloned field
 * by field and stored as a TagInformation XML element whose five child elements appear in a fixed
 * order.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Activities.AssignTag
{
    /// <summary>
    /// Provides information about a given tag.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class TagInformation : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "TagInformation";

        #region Constructors

        /// <summary>
        /// Name and comment start empty and the ID starts at IdNotSpecified; Description stays null
        /// and IsSecure false.
        /// </summary>
        public TagInformation()
        {
            this.name = string.Empty;
            this.id = Obnevio.Workflow.Activities.AssignTag.TagInformation.IdNotSpecified;
            this.comment = string.Empty;
        }

        public TagInformation(
          string name,
          int id,
          string comment)
        {
            this.name = name;
            this.id = id;
            this.comment = comment;
        }

        #endregion Constructors

        /// <summary>
        /// Marker ID of -1, set by the parameterless constructor when no tag ID is given.
        /// </summary>
        public const int IdNotSpecified = -1;

        #region Properties

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public bool IsSecure
        {
            get { return this.isSecure; }
            set { this.isSecure = value; }
        }
        #endregion Properties

        #region public Methods
        /// <summary>
        /// Copies all five fields. Strings are immutable, so later changes to either object do not
        /// show in the other.
        /// </summary>
        public object Clone()
        {
            TagInformation newTagInformation = new TagInformation();
            newTagInformation.name = this.name;
            newTagInformation.id = this.id;
            newTagInformation.comment = this.comment;
            newTagInformation.description = this.description;
            newTagInformation.isSecure = this.isSecure;
            return newTagInformation;
        }
        #endregion public Methods

        #region Members

        private string name;
        private int id;
        private string comment;
        private string description;
        private bool isSecure;

        #endregion Members

        /// <summary>
        /// Accepts the element name in any letter case, then reads the children strictly in
        /// WriteXml's order: Name, Id, Comment, Description, IsSecure. Each ReadElementContentAs
        /// call consumes one element, so reordered or missing children make the read fail. A reader
        /// on any other element is left where it is, with no error.
        /// </summary>
        public void ReadXml(
          XmlReader reader,
          Version version,
          IServiceProvider provider)
        {
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                reader.Read();

                name = reader.ReadElementContentAsString();
                id = reader.ReadElementContentAsInt();
                comment = reader.ReadElementContentAsString();
                description = reader.ReadElementContentAsString();
                isSecure = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Id and IsSecure are written through XmlUtility's overloads for non-string values,
        /// matching the int and bool reads in ReadXml.
        /// </summary>
        public void WriteXml(
          XmlWriter writer,
          IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString("Name", name);
            XmlUtility.WriteElementString(writer, "Id", id);
            writer.WriteElementString("Comment", comment);
            writer.WriteElementString("Description", description);
            XmlUtility.WriteElementString(writer, "IsSecure", isSecure);

            writer.WriteEndElement();
        }
    }
}
