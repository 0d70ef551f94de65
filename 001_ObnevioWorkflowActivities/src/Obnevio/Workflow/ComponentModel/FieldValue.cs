/*
 * Holds one field assignment: a field definition, the values to put in it, and whether a
 * multivalued field's values are appended, replaced or cleared. Values are kept in invariant form,
 * and the Value property converts them to and from local form using Field.FieldType, so Field must
 * be set before Value is read or written. ReadXml accepts a legacy "Field" element with attributes
 * as well as the current "FieldValue" element with child elements, while WriteXml writes only the
 * current layout. ToAssignFieldActivityData turns the assignment into activity data, and
 * FieldValueSummaryAttribute uses GetSummary to build a one-line description.
 * ConditionSummaryAttribute formats the summary of a composite condition.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A field together with the values to assign to it.
    /// </summary>

    [FieldValueSummary]
    public class FieldValue : ILfSerializable, ICloneable, IEquatable<FieldValue>
    {
        /// <summary>
        /// The Old* names are only checked when reading, to recognize the legacy layout; WriteXml
        /// never emits them.
        /// </summary>
        public const string OldXmlElementName = "Field";
        public const string OldXmlElementRegex = "Regex";
        public const string OldXmlAttributeFlags = "Flags";
        public const string XmlAttributeField = "Name";
        public const string XmlAttributeType = "Type";
        public const string XmlElementValues = "Values";
        public const string XmlElementValue = "Value";
        public const string XmlElementName = "FieldValue";
        public const string XmlElementAppend = "Append";
        public const string XmlElementMultivalueHandling = "MultivalueHandling";

        /// <summary>
        /// Child elements of the current layout, which WriteXml writes and ReadXml expects in this
        /// order: Field, Type, Multivalued, then MultivalueHandling or Append, then Values.
        /// </summary>
        public const string XmlElementField = "Field";
        public const string XmlElementFieldType = "Type";
        public const string XmlElementMultivalued = "Multivalued";

        private FieldDefinition field;
        /// <summary>
        /// Holds the values in invariant form; null means no values were assigned, which
        /// InvariantValue reports as an empty array.
        /// </summary>
        private string[] value;

        private MultivalueFieldHandling multivalueHandling;

        public FieldValue() { }

        public FieldValue(FieldDefinition field, string[] value, bool append)
        {
            // Field is assigned first because the Value setter reads Field.FieldType to convert
            // the data.
            this.Field = field;
            this.Value = value;
            // Example: append true gives Append whatever the values are; append false with a null
            // array gives Clear; append false with any array, even an empty one, gives Replace.
            this.MultivalueHandling = append ? MultivalueFieldHandling.Append : (value == null ? MultivalueFieldHandling.Clear : MultivalueFieldHandling.Replace);
        }

        public FieldValue(FieldDefinition field, string[] value, MultivalueFieldHandling multivalueHandling)
        {
            this.Field = field;
            this.Value = value;
            this.MultivalueHandling = multivalueHandling;
        }

        public FieldDefinition Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Get local data taking field type into account
        /// </summary>
        public string[] Value
        {
            // Converts the stored invariant data to local form on every read, so callers get a
            // freshly converted array and Field must not be null.
            get { return AssignFieldActivityData.GetLocalData(this.value, Field.FieldType); }
            set { this.value = AssignFieldActivityData.GetInvariantData(value, Field.FieldType); }
        }

        /// <summary>
        /// Returns internally stored value or an empty array if no value is stored
        /// </summary>
        public string[] InvariantValue
        {
            get
            {
                if (value == null)
                {
                    // A new empty array instead of null lets WriteValuesToXml and other callers
                    // loop without a null check.
                    return new string[] { };
                }
                return value;
            }
            set
            {
                // Stores the array as given, with no conversion, because XML and other invariant
                // sources already hold invariant data.
                this.value = value;
            }
        }

        public MultivalueFieldHandling MultivalueHandling
        {
            get { return multivalueHandling; }
            set { multivalueHandling = value; }
        }

        public static string GetSummary(FieldValue field)
        {
            // Clear gives an empty summary even when values are stored, so the summary attribute
            // can choose its own wording for clearing.
            if (field.Value == null || field.Value.Length == 0 || field.MultivalueHandling == MultivalueFieldHandling.Clear)
                return string.Empty;

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < field.Value.Length; i++)
            {
                // Example: values "A" and "B" give "A, B".
                if (i > 0)
                    result.Append(", ");

                string rawValue = field.Value[i];

                // binary field values are stored as base 64 strings; show byte counts instead.
                if (field.Field.FieldType == FieldType.Binary)
                {
                    // A malformed base-64 value throws FormatException here; for example a
                    // four-character unpadded string decodes to 3 bytes, and the summary shows
                    // that count through the binary format resource.
                    byte[] rawBytes = Convert.FromBase64String(rawValue);
                    result.AppendFormat(Summaries.AssignTemplateActivity_Summary_BinaryFormat, rawBytes.Length);
                }
                else
                {
                    result.Append(rawValue);
                }
            }
            return result.ToString();
        }

        public AssignFieldActivityData ToAssignFieldActivityData()
        {
            AssignFieldActivityData activityData = new AssignFieldActivityData();
            activityData.Field = this.Field.Name;
            activityData.FieldType = this.Field.FieldType;
            activityData.IsMultiValuedField = this.Field.IsMultivalued;

            // Only a multivalued field with Clear sends null data; a single-valued field with
            // Clear still passes its converted values, and Append is true only for the Append
            // handling.
            bool clearMultivaluedField = this.Field.IsMultivalued && this.MultivalueHandling == MultivalueFieldHandling.Clear;
            activityData.Data = clearMultivaluedField ? null : Value;
            activityData.Append = this.MultivalueHandling == MultivalueFieldHandling.Append;

            return activityData;
        }

        /// <summary>
        /// Gets a copy of this object.
        /// </summary>
        public FieldValue Clone()
        {
            FieldValue clone = new FieldValue();
            // The field is cloned before the values are assigned because the Value setter depends
            // on clone.Field; the values go through the local getter and the invariant setter into
            // a new array.
            clone.Field = this.Field.Clone();
            clone.Value = new List<string>(this.Value).ToArray();
            clone.MultivalueHandling = this.MultivalueHandling;
            return clone;
        }

        #region ICloneable Members
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ISerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The element name decides the layout: legacy "Field" with attributes, current
            // "FieldValue" with child elements, or an unexpected-element error.
            if (reader.Name == OldXmlElementName)
            {
                string fieldName = reader.GetAttribute(XmlAttributeField);
                Field = new FieldDefinition(fieldName);
                Field.FieldType = XmlUtility.GetAttributeAsEnum<FieldType>(reader, FieldValue.XmlAttributeType);
                AssignFieldActivityFlags flags = XmlUtility.GetAttributeAsEnum<AssignFieldActivityFlags>(reader, FieldValue.OldXmlAttributeFlags);

                // older data uses "Flags" instead of "MultivalueHandling"
                this.MultivalueHandling = flags.HasFlag(AssignFieldActivityFlags.Append) && flags.HasFlag(AssignFieldActivityFlags.MultiValued) ? MultivalueFieldHandling.Append : MultivalueFieldHandling.Replace;

                this.Field.IsMultivalued = flags.HasFlag(AssignFieldActivityFlags.MultiValued);

                // Moves past the start element; a legacy Regex element, if present, is read and
                // its content discarded.
                reader.Read();
                if (reader.Name == OldXmlElementRegex)
                {
                    reader.ReadElementContentAsString();
                }
                // Stored through InvariantValue because XML holds invariant data; if no Values
                // element follows, the stored value is null.
                InvariantValue = ReadValuesFromXml(reader);
                reader.ReadEndElement();
            }
            else if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement(XmlElementName);

                string fieldName = reader.ReadElementString(XmlElementField);
                this.Field = new FieldDefinition(fieldName);
                // These reads expect the child elements in exactly the order WriteXml writes them.
                this.Field.FieldType = XmlUtility.ReadElementContentAsEnum<FieldType>(reader, XmlElementFieldType);
                this.Field.IsMultivalued = reader.ReadElementContentAsBoolean(XmlElementMultivalued, string.Empty);

                // "Append" is still accepted; it has the same semantics as "MultivalueHandling" = append
                if (reader.IsStartElement(XmlElementAppend))
                {
                    // Older data in the current layout can still carry Append: true maps to Append
                    // and false to Replace, never to Clear.
                    bool append = reader.ReadElementContentAsBoolean(XmlElementAppend, string.Empty);
                    this.MultivalueHandling = append ? MultivalueFieldHandling.Append : MultivalueFieldHandling.Replace;
                }
                else
                {
                    // Append is passed to the enum reader as the default handling.
                    this.MultivalueHandling = XmlUtility.ReadElementContentAsEnum(reader, XmlElementMultivalueHandling, MultivalueFieldHandling.Append);
                }

                this.InvariantValue = ReadValuesFromXml(reader);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Only the current layout is written, so a legacy element that is read and then
            // written back comes out as a FieldValue element; the handling is written as its enum
            // name.
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString(XmlElementField, Field.Name);
            XmlUtility.WriteElementString(writer, XmlElementFieldType, Field.FieldType);
            XmlUtility.WriteElementString(writer, XmlElementMultivalued, Field.IsMultivalued);
            writer.WriteElementString(XmlElementMultivalueHandling, MultivalueHandling.ToString());
            // Uses InvariantValue, so a field without values is written as an empty Values
            // element.
            WriteValuesToXml(writer, InvariantValue);

            writer.WriteEndElement();
        }

        private string[] ReadValuesFromXml(XmlReader reader)
        {
            // Returns null when the reader is not on a Values element, so a missing element (null)
            // is told apart from an empty one (empty array).
            if (reader.Name == XmlElementValues)
            {
                List<string> values = new List<string>();
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    // Each ReadElementContentAsString call reads one Value element and moves past
                    // it; the loop ends when the reader reaches the Values end tag or runs out of
                    // input.
                    do
                    {
                        values.Add(reader.ReadElementContentAsString());
                    }
                    while (reader.Name != XmlElementValues && reader.NodeType != System.Xml.XmlNodeType.None);
                    reader.ReadEndElement();
                }
                else
                {
                    // A self-closing Values element has no end tag to read, so a single Read moves
                    // past it and an empty array is returned.
                    reader.Read();
                }
                return values.ToArray();
            }
            return null;
        }

        private void WriteValuesToXml(XmlWriter writer, string[] values)
        {
            writer.WriteStartElement(XmlElementValues);
            foreach (string value in values)
            {
                writer.WriteElementString(XmlElementValue, value);
            }
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Clear means the field's values are removed; GetSummary, the summary attribute and
        /// ToAssignFieldActivityData each handle it separately.
        /// </summary>
        public enum MultivalueFieldHandling
        {
            // these values are serialized as strings, not as their underlying int
            Append,
            Replace,
            Clear
        }

        #region IEquatable<FieldValue> Members

        /// <summary>
        /// compares field by name, values, and multivalue handling
        /// </summary>
        public bool Equals(FieldValue other)
        {
            // Reference equality returns true at once, including when both refer to the same
            // instance.
            if (this == other)
            {
                return true;
            }

            if (other == null || other.Field == null) { return false; }

            // Fields count as the same if they are the same object or share a name; field type and
            // the multivalued flag are not compared.
            bool sameField =
                (this.Field == other.Field) ||
                (this.Field.Name == other.Field.Name);

            bool sameValue;
            // Values are compared in converted local form: both null is equal, exactly one null is
            // unequal, and otherwise the comparison goes to HasSameContents.
            if (this.Value == null && other.Value == null)
            {
                sameValue = true;
            }
            else if (this.Value == null || other.Value == null)
            {
                sameValue = false;
            }
            else if (this.Value == other.Value)
            {
                sameValue = true;
            }
            else
            {
                sameValue = this.Value.HasSameContents(other.Value, true);
            }

            // Handling is compared only when this field is multivalued; for single-valued fields a
            // difference in handling still counts as equal.
            bool sameMultivalueHandling = (!this.Field.IsMultivalued || this.MultivalueHandling == other.MultivalueHandling);

            return sameField && sameValue && sameMultivalueHandling;
        }

        #endregion
    }

    public class FieldValueSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Chooses the wording from the multivalued flag and the handling. Example: a
            // multivalued field with Replace and no values gives the no-change text, while a
            // single-valued field with no values gives the clear-field text.
            FieldValue field = context.Value as FieldValue;
            if (field != null)
            {
                string rhsValue = FieldValue.GetSummary(field);
                if (field.Field.IsMultivalued)
                {
                    if (field.MultivalueHandling == FieldValue.MultivalueFieldHandling.Clear)
                    {
                        return string.Format(Summaries.ClearValuesFormat, field.Field.Name);
                    }
                    else if (string.IsNullOrEmpty(rhsValue))
                    {
                        return string.Format(Summaries.NoChangeInValueFormat, field.Field.Name);
                    }
                    else if (field.MultivalueHandling == FieldValue.MultivalueFieldHandling.Append)
                    {
                        return string.Format(Summaries.AppendValueFormat, field.Field.Name, rhsValue); // e.g. "Field Name", "A", "B" -> Append "A", "B" to the Field Name 
                    }
                    else
                    {
                        return string.Format(Summaries.AssignValueFormat, field.Field.Name, rhsValue);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(rhsValue))
                    {
                        return string.Format(Summaries.ClearValueFormat, field.Field.Name); // e.g. "Author", "" -> Clear the Author field
                    }
                    else
                    {
                        return string.Format(Summaries.AssignValueFormat, field.Field.Name, rhsValue); // e.g. "Author", "John" -> Assign "John" to the Author field
                    }
                }
            }
            // Any context value that is not a FieldValue, including null, gives an empty summary.
            return string.Empty;
        }
    }

    /// <summary>
    /// Format may be a template containing {0}, or a plain label that is placed on a line above the
    /// condition summary.
    /// </summary>
    public class ConditionSummaryAttribute : SummaryGenerationAttribute
    {
        public virtual string Format { get; set; }

        public virtual string NullConditionSummary { get; set; }

        public override string GetSummary(ActivitySummaryContext context)
        {
            var composite = context.Value as CompositeConditionEx;
            if (composite != null)
            {
                // The activity supplies the condition summary and also serves as its service
                // provider when it implements IServiceProvider.
                string summary = ActivityConditionUtil.GetSummary(context.Activity, composite, context.Activity as IServiceProvider);
                if (string.IsNullOrEmpty(Format))
                {
                    return summary;
                }

                // Example: Format "When {0}" gives "When " plus the summary; Format "Conditions"
                // gives "Conditions:", a CRLF line break, and then the summary.
                if (Format.Contains("{0}"))
                {
                    return string.Format(Format, summary);
                }
                else
                {
                    return string.Format("{0}:\r\n{1}", Format, summary);
                }
            }
            // If the value is not a CompositeConditionEx, NullConditionSummary is returned, or an
            // empty string when it is unset.
            if (string.IsNullOrEmpty(NullConditionSummary))
            {
                return string.Empty;
            }

            return NullConditionSummary;
        }
    }
}
