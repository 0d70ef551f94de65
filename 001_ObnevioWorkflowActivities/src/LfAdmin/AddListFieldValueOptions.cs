using System;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.LfAdmin.UI;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    /// <title>Append List Field Choices Options LfAdminAddListFieldValue</title>
    /// <summary>
    /// Represents the options for the Append List Field Choices action.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [AddListFieldValueSummary]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class AddListFieldValueOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "AddListFieldValueOptions";
        public const string XmlElementFieldName = "FieldName";
        public const string XmlElementNewValue = "NewValue";
        public const string XmlElementNewValues = "NewValues";

        /// <summary>
        /// Initializes a new instance of the <see cref="AddListFieldValueOptions"/> class.
        /// </summary>
        public AddListFieldValueOptions()
		{
        }

        private string fieldName;
        /// <summary>
        /// Gets or sets the field that must be a list field.
        /// </summary>
        public string FieldName
        {
            get { return this.fieldName; }
            set { this.fieldName = value; }
        }

        /// <summary>
        /// Starts as an empty list, so serialization works before any values are added.
        /// </summary>
        private List<string> newValues = new List<string>();
        /// <summary>
        /// Gets or sets the new values to add to the field.
        /// </summary>
        public List<string> NewValues
        {
            get { return this.newValues; }
            set { this.newValues = value; }
        }

        /// <summary>
        /// Deserializes the Append List Field Choices options from an XML element.
        /// </summary>
        /// <param name="reader">The reader to read the XML from.</param>
        /// <param name="version">The version of the serialized data.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // The field name is read as the first child of the root element.
                this.fieldName = reader.ReadElementContentAsString();

                // Captured before Read, because a self-closing NewValues element has no end tag to
                // consume.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read(); // skipping the <NewValues> element
                if (!isEmpty)
                {
                    // Reads each consecutive NewValue element; ReadElementContentAsString advances
                    // to the next sibling.
                    while (reader.Name == XmlElementNewValue)
                    {
                        this.newValues.Add(reader.ReadElementContentAsString());
                    }
                    // Consumes the NewValues end tag after the last value.
                    reader.ReadEndElement();
                }

                reader.ReadEndElement(); // </AddListFieldValueOptions>
            }
        }

        /// <summary>
        /// Serializes the Append List Field Choices options out to an XML element.
        /// </summary>
        /// <param name="writer">The writer to write the object to XML.</param>
        /// <param name="provider">The serialization context.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString(
                XmlElementFieldName,
                this.fieldName);

            writer.WriteStartElement(XmlElementNewValues);
            foreach (string item in this.newValues)
            {
                writer.WriteElementString(
                    XmlElementNewValue,
                    item);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a deep copy of the current <see cref="AddListFieldValueOptions"/> object.
        /// </summary>
        /// <returns>An identical <see cref="AddListFieldValueOptions"/> as a deep copy of the original object.</returns>
        public AddListFieldValueOptions Clone()
        {
            AddListFieldValueOptions options = (AddListFieldValueOptions)this.MemberwiseClone();
            // The list is copied so that replacing or editing values on the clone leaves the
            // original unchanged.
            options.newValues = new List<string>(newValues);
            return options;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
