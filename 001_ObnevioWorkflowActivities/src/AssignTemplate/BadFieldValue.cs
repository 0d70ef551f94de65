namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.Serialization;
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines an error relating to metadata the user wants to save
    /// </summary>
    [Serializable]
    public class BadFieldValue : ILfSerializable
    {
        /// <summary>
        /// The name of the element indicating an error in setting field and/or template metadata.
        /// </summary>
        public const string XmlElementName = "Error";

        /// <summary>
        /// The name of the attribute containing the field name for a particular error.
        /// </summary>
        public const string XmlAttributeName = "Name";

        /// <summary>
        /// The name of the attribute containing the error code for a particular error.
        /// </summary>
        public const string XmlAttributeCode = "Code";
        
        /// <summary>
        /// Gets or sets the name of the field involved in this error
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the error code
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Read the XML into this object
        /// </summary>
        /// <param name="reader">The XML</param>
        /// <param name="version">Version of the assembly</param>
        /// <param name="provider">Host provider</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.FieldName = reader.GetAttribute(XmlAttributeName);
                // The attributes have to be read before ReadElementContentAsString, because that
                // call moves the reader past the element.
                this.ErrorCode = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeCode);
                this.ErrorMessage = reader.ReadElementContentAsString();
            }
            else
            {
                // Any element other than Error is rejected by throwing, through XmlUtility.
                XmlUtility.ThrowUnexpectedElementError(reader, BadFieldValue.XmlElementName, false);
            }
        }

        /// <summary>
        /// Write the XML out to the serialization writer
        /// </summary>
        /// <param name="writer">The XML</param>
        /// <param name="provider">Host provider</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeName, this.FieldName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCode, this.ErrorCode);
            // The message is written as the element text, matching how ReadXml reads it back with
            // ReadElementContentAsString.
            writer.WriteValue(this.ErrorMessage);
            writer.WriteEndElement();
        }
    }
}
