using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// One list field's name, type, flags and values as used in the designer. Values are stored in
    /// invariant form and localized on read through Data.
    /// </summary>
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [SharePointFieldProxyData.FieldSummaryAttribute]
    [Serializable]
    public class SharePointFieldProxyData : ILfSerializable, ICloneable
    {
        #region XML serialization names
        public const string XmlElementName = "Field";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeFlags = "Flags";

        public const string XmlElementValues = "Values";
        public const string XmlElementValue = "Value";

        public const string XmlAttributeType = "Type";
        public const string XmlElementChoices = "Choices";
        public const string XmlElementChoice = "Choice";

        public const string XmlAttributeFieldSize = "FieldSize";

        public const string XmlAttributeDisplayName = "DisplayName";
        public const string XmlAttributeId = "Id";
        #endregion

        #region Constructors
        public SharePointFieldProxyData()
        {
            // The constructor sets Text, but ReadXml falls back to Unknown when the Type attribute
            // is missing.
            this.fieldType = SharePointColumnType.Text;
            this.name = string.Empty;
            // This overrides the empty-array initializer, so a new instance starts with null data.
            // InvariantData then returns an empty array, while Data passes null on to
            // GetLocalData.
            this.fieldData = null;
            this.flags = SharePointFieldValueFlags.None;
        }
        #endregion

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is multi line.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is multi line; otherwise, <c>false</c>.
        /// </value>
        public bool IsMultiLine
        {
            get
            {
                // Only the Note column type counts as multi-line.
                return this.FieldType == SharePointColumnType.Note;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="SharePointFieldProxyData"/> is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if required; otherwise, <c>false</c>.
        /// </value>
        public bool Required
        {
            get
            {
                return this.HasFlag(SharePointFieldValueFlags.Required);
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }

            set
            {
                this.displayName = value;
            }
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the field.
        /// </summary>
        /// <value>
        /// The type of the field.
        /// </value>
        public SharePointColumnType FieldType
        {
            get
            {
                return this.fieldType;
            }

            set
            {
                this.fieldType = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is percentage.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is percentage; otherwise, <c>false</c>.
        /// </value>
        public bool IsPercentage
        {
            get
            {
                return this.HasFlag(SharePointFieldValueFlags.Percentage);
            }
        }

        /// <summary>
        /// The field initializer sets 65535 (UInt16.MaxValue), but ReadXml uses int.MaxValue when
        /// the attribute is missing, so the two defaults differ.
        /// </summary>
        public int FieldSize
        {
            get
            {
                return this.fieldSize;
            }

            set
            {
                this.fieldSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        [PrimitiveSerializationVisbility(false)]
        public virtual string[] Data
        {
            get
            {
                // Converted on every get. The caller receives a localized copy, not the stored
                // array.
                return GetLocalData(this.fieldData, this.FieldType);
            }

            set
            {
                // The field type must be set before Data, because the conversion depends on it.
                this.fieldData = GetInvariantData(value, this.FieldType);
            }
        }

        public string[] InvariantData
        {
            get
            {
                if (this.fieldData == null)
                {
                    // A fresh empty array, so callers never see null here. A non-null stored array
                    // is returned directly, not copied.
                    return new string[0];
                }

                return this.fieldData;
            }

            set
            {
                this.fieldData = value;
            }
        }

        /// <summary>
        /// Gets or sets the flags.
        /// </summary>
        /// <value>
        /// The flags.
        /// </value>
        public SharePointFieldValueFlags Flags
        {
            get
            {
                return this.flags;
            }

            set
            {
                this.flags = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multi valued field.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is multi valued field; otherwise, <c>false</c>.
        /// </value>
        public bool IsMultiValuedField
        {
            get
            {
                return this.HasFlag(SharePointFieldValueFlags.MultiValued);
            }

            set
            {
                SetFlag(SharePointFieldValueFlags.MultiValued, value);
            }
        }

        /// <summary>
        /// Gets or sets the choices.
        /// </summary>
        /// <value>
        /// The choices.
        /// </value>
        public ReadOnlyCollection<string> Choices
        {
            get
            {
                return this.choices;
            }

            set
            {
                this.choices = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this proxy data object is of a supported type.
        /// </summary>
        /// <value>
        /// <c>true</c> if this data object is of a supported type; otherwise, <c>false</c>.
        /// </value>
        public bool IsSupportedType
        {
            get
            {
                return SharePointConnector.IsSupportedColumnType(this.fieldType);
            }
        }

        /// <summary>
        /// Determines whether the specified flag is set.
        /// </summary>
        /// <param name="flag">The flag.</param>
        public bool HasFlag(SharePointFieldValueFlags flag)
        {
            // All bits of flag must be set. Passing None always returns true.
            return (this.flags & flag) == flag;
        }

        /// <summary>
        /// Sets the flag.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <param name="isSet">if set to <c>true</c> the flag is set; otherwise it is cleared.</param>
        public void SetFlag(SharePointFieldValueFlags flag, bool isSet)
        {
            if (isSet)
            {
                this.flags |= flag;
            }
            else
            {
                this.flags &= ~flag;
            }
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The serialization version.</param>
        /// <param name="provider">An optional provider that allows other data to be read.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A missing Name or DisplayName or Id attribute leaves that member null, not
                // empty.
                this.name = reader.GetAttribute(XmlAttributeName);
                this.flags = XmlUtility.GetAttributeAsEnum<SharePointFieldValueFlags>(reader, XmlAttributeFlags, SharePointFieldValueFlags.None);
                this.fieldType = XmlUtility.GetAttributeAsEnum<SharePointColumnType>(reader, XmlAttributeType, SharePointColumnType.Unknown);

                this.displayName = reader.GetAttribute(XmlAttributeDisplayName);
                this.fieldSize = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeFieldSize, int.MaxValue);

                this.id = reader.GetAttribute(XmlAttributeId);

                // Moves past the Field start tag to the optional Choices element, which must come
                // before Values.
                reader.Read();
                if (reader.Name == XmlElementChoices)
                {
                    List<string> choicesList = new List<string>();
                    // The empty state must be captured before Read moves the reader past the
                    // element. An empty Choices element has no end tag to consume.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();

                    if (!isEmpty)
                    {
                        // Each call reads one Choice element. The loop stops at the closing
                        // Choices tag, or at end of input when the XML is truncated.
                        do
                        {
                            choicesList.Add(reader.ReadElementContentAsString());
                        }
                        while (reader.Name != XmlElementChoices && reader.NodeType != XmlNodeType.None);

                        reader.ReadEndElement();
                    }

                    this.choices = new ReadOnlyCollection<string>(choicesList);
                }

                if (reader.Name == XmlElementValues)
                {
                    List<string> valuesList = new List<string>();
                    bool isEmpty2 = reader.IsEmptyElement;
                    reader.Read();

                    if (!isEmpty2)
                    {
                        do
                        {
                            valuesList.Add(reader.ReadElementContentAsString());
                        }
                        while (reader.Name != XmlElementValues &&reader.NodeType != XmlNodeType.None);

                        reader.ReadEndElement();
                    }

                    // Replaces the stored data only when a Values element is present. Otherwise it
                    // keeps the value from before the read.
                    this.fieldData = valuesList.ToArray();
                }

                // Consumes the Field end tag. This assumes the Field element was not self-closing,
                // and WriteXml always writes child elements, so it never is.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">An optional provider that allows other data to be read.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeName, this.name);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, this.flags);
            XmlUtility.WriteAttributeString(writer, XmlAttributeType, this.fieldType);

            writer.WriteAttributeString(XmlAttributeDisplayName, this.displayName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFieldSize, this.fieldSize);
            writer.WriteAttributeString(XmlAttributeId, this.id);

            // The Choices and Values elements are always written, even when empty, matching the
            // order ReadXml expects.
            writer.WriteStartElement(XmlElementChoices);
            if (this.choices != null)
            {
                foreach (string choice in this.choices)
                {
                    writer.WriteElementString(XmlElementChoice, choice);
                }
            }

            writer.WriteEndElement();

            writer.WriteStartElement(XmlElementValues);
            if (this.fieldData != null)
            {
                foreach (string value in this.fieldData)
                {
                    writer.WriteElementString(XmlElementValue, value);
                }
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the local data for inputing data onto a list item.
        /// </summary>
        /// <param name="invariantData">The invariant data array to localize.</param>
        /// <param name="fieldType">The field type for the data.</param>
        public static string[] GetLocalData(string[] invariantData, SharePointColumnType fieldType)
        {
            return SharePointFieldActivityData.GetLocalData(invariantData, fieldType);
        }

        /// <summary>
        /// Gets the invariant data for assigning data to an activity.
        /// </summary>
        /// <param name="localData">The localized data array.</param>
        /// <param name="fieldType">The field type for the data.</param>
        public static string[] GetInvariantData(string[] localData, SharePointColumnType fieldType)
        {
            return SharePointFieldActivityData.GetInvariantData(localData, fieldType);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public SharePointFieldProxyData Clone()
        {
            SharePointFieldProxyData result = (SharePointFieldProxyData)this.MemberwiseClone();

            // Copies the data array so the clone's values are independent. An empty array is left
            // shared. The choices collection is shared, which works because it is read-only.
            if (this.fieldData != null && this.fieldData.Length > 0)
            {
                result.fieldData = new string[this.fieldData.Length];
                this.fieldData.CopyTo(result.fieldData, 0);
            }

            return result;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public SharePointFieldActivityData GetActivityData()
        {
            // Carries only the type, flags, data and name. Display name, id, choices and size are
            // not passed to the runtime.
            return new SharePointFieldActivityData()
            {
                FieldType = this.FieldType,
                Flags = this.Flags,
                InvariantData = this.InvariantData,
                Name = this.Name,
            };
        }

        /// <summary>
        /// Compares identity and flags only. Field type, data and choices are ignored, and a null
        /// other throws.
        /// </summary>
        public bool Equals(SharePointFieldProxyData other)
        {
            if (this.DisplayName != other.DisplayName ||
                this.Flags != other.Flags ||
                this.Id != other.Id ||
                this.Name != other.Name)
                return false;
            return true;
        }


        private string name;
        private string displayName;
        private string id;
        private SharePointFieldValueFlags flags;
        private SharePointColumnType fieldType;
        private string[] fieldData = new string[0];
        private ReadOnlyCollection<string> choices = new ReadOnlyCollection<string>(new List<string>());
        private int fieldSize = UInt16.MaxValue;

        internal static bool IsEmpty(string[] values)
        {
            if (values != null)
            {
                foreach (string value in values)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the designer summary text. User values lose their "User:" or "Group:" prefix, for
        /// example "User:Ann" becomes "Ann". Date-only values are reformatted when they parse, and
        /// all values are joined with ", ".
        /// </summary>
        internal static string GetSummary(SharePointFieldProxyData fieldValue)
        {
            if (fieldValue.FieldType == SharePointColumnType.User || fieldValue.FieldType == SharePointColumnType.UserMulti)
            {
                List<string> users = new List<string>();
                foreach (string value in fieldValue.Data)
                {
                    string val = value;
                    if (val.StartsWith("User:"))
                    {
                        val = value.Substring(5);
                    }
                    else if (val.StartsWith("Group:"))
                    {
                        val = value.Substring(6);
                    }
                    users.Add(val);
                }

                return String.Join(", ", users);
            }
            else if (fieldValue.FieldType == SharePointColumnType.DateTime && fieldValue.HasFlag(SharePointFieldValueFlags.IsDate))
            {
                List<string> dates = new List<string>();
                foreach (string value in fieldValue.Data)
                {
                    DateTime dateTime;
                    if (DateTime.TryParse(value, out dateTime))
                    {
                        dates.Add(StringConvert.GetDateString(dateTime));
                    }
                    else
                    {
                        dates.Add(value);
                    }
                }

                return String.Join(", ", dates);
            }
            else
            {
                return String.Join(", ", fieldValue.Data);
            }
        }

        internal string GetTypeDisplayName()
        {
            // The base result is the enum's display name. The flag checks below refine it only for
            // matching type and flag pairs, with the first matching branch winning.
            string result = AttributeHelper.GetDisplayName(typeof(SharePointColumnType), FieldType);
            if (this.HasFlag(SharePointFieldValueFlags.Percentage) && this.FieldType == SharePointColumnType.Number)
            {
                result = CommonWorkflowStrings.Percentage;
            }
            else if (this.HasFlag(SharePointFieldValueFlags.FillInChoice))
            {
                if (this.FieldType == SharePointColumnType.Choice)
                {
                    result = CommonWorkflowStrings.FillInChoice;
                }
                else if (this.FieldType == SharePointColumnType.MultiChoice)
                {
                    result = CommonWorkflowStrings.FillInMultipleChoice;
                }
            }
            else if (this.HasFlag(SharePointFieldValueFlags.IsDate) && this.FieldType == SharePointColumnType.DateTime)
            {
                result = CommonWorkflowStrings.Date;
            }
            else if (this.HasFlag(SharePointFieldValueFlags.PeopleOnly))
            {
                if (this.FieldType == SharePointColumnType.User ||
                    this.FieldType == SharePointColumnType.UserMulti)
                {
                    result = CommonWorkflowStrings.Trustee;
                }
            }

            // Falls back to the enum name when the column type has no display-name attribute.
            if (result == null)
            {
                result = this.FieldType.ToString();
            }

            return result;
        }

        internal class FieldSummaryAttribute : SummaryGenerationAttribute
        {
            public override string GetSummary(ActivitySummaryContext context)
            {
                SharePointFieldProxyData field = (SharePointFieldProxyData)context.Value;
                string dataString = SharePointFieldProxyData.GetSummary(field);
                                   
                return string.Format(Summaries.AssignValueFormat, field.DisplayName, dataString);
            }
        }
    }
}
