/*
 * Holds an ordered list of FieldNameInformation entries, along with a bulleted summary of their
 * names and a Clone that rebuilds the list from each entry's Clone(). ReadXml and WriteXml persist
 * the list as a FieldOptions element wrapping a FieldOptionsValue element of entries.
 * ConvertToTokenInfo derives, from one entry, the system type, flags, meta types and token name
 * under which its value is exposed.
 */
using System;
using System.Xml;
using System.Text;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow;
using Obnevio.Serialization;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue.UI
{
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [SRFormatSummary("FieldsOptionsPropertiesSummaryFormat", "SummaryValues")]
    public class FieldsOptions : ICloneable, IEquatable<FieldsOptions>, ILfSerializable
    {
        public const string XmlElementName = "FieldOptions";
        private const string SummaryValuesPropertyName = "SummaryValues";
        private const string XmlElementFields = "FieldOptionsValue";

        private List<FieldNameInformation> fields = new List<FieldNameInformation>();

        public FieldsOptions()
        {
        }

        public FieldsOptions(List<FieldNameInformation> fields)
        {
            this.fields = fields;
        }

        public List<FieldNameInformation> Fields
        {
            // Never returns null: when the field is null, a new empty list is handed out instead,
            // and that list is not stored.
            get { return fields ?? new List<FieldNameInformation>(); }
            set { fields = value; }
        }

        public int Count
        {
            get
            {
                if (this.Fields == null) return 0;
                return this.Fields.Count;
            }
        }

        /// <summary>
        /// One bullet line per entry, in list order, showing only the field name; this is the
        /// SummaryValues text that the class's SRFormatSummary attribute refers to.
        /// </summary>
        public string SummaryValues
        {
            get
            {
                var builder = new StringBuilder();
                foreach (FieldNameInformation info in Fields)
                {
                    builder.AppendBulletLine(info.Field);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The Index picks the token name. Null gives the bare field name. 0 marks an array and
        /// appends the localized FieldsDialog_All text. A positive index appends its
        /// invariant-culture number, so Amount with Index 3 becomes Amount_3. A negative index
        /// formats its absolute value through the FieldNameFromEndTokenFormat resource before
        /// appending. originalName is always the plain field name.
        /// </summary>
        public static void ConvertToTokenInfo(FieldNameInformation fieldInfo, CultureInfo cultureInfo, out Type fieldType, out TokenMetaFlags flags, out TokenMetaTypes types, out string tokenName, out string originalName)
        {
            fieldType = FieldTypeConverter.ToSystemType(fieldInfo.FieldType);
            flags = fieldInfo.Index == 0 ? TokenMetaFlags.Array : TokenMetaFlags.None;
            types = FieldTypeConverter.ToMetaType(fieldInfo.FieldType);
            if (fieldInfo.Index == 0)
            {
                tokenName = string.Format("{0}_{1}", fieldInfo.Field, Resources.ResourceManager.GetString(
                                "FieldsDialog_All", cultureInfo));
            }
            else if (fieldInfo.Index == null)
            {
                tokenName = fieldInfo.Field;
            }
            else if (fieldInfo.Index > 0)
            {
                tokenName = string.Format("{0}_{1}", fieldInfo.Field, fieldInfo.Index.Value.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                string abs = string.Format(Resources.ResourceManager.GetString("FieldNameFromEndTokenFormat", cultureInfo), Math.Abs(fieldInfo.Index.Value).ToString(CultureInfo.InvariantCulture));
                tokenName = string.Format("{0}_{1}", fieldInfo.Field, abs);
            }
            originalName = fieldInfo.Field;
        }

        #region ICloneable Members

        public FieldsOptions Clone()
        {
            // MemberwiseClone alone would share the list, so the clone gets a new list filled with
            // each entry's Clone() result, and the two lists are never the same object.
            var clone = (FieldsOptions)MemberwiseClone();
            clone.Fields = new List<FieldNameInformation>();
            foreach (var field in this.Fields)
            {
                clone.Fields.Add(field.Clone());
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Compares two <see cref="FieldsOptions"/> instances for equality.
        /// </summary>
        /// <param name="other">Object to be compared.</param>
        /// <returns><see langword="true"/> if objects are considered equal, otherwise <see langword="false"/>.</returns>
        public bool Equals(FieldsOptions other)
        {
            // Lists of different length are unequal. Otherwise each position must hold the very
            // same instance in both, so entries that merely hold equal values do not match.
            if (Fields.Count != other.Fields.Count)
            {
                return false;
            }

            return !other.Fields.Where((t, i) => !ReferenceEquals(Fields[i], t)).Any();
        }

        #region ILfSerializable Members

        /// <summary>
        /// The reader must be on a FieldOptions element, or ThrowUnexpectedElementError is called.
        /// The list is cleared only when a FieldOptionsValue element follows. Entries are then read
        /// one by one, each FieldNameInformation.ReadXml advancing the reader, until the reader
        /// reaches the FieldOptionsValue end tag or runs out of input. An empty FieldOptionsValue
        /// element leaves the list empty and has no inner end tag to consume.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                if (reader.Name == XmlElementFields)
                {
                    Fields.Clear();
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        do
                        {
                            FieldNameInformation nameInfo = new FieldNameInformation();
                            nameInfo.ReadXml(reader, version, provider);
                            Fields.Add(nameInfo);
                        } while (reader.Name != XmlElementFields && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }
                // Consumes the closing FieldOptions tag.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The FieldOptionsValue wrapper is always written, even for an empty list, which then
            // closes as an empty element that ReadXml reads back as an empty list.
            writer.WriteStartElement(XmlElementName);
            writer.WriteStartElement(XmlElementFields);
            foreach (FieldNameInformation fieldInfo in Fields)
            {
                fieldInfo.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion
    }
}
