/*
 * One field-name/value pair for a simple merge, with a merge field type and a per-field options
 * object. It is serialized as an element with Name, Value and Type attributes and the options as
 * its child. Clone and Equals both include the options.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    [Serializable]
    [PrimitiveSerializable]
    public class SimpleMergeItem : ICloneable, ILfSerializable, IEquatable<SimpleMergeItem>
    {
        #region Constants

        public const string XmlElementName = "SimpleMergeItem";

        #endregion

        private string fieldName;
        private string fieldValue;
        private MergeFieldType fieldType;
        /// <summary>
        /// Created eagerly because ReadXml, WriteXml, Clone and Equals all call into it without a
        /// null check.
        /// </summary>
        private MailMergeFieldOptions fieldOptions = new MailMergeFieldOptions();
        public MergeFieldType FieldType
        {
            get { return this.fieldType; }
            set { this.fieldType = value; }
        }

        public string FieldName
        {
            get { return this.fieldName; }
            set { this.fieldName = value; }
        }

        public string FieldValue
        {
            get { return this.fieldValue; }
            set { this.fieldValue = value; }
        }
        
        public MailMergeFieldOptions FieldOptions
        {
            get { return this.fieldOptions; }
            set { this.fieldOptions = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// A memberwise copy would share the options object, so the copy gets its own clone of it.
        /// </summary>
        public SimpleMergeItem Clone()
        {
            var mergeItem = (SimpleMergeItem)this.MemberwiseClone();
            mergeItem.fieldOptions = this.fieldOptions.Clone();
            return mergeItem;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == SimpleMergeItem.XmlElementName)
            {
                this.fieldName = reader.GetAttribute("Name");
                this.fieldValue = reader.GetAttribute("Value");
                this.fieldType = reader.GetAttributeAsEnum<MergeFieldType>("Type", MergeFieldType.Default);
                // The attributes are read before ReadStartElement moves onto the child element.
                // The options are then read into the existing instance rather than into a new one.
                reader.ReadStartElement(XmlElementName);
                this.fieldOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, SimpleMergeItem.XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(SimpleMergeItem.XmlElementName);
            writer.WriteAttributeString("Name", this.fieldName);
            writer.WriteAttributeString("Value", this.fieldValue);
            writer.WriteAttributeString("Type", this.fieldType);
            // The options are written as the only child, matching the single child ReadXml reads
            // before the end element.
            this.fieldOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<SimpleMergeItem> Members

        public bool Equals(SimpleMergeItem other)
        {
            if (other == null)
            {
                return false;
            }

            // Field name and value use the static string.Equals, so nulls compare equal. The
            // options are compared through their own Equals.
            return this.fieldType == other.fieldType
                && string.Equals(this.fieldName, other.fieldName)
                && string.Equals(this.fieldValue, other.fieldValue)
                && this.fieldOptions.Equals(other.fieldOptions);
        }

        #endregion
    }
}
