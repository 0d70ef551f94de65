/*
 * Holds the value a workflow assigns to one SharePoint column: the column name, its type, value
 * flags and a string array of values. The values are stored in invariant-culture form and
 * converted to and from the current culture through the Data property according to FieldType.
 * WriteXml emits a Field element with Type, Name and Flags attributes and a Values child holding
 * one Value per entry, and ReadXml reads that shape back. Clone copies the value array so that
 * copies do not share it.
 */
namespace Obnevio.Workflow.Activities.SharePoint
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities.SharePoint.Server;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Stores field data for use in a list item in SharePoint.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class SharePointFieldActivityData : ILfSerializable, ICloneable
    {
        /// <summary>
        /// The XML element in which this data is saved.
        /// </summary>
        public const string XmlElementName = "Field";

        /// <summary>
        /// The XML attribute in which this data's Name value is saved.
        /// </summary>
        public const string XmlAttributeName = "Name";

        /// <summary>
        /// The XML attribute in which this data's Flags value is saved.
        /// </summary>
        public const string XmlAttributeFlags = "Flags";

        /// <summary>
        /// The XML element in which this data's values are saved.
        /// </summary>
        public const string XmlElementValues = "Values";

        /// <summary>
        /// The XML element in which each of this data's values are saved.
        /// </summary>
        public const string XmlElementValue = "Value";

        /// <summary>
        /// The XML attribute in which this data's field type is saved.
        /// </summary>
        public const string XmlAttributeType = "Type";

        private string name;
        private SharePointFieldValueFlags flags;
        private SharePointColumnType fieldType;
        /// <summary>
        /// The constructor replaces this empty array with null, so the stored array may be null;
        /// the InvariantData getter and WriteXml both treat null as no values.
        /// </summary>
        private string[] fieldData = new string[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="SharePointFieldActivityData"/> class.
        /// </summary>
        public SharePointFieldActivityData()
        {
            this.fieldType = SharePointColumnType.Text;
            this.name = string.Empty;
            this.fieldData = null;
            this.flags = SharePointFieldValueFlags.None;
        }

        /// <summary>
        /// Gets or sets the name of this field.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        public SharePointColumnType FieldType
        {
            get { return this.fieldType; }
            set { this.fieldType = value; }
        }

        /// <summary>
        /// Gets or sets the field data.
        /// </summary>
        [PrimitiveSerializationVisbility(false)]
        public virtual string[] Data
        {
            // The getter converts the stored invariant strings to the current culture on every
            // read, using the current FieldType.
            get { return GetLocalData(this.fieldData, this.FieldType); }
            // The setter converts with the FieldType in effect at that moment, so FieldType must
            // be set before Data. Changing the type afterwards changes how the stored strings are
            // interpreted on the next read.
            set { this.fieldData = GetInvariantData(value, this.FieldType); }
        }

        /// <summary>
        /// Gets or sets the invariant field data.
        /// </summary>
        public string[] InvariantData
        {
            get
            {
                // A null store is reported as an empty array. The setter below stores its value as
                // given, with no culture conversion and no null replacement.
                if (this.fieldData == null)
                    return new string[0];
                return this.fieldData;
            }

            set
            {
                this.fieldData = value;
            }
        }

        /// <summary>
        /// Gets or sets the field's flags.
        /// </summary>
        public SharePointFieldValueFlags Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the field type is supported.
        /// </summary>
        public bool IsSupportedType
        {
            get
            {
                // The cases list the column types that are treated as supported; Unknown,
                // WorkflowStatus and every type not listed report false.
                switch (this.fieldType)
                {
                    case SharePointColumnType.AllDayEvent:
                    case SharePointColumnType.Boolean:
                    case SharePointColumnType.Choice:
                    case SharePointColumnType.CrossProjectLink:
                    case SharePointColumnType.Currency:
                    case SharePointColumnType.DateTime:
                    case SharePointColumnType.File:
                    case SharePointColumnType.Guid:
                    case SharePointColumnType.Integer:
                    case SharePointColumnType.MultiChoice:
                    case SharePointColumnType.Note:
                    case SharePointColumnType.Number:
                    case SharePointColumnType.Text:
                    case SharePointColumnType.Url:
                    case SharePointColumnType.User:
                    case SharePointColumnType.UserMulti:
                        return true;

                    case SharePointColumnType.Unknown:
                    case SharePointColumnType.WorkflowStatus:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// See if the field has a given flag.
        /// </summary>
        /// <param name="flag">The specified flag.</param>
        /// <returns>Returns true if the flag is set; Returns false if not.</returns>
        public bool HasFlag(SharePointFieldValueFlags flag)
        {
            // All bits of the argument must be present. For example, with flags A|B, HasFlag(A) is
            // true and HasFlag(A|C) is false; HasFlag(None) is always true because masking with
            // zero gives zero.
            return (this.flags & flag) == flag;
        }

        /// <summary>
        /// Set the specified flag for the property.
        /// </summary>
        /// <param name="flag">The specified flag to set.</param>
        /// <param name="isSet">true to set the flag; false to clear the flag.</param>
        public void SetFlag(SharePointFieldValueFlags flag, bool isSet)
        {
            if (isSet)
            {
                this.flags = this.flags | flag;
            }
            else
            {
                // The mask ~flag clears only the given bits and leaves every other bit as it was.
                this.flags = this.flags & ~flag;
            }
        }

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on a Field start element; any other element raises the
            // unexpected-element error instead of being skipped.
            if (reader.Name == XmlElementName)
            {
                this.name = reader.GetAttribute(XmlAttributeName);
                // The attributes are read before reader.Read moves off the Field element, because
                // they are only reachable while the reader sits on it.
                this.flags = (SharePointFieldValueFlags)XmlUtility.GetAttributeAsEnum<SharePointFieldValueFlags>(reader, XmlAttributeFlags);
                this.fieldType = (SharePointColumnType)XmlUtility.GetAttributeAsEnum<SharePointColumnType>(reader, XmlAttributeType);

                // This call moves to the next node. When that node is not Values, fieldData keeps
                // its earlier value, which is null on a new instance.
                reader.Read();
                if (reader.Name == XmlElementValues)
                {
                    List<string> values = new List<string>();
                    // IsEmptyElement must be captured before Read moves on. An empty Values
                    // element, as WriteXml produces for no data, yields an empty array and has no
                    // end tag to consume.
                    bool isEmptyElement = reader.IsEmptyElement;
                    reader.Read(); // move to the first Value element
                    if (!isEmptyElement)
                    {
                        do
                        {
                            // ReadElementContentAsString returns one Value's text and moves past
                            // its end tag. The loop stops at the closing Values tag or at the end
                            // of input.
                            values.Add(reader.ReadElementContentAsString());
                        }
                        while ((reader.Name != XmlElementValues) && (reader.NodeType != XmlNodeType.None));
                        reader.ReadEndElement();
                    }
                    // After a successful read the values form a new array; a Values element
                    // without children gives an empty array rather than null.
                    this.fieldData = values.ToArray();
                }
                // This call consumes the closing Field tag, so the reader ends positioned after
                // this element for the caller.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The attribute and element names match the ones ReadXml expects, so output from this
            // method can be read back by it.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeType, this.fieldType);
            writer.WriteAttributeString(XmlAttributeName, this.name);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, this.flags);
            // A Values element is always written, even when fieldData is null, so data that starts
            // as null reads back as an empty array.
            writer.WriteStartElement(XmlElementValues);
            if (this.fieldData != null)
            {
                foreach (string value in this.fieldData)
                {
                    writer.WriteElementString(XmlElementValue, value);
                }
            }
            writer.WriteEndElement(); // values
            writer.WriteEndElement(); // field value data
        }

        /// <summary>
        /// Transform invariant data to local (current culture) data.
        /// </summary>
        /// <param name="invariantData">The invariant data.</param>
        /// <param name="fieldType">The type of the field.</param>
        public static string[] GetLocalData(string[] invariantData, SharePointColumnType fieldType)
        {
            // Each input string produces exactly one output string in the same position, and a
            // null input yields an empty array.
            List<string> localData = new List<string>();
            if (invariantData != null)
            {
                foreach (string data in invariantData)
                {
                    switch (fieldType)
                    {
                        // DateTime values first go through CurrentCultureDateTime. If that fails,
                        // they are parsed as invariant UTC and shown as local short date-time.
                        // Text that parses neither way is passed through unchanged.
                        case SharePointColumnType.DateTime:
                            CurrentCultureDateTime date = new CurrentCultureDateTime(data, true, true);
                            if (date.ConversionSuccessful)
                            {
                                localData.Add(date.LocalValue);
                            }
                            else
                            {
                                DateTime tempDate;
                                // AssumeUniversal treats a value without a zone as UTC, and
                                // ToLocalTime shifts it to the machine's time zone before
                                // formatting.
                                if (DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out tempDate))
                                {
                                    tempDate = tempDate.ToLocalTime();
                                    localData.Add(CommonWorkflowSR.Convert.GetShortDateTimeString(tempDate));
                                }
                                else
                                {
                                    localData.Add(data);
                                }
                            }

                            break;

                        // Integer values try CurrentCultureDecimal first, then a long parse with
                        // invariant rules. NumberStyles.Any allows signs, separators and currency
                        // symbols during that parse.
                        case SharePointColumnType.Integer:
                            CurrentCultureDecimal longValue = new CurrentCultureDecimal(data);
                            if (longValue.ConversionSuccessful)
                            {
                                localData.Add(longValue.LocalValue);
                            }
                            else
                            {
                                long lvalue;
                                if (long.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out lvalue))
                                {
                                    // The long is re-rendered in current-culture form; text that
                                    // is not a valid long in invariant form stays as it is.
                                    localData.Add(lvalue.ToString(CultureInfo.CurrentCulture));
                                }
                                else
                                {
                                    localData.Add(data);
                                }
                            }

                            break;

                        // Number values follow the same path with decimal. For example, if the
                        // fallback handles "1234.5", a de-DE current culture renders it as
                        // "1234,5".
                        case SharePointColumnType.Number:
                            CurrentCultureDecimal decimalValue = new CurrentCultureDecimal(data);
                            if (decimalValue.ConversionSuccessful)
                            {
                                localData.Add(decimalValue.LocalValue);
                            }
                            else
                            {
                                decimal dvalue;
                                if (decimal.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out dvalue))
                                {
                                    localData.Add(dvalue.ToString(CultureInfo.CurrentCulture));
                                }
                                else
                                {
                                    localData.Add(data);
                                }
                            }

                            break;

                        default:
                            {
                                localData.Add(data);
                                break;
                            }
                    }
                }
            }

            // Any other column type is copied through unchanged.
            return localData.ToArray();
        }

        /// <summary>
        /// Transform local (current culture) data to invariant data.
        /// </summary>
        /// <param name="localData">The local data.</param>
        /// <param name="fieldType">The type of the field.</param>
        public static string[] GetInvariantData(string[] localData, SharePointColumnType fieldType)
        {
            // This is the reverse of GetLocalData: each entry becomes one invariant string, and a
            // null input yields an empty array.
            List<string> invariantData = new List<string>();
            if (localData != null)
            {
                foreach (string data in localData)
                {
                    switch (fieldType)
                    {
                        case SharePointColumnType.DateTime:
                            string dataToParse = data;
                            // A trailing "Z" is removed before parsing, so UTC-marked text is
                            // parsed as if it had no zone marker. Only the unparsed fallback below
                            // keeps the original text with its "Z".
                            if (dataToParse != null && dataToParse.EndsWith("Z")) // allow Zulu time
                            {
                                dataToParse = data.Substring(0, data.Length - 1);
                            }

                            InvariantCultureDateTime date = new InvariantCultureDateTime(dataToParse, true, true, false);
                            if (date.ConversionSuccessful)
                            {
                                invariantData.Add(date.InvariantValue);
                            }
                            else
                            {
                                DateTime tempDate;
                                // The fallback reads current-culture text as local time, converts
                                // it to UTC, and writes it with invariant formatting.
                                if (DateTime.TryParse(dataToParse, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out tempDate))
                                {
                                    tempDate = tempDate.ToUniversalTime();
                                    invariantData.Add(tempDate.ToString(CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    invariantData.Add(data);
                                }
                            }

                            break;

                        // Integer and Number values try InvariantCultureDecimal first, then a
                        // current-culture long or decimal parse written back in invariant form.
                        // Unparsable text is stored as given.
                        case SharePointColumnType.Integer:
                            InvariantCultureDecimal longValue = new InvariantCultureDecimal(data);
                            if (longValue.ConversionSuccessful)
                            {
                                invariantData.Add(longValue.InvariantValue);
                            }
                            else
                            {
                                long lvalue;
                                if (long.TryParse(data, NumberStyles.Any, CultureInfo.CurrentCulture, out lvalue))
                                {
                                    invariantData.Add(lvalue.ToString(CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    invariantData.Add(data);
                                }
                            }

                            break;

                        case SharePointColumnType.Number:
                            InvariantCultureDecimal decimalValue = new InvariantCultureDecimal(data);
                            if (decimalValue.ConversionSuccessful)
                            {
                                invariantData.Add(decimalValue.InvariantValue);
                            }
                            else
                            {
                                decimal dvalue;
                                if (decimal.TryParse(data, NumberStyles.Any, CultureInfo.CurrentCulture, out dvalue))
                                {
                                    invariantData.Add(dvalue.ToString(CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    invariantData.Add(data);
                                }
                            }

                            break;

                        default:
                            invariantData.Add(data);
                            break;
                    }
                }
            }

            return invariantData.ToArray();
        }

        /// <summary>
        /// Creates a copy of this object instance.
        /// </summary>
        /// <returns>A new SharePointFieldActivityData instance.</returns>
        public SharePointFieldActivityData Clone()
        {
            // MemberwiseClone copies name, flags and type; strings are immutable, so only the
            // value array needs its own copy.
            SharePointFieldActivityData newInstance = (SharePointFieldActivityData)this.MemberwiseClone();
            // Only a non-empty array is copied. A null or zero-length array reference is shared
            // with the clone, and because it has no elements there is nothing in it to change.
            if ((this.fieldData != null) && (this.fieldData.Length > 0))
            {
                newInstance.fieldData = new string[this.fieldData.Length];
                this.fieldData.CopyTo(newInstance.fieldData, 0);
            }

            return newInstance;
        }

        /// <summary>
        /// Creates a copy of this object instance.
        /// </summary>
        /// <returns>
        /// Implements ICloneable.Clone().
        /// </returns>
        object ICloneable.Clone()
        {
            // The interface version returns the typed Clone result, so both paths produce the same
            // copy.
            return this.Clone();
        }
    }
}
