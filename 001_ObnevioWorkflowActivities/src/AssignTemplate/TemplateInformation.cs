using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
    /// <summary>
    /// an object holds the template information (template and id) to be assigned to a document
    /// </summary>
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [Serializable]
    public class TemplateInformation : ICloneable, IComparable, IComparable<TemplateInformation>, ILfSerializable
    {
        /// <summary>
        /// XML element name that WriteXml writes and ReadXml requires; ReadXml does nothing unless
        /// the reader is positioned on an element with this name.
        /// </summary>
        private const string XmlElementName = "TemplateInformation";
        /// <summary>
        /// An id that indicates no template should be assigned. 
        /// </summary>
        public const int NoTemplateAssignedId = -99;

        private string name;
        private int id;
        private List<string> requiredFields = new List<string>();

        /// <summary>
        /// Instantiates an instance of the TemplateInformation class
        /// </summary>
        public TemplateInformation()
        {
            name = string.Empty;
            // The default id is -1, not NoTemplateAssignedId (-99), so a new instance displays its
            // (empty) name rather than the "no template" text.
            id = -1;
        }

        /// <summary>
        /// Instantiates an instance of the TemplateInformation class with the provided name and ID. 
        /// </summary>
        /// <param name="name">The name of the template.</param>
        /// <param name="id">The ID of the template.</param>
        public TemplateInformation(string name, int id)
        {
            this.name = name;
            this.id = id;
        }

        /// <summary>
        /// the name of the template to be assigned
        /// </summary>
        [SRPropertyToken("TemplateInformation_TemplateNameToken",
            MetaTypes = TokenMetaTypes.SingleValue | TokenMetaTypes.Text)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// the id of the template to be assigned
        /// </summary>
        [SRPropertyToken("TemplateInformation_TemplateIdToken",
            MetaTypes = TokenMetaTypes.SingleValue | TokenMetaTypes.Number)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// an optional list of names of fields from the selected template that should be required by the Assign Template activity.
        /// </summary>
        public List<string> RequiredFields
        {
            get
            {
                // The setter accepts null, so the list is recreated on read; this getter never
                // returns null.
                if (this.requiredFields == null)
                {
                    this.requiredFields = new List<string>();
                }

                return this.requiredFields;
            }
            set
            {
                this.requiredFields = value;
            }
        }

        /// <summary>Converts the name of the template to a string.</summary>
        /// <returns>A string containing the name if valid. NoTemplateAssigned, if not assigned. </returns>
        public override string ToString()
        {
            // An id of -99 shows the resource text whatever the name holds.
            return id == NoTemplateAssignedId ? Resources.NoTemplateAssigned : name;
        }

        /// <summary>
        /// return a clone of this stand-alone object. Note: this is not a shallow copy.
        /// </summary>
        /// <returns>the new cloned object</returns>
        public object Clone()
        {
            var result = new TemplateInformation();
            result.id = id;
            result.name = name;
            result.requiredFields = new List<string>(RequiredFields);
            return result;
        }

        /// <summary>
        /// compare whether this object is equal to another specified object
        /// </summary>
        /// <param name="other">object to compare with this</param>
        /// <returns>
        /// less than zero - this is less than parameter other.
        /// zero - this is equal to parameter other.
        /// greater than zero - this is greater than parameter other. </returns>
        public int CompareTo(TemplateInformation other)
        {
            // A non-null instance sorts before null.
            if (other == null)
            {
                return -1;
            }
            // Id decides the order and name only breaks ties: id 3 "Zeta" sorts before id 5
            // "Alpha".
            if (other.id != id)
            {
                return id.CompareTo(other.id);           
            }
            if (other.name != name)
            {
                //pay optomized common case of nulls
                if (name == null)
                {
                    // A null name sorts after any non-null name with the same id.
                    return 1;
                }
                if (other.name == null)
                {
                    return -1;
                }
                // string.CompareTo compares using the current culture, so the order of equal-id
                // entries can differ between cultures.
                return name.CompareTo(other.name);
            }
            return 0;
        }
      
        /// <summary>
        /// compare whether this object is equal to another specified object
        /// </summary>
        /// <param name="obj">object to compare with this</param>
        /// <returns>
        /// less than zero - this is less than parameter obj.
        /// zero - this is equal to parameter obj.
        /// greater than zero - this is greater than parameter obj. </returns>       
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (obj is TemplateInformation)
            {
                return CompareTo((TemplateInformation)obj);
            }
            // Any non-null object of another type throws instead of returning an order.
            throw WER.NewInvalidOperationException();
        }

        /// <summary>
        /// Loads from an XML stream
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <param name="version">The version for deserializing</param>
        /// <param name="provider">Activity environment</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if(reader.Name == XmlElementName)
            {
                // Steps past the wrapper start tag onto the first child; children must come in
                // WriteXml order, Name then Id, or the typed reads fail.
                reader.Read();
                this.name = reader.ReadElementContentAsString();
                this.id = reader.ReadElementContentAsInt();
                // Consumes the wrapper end tag so the reader is left after this element for the
                // caller.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes to an XML stream
        /// </summary>
        /// <param name="writer">XML writer</param>
        /// <param name="provider">Workflow environment</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // write out wrapper element
            writer.WriteStartElement(XmlElementName);
            
            // template name
            writer.WriteElementString("Name", this.name);

            // template id
            XmlUtility.WriteElementString(writer, "Id", this.id);

            // Only Name and Id are written inside the wrapper, matching what ReadXml reads back.
            writer.WriteEndElement();
        } 
    }
}
