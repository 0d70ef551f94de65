/*
 * Holds how one mail-merge text field is rendered: a render type, a barcode type and a free-form
 * option value. The class round-trips these through a single empty XML element whose attributes
 * Type, Value and BarcodeType match between WriteXml and ReadXml. It can be copied through either
 * Clone overload and compared field by field through Equals.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Defines the options for a text field inserted during mail merge.
    /// </summary>
    [PrimitiveSerializable]
    [Serializable]
    public class MailMergeFieldOptions : ICloneable, IEquatable<MailMergeFieldOptions>, ILfSerializable
    {
        /// <summary>
        /// Xml element name for text field options.
        /// </summary>
        public const string XmlElementName = "MailMergeFieldOptions";

        /// <summary>
        /// Each of the three fields below is written as its own attribute of the XML element, and
        /// all three take part in Equals.
        /// </summary>
        private MailMergeRenderType renderType;
        private DocumentBarcodeType barcodeType;
        private string optionValue;

        /// <summary>
        /// The render type. 
        /// </summary>
        public MailMergeRenderType RenderType
        {
            get { return this.renderType; }
            set
            {
                this.renderType = value;
            }
        }
        
        /// <summary>
        /// The option value. 
        /// </summary>
        public string OptionValue
        {
            get { return this.optionValue; }
            set
            {
                this.optionValue = value;               
            }
        }

        /// <summary>
        /// The barcode type.
        /// </summary>
        public DocumentBarcodeType BarcodeType
        {
            get { return this.barcodeType; }
            set
            {
                this.barcodeType = value;
            }
        }
        
        /// <summary>
        /// Creates a deep copy.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        public MailMergeFieldOptions Clone()
        {
            // The fields are two enums and an immutable string, so a memberwise copy already gives
            // a fully independent instance.
            return (MailMergeFieldOptions)this.MemberwiseClone();
        }

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must sit on the MailMergeFieldOptions start element, because the
            // attributes are read from the current node.
            if (reader.Name == XmlElementName)
            {
                  // All attributes are taken before ReadEmptyElement moves the reader on, since
                  // afterwards the reader no longer points at this element.
                  this.renderType = XmlUtility.GetAttributeAsEnum<MailMergeRenderType>(reader, "Type");
                  this.optionValue = reader.GetAttribute("Value");
                  this.barcodeType = XmlUtility.GetAttributeAsEnum<DocumentBarcodeType>(reader, "BarcodeType");
                  XmlUtility.ReadEmptyElement(reader, MailMergeFieldOptions.XmlElementName);
            }
            else
            {
                // Any other element name is passed to XmlUtility.ThrowUnexpectedElementError
                // instead of being read, so no field is changed in that case.
                XmlUtility.ThrowUnexpectedElementError(reader, MailMergeFieldOptions.XmlElementName);
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(MailMergeFieldOptions.XmlElementName);           
            // These attribute names must stay in step with the names ReadXml looks up, or saved
            // values will not load back.
            XmlUtility.WriteAttributeString(writer, "Type", this.renderType);
            writer.WriteAttributeString("Value", this.optionValue);
            XmlUtility.WriteAttributeString(writer, "BarcodeType", this.barcodeType);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a deep copy.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        object ICloneable.Clone()
        {
            // The object-typed interface version hands off to the typed Clone, so both give the
            // same copy.
            return this.Clone();
        }
        
        /// <inheritdoc/>
        public bool Equals(MailMergeFieldOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // The static string.Equals treats two null option values as equal, so default
            // instances compare equal to each other.
            return this.renderType == other.renderType && this.barcodeType == other.barcodeType && string.Equals(this.optionValue, other.optionValue);
        }       
    }
}
