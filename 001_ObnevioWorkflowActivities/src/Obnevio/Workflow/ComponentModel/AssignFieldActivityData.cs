using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using System.Globalization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Represents information about an assignment for a particular field. This is used in the
    /// <see cref="Obnevio.Workflow.Activities.AssignFieldActivity"/> activity for field assignment.
    /// </summary>
    [PrimitiveSerializable()]
    [MemberwiseSerializable()]
    [Serializable]
    public class AssignFieldActivityData : ILfSerializable, ICloneable
    {
        /// <summary>
        /// The name of the element that represents serialized information about a single
        /// field value paid.
        /// </summary>
        public const string XmlElementName = "Field";

        /// <summary>
        /// The name of the attribute that holds the name of the field
        /// ID for serialization.
        /// </summary>
        public const string XmlAttributeField = "Name";

        /// <summary>
        /// The name of the attribute that holds flags of the field
        /// ID for serialization.
        /// </summary>
        public const string XmlAttributeFlags = "Flags";

        /// <summary>
        /// The name of the element that hold a list of values for
        /// the field.
        /// </summary>
        public const string XmlElementValues = "Values";
                               
        /// <summary>
        /// The name of the element that holds the
        /// value for the field.
        /// </summary>
        public const string XmlElementValue = "Value";

        /// <summary>
        /// The name of the attribute that holds the type of the field.
        /// </summary>
        public const string XmlAttributeType = "Type";                  
       
        /// <summary>
        /// The field name is stored as given; the constructor starts it as an empty string rather
        /// than null.
        /// </summary>
        private string field;
        /// <summary>
        /// Values are always held in culture-neutral form. Data converts to and from the current
        /// culture on each access, while InvariantData exposes this array directly.
        /// </summary>
        private string[] fieldData;
        private AssignFieldActivityFlags flags;
        private FieldType fieldType;
        /// <summary>
        /// Runtime data is excluded from binary serialization and is not written by WriteXml, so it
        /// is empty again after a round trip. Clone shares the same list instance with the copy.
        /// </summary>
        [NonSerialized]
        private List<object> runtimeData;

        /// <summary>
        /// Constructor for AssignFieldActivityData.
        /// </summary>
        public AssignFieldActivityData()
        {
            // Alpha is the default type, so values assigned before FieldType is set are stored
            // without any culture conversion.
            this.fieldType = FieldType.Alpha;
            this.field = string.Empty;
            // Null means no values were assigned. InvariantData reports this as an empty array,
            // and WriteXml writes an empty Values element.
            this.fieldData = null;
            this.flags = AssignFieldActivityFlags.None;
        }

        /// <summary>
        /// Gets or sets runtime data associated with this object
        /// </summary>
        /// <value>
        /// The runtime data.
        /// </value>
        public List<object> RuntimeData
        {
            get { return this.runtimeData; }
            set { this.runtimeData = value; }
        }

        /// <summary>
        /// The name of the field.
        /// </summary>
        public string Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// The type of the field.
        /// </summary>
        public FieldType FieldType
        {
            get { return this.fieldType; }
            set { this.fieldType = value; }
        }

        /// <summary>
        /// The value of the field.
        /// </summary>
        [PrimitiveSerializationVisbility(false)]
        public virtual string[] Data
        {
            // Conversion depends on the current FieldType. If FieldType is changed after Data is
            // set, the stored invariant strings are reread under the new type.
            get { return GetLocalData(fieldData, FieldType); }
            // Set FieldType before assigning Data. The local-to-invariant conversion uses whatever
            // type is current at the moment of assignment.
            set { this.fieldData = GetInvariantData(value, FieldType); }
        }

        /// <summary>
        /// Gets or sets the invariant value of the field.
        /// </summary>
        public string[] InvariantData
        {
            get
            {
                if (fieldData == null)
                {
                    // A new empty array is returned each time, so callers never get null. Writing
                    // into that array does not change this object.
                    return new string[0];
                }
                // The internal array is returned without copying, so changes made by a caller
                // alter the stored values.
                return fieldData;
            }
            set
            {
                // The value is stored as given, with no conversion. Callers must already supply
                // culture-neutral strings, and null is allowed.
                fieldData = value;
            }
        }

        /// <summary>
        /// Various flags associated with field assignment.
        /// </summary>
        public AssignFieldActivityFlags Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        /// <summary>
        /// Gets or sets whether or not the field is a multi-valued field
        /// </summary>
        public bool IsMultiValuedField
        {
            get { return HasFlag(AssignFieldActivityFlags.MultiValued); }
            set { SetFlag(AssignFieldActivityFlags.MultiValued, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the field is a supplemental field.
        /// </summary>
        public bool IsSupplementalField
        {
            get { return HasFlag(AssignFieldActivityFlags.Supplemental); }
            set { SetFlag(AssignFieldActivityFlags.Supplemental, value); }
        }

        /// <summary>
        /// Gets or sets whether the field value will be appended
        /// </summary>
        public bool Append
        {
            get { return HasFlag(AssignFieldActivityFlags.Append); }
            set { SetFlag(AssignFieldActivityFlags.Append, value); }
        }

        /// <summary>
        /// Determines whether the specified flag is set.
        /// </summary>
        /// <param name="flag">The flag to check.</param>
        /// <returns>True if the flag is set; otherwise, false.</returns>
        public bool HasFlag(AssignFieldActivityFlags flag)
        {
            // All bits of the given flag must be set. For a combined mask, every member flag has
            // to be present for this to return true.
            return (this.flags & flag) == flag;
        }


        /// <summary>
        /// Sets or clears the specified flag.
        /// </summary>
        /// <param name="flag">The flag to change.</param>
        /// <param name="isSet">True to set the flag; false to clear it.</param>
        public void SetFlag(AssignFieldActivityFlags flag, bool isSet)
        {
            if (isSet)
            {
                this.flags = this.flags | flag;
            }
            else
            {
                // Only the given bits are cleared, and all other flags keep their values.
                this.flags = this.flags & ~flag;
            }
        }

        /// <summary>
        /// Initializes the current object's structure from an <see cref="XmlReader"/> object.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> object from which to initialize
        /// its structure.</param>
        /// <param name="version">The version of the object to initialize.</param>
        /// <param name="provider">A provider that can be used to resolve assemblies referenced within
        /// xml data during serialization or to create objects.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the Field start element. On any other element the
            // method throws instead of skipping.
            if (reader.Name == XmlElementName)
            {
                this.field = reader.GetAttribute(XmlAttributeField);
                // Attributes are read before the first Read call, because moving the reader off
                // the start element makes its attributes unavailable.
                this.flags = reader.GetAttributeAsEnum<AssignFieldActivityFlags>(XmlAttributeFlags);
                this.fieldType = reader.GetAttributeAsEnum<FieldType>(XmlAttributeType);
                // This moves the reader past the Field start tag to its first child. The child is
                // expected to be Values, or else the Field end tag.
                reader.Read();

                if (reader.Name == XmlElementValues)
                {
                    List<string> dataList = new List<string>();
                    // The empty-element flag must be captured before Read. After Read the reader
                    // sits on the next node and the flag no longer describes Values.
                    bool isEmpty = reader.IsEmptyElement;
                    // For an empty Values element this single Read is the whole element. Calling
                    // ReadEndElement on it would fail, so that call is skipped.
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Each call reads one Value element and moves past its end tag. The loop
                        // ends when the reader reaches the Values end tag or runs out of input.
                        do
                        {
                            dataList.Add(reader.ReadElementContentAsString());
                        }
                        while (reader.Name != XmlElementValues && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                    // A present but empty Values element gives a zero-length array, not null.
                    fieldData = dataList.ToArray();
                }
                // Consumes the Field end tag. Any elements other than Values inside Field are not
                // expected here.
                reader.ReadEndElement();
                return;
            }
            reader.ThrowUnexpectedElementError(XmlElementName);
        }

        /// <summary>
        /// Generates an <see cref="XmlWriter"/> containing this object's structure.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to generate from this object's structure.</param>
        /// <param name="provider">A provider that can be used to resolve assemblies referenced within
        /// xml data during serialization or to create objects.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {                                   
            writer.WriteStartElement(XmlElementName);
            // Type is written first, but ReadXml reads attributes by name, so attribute order does
            // not matter on read.
            writer.WriteAttributeString(XmlAttributeType, this.fieldType);
            writer.WriteAttributeString(XmlAttributeField, this.field);
            writer.WriteAttributeString(XmlAttributeFlags, this.flags);
            // Values is written even when there is no data. ReadXml then restores an empty array
            // rather than null.
            writer.WriteStartElement(XmlElementValues);
            if (this.fieldData != null)
            {
                foreach (string data in this.fieldData)
                {
                    // Values are written exactly as stored, in culture-neutral form.
                    writer.WriteElementString(XmlElementValue, data);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the localized values for the specified invariant data.
        /// </summary>
        /// <param name="invariantData">The invariant data.</param>
        /// <param name="fieldType">Type of the field.</param>
        /// <returns>The localized values.</returns>
        public static string[] GetLocalData(string[] invariantData, FieldType fieldType)
        {
            // Returns one output entry per input value, in the same order. A null input yields an
            // empty array, never null.
            List<string> localData = new List<string>();
            if (invariantData != null)
            {
                foreach (string value in invariantData)
                {
                    if (fieldType == FieldType.ShortDateTime)
                    {
                        // The first attempt uses the culture-aware date-and-time parser. The plain
                        // parse below runs only if that conversion fails.
                        CurrentCultureDateTime localDateTime = new CurrentCultureDateTime(value, true, true);
                        if (localDateTime.ConversionSuccessful)
                        {
                            localData.Add(localDateTime.LocalValue);
                        }
                        else
                        {
                            DateTime converted;
                            // The fallback treats the stored text as UTC and shows it in local
                            // time. This mirrors GetInvariantData, which assumes local time and
                            // converts to UTC.
                            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out converted))
                            {
                                converted = converted.ToLocalTime();
                                localData.Add(CommonWorkflowSR.Convert.GetShortDateTimeString(converted));
                            }
                            else
                            {
                                // Text that parses neither way, such as a token, is passed through
                                // unchanged rather than dropped.
                                localData.Add(value);
                            }
                        }
                    }
                    else if (fieldType == FieldType.Date)
                    {
                        // Only the date part is converted, and there is no fallback parse. Text
                        // that cannot be converted is kept as is.
                        CurrentCultureDateTime localDateTime = new CurrentCultureDateTime(value, true, false);
                        if (localDateTime.ConversionSuccessful)
                        {
                            localData.Add(localDateTime.LocalValue);
                        }
                        else
                        {
                            localData.Add(value);
                        }
                    }
                    else if (fieldType == FieldType.Time)
                    {
                        // Only the time part is converted, and there is no fallback parse.
                        CurrentCultureDateTime localDateTime = new CurrentCultureDateTime(value, false, true);
                        if (localDateTime.ConversionSuccessful)
                        {
                            localData.Add(localDateTime.LocalValue);
                        }
                        else
                        {
                            localData.Add(value);
                        }
                    }
                    else if (fieldType == FieldType.Decimal)
                    {
                        CurrentCultureDecimal localDecimal = new CurrentCultureDecimal(value);
                        if (localDecimal.ConversionSuccessful)
                        {
                            localData.Add(localDecimal.LocalValue);
                        }
                        else
                        {
                            decimal converted;
                            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out converted))
                            {
                                localData.Add(converted.ToString(CultureInfo.CurrentCulture));
                            }
                            else
                            {
                                localData.Add(value);
                            }
                        }
                    }
                    else if (fieldType == FieldType.Short || fieldType == FieldType.Long)
                    {
                        // Whole-number types go through the decimal converter first, and only then
                        // through a long parse. A value outside the long range is kept as its
                        // original text.
                        CurrentCultureDecimal localDecimal = new CurrentCultureDecimal(value);
                        if (localDecimal.ConversionSuccessful)
                        {
                            localData.Add(localDecimal.LocalValue);
                        }
                        else
                        {
                            long converted;
                            if (long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out converted))
                            {
                                localData.Add(converted.ToString(CultureInfo.CurrentCulture));
                            }
                            else
                            {
                                localData.Add(value);
                            }
                        }
                    }
                    else
                    {
                        // Other types, including Alpha and StringListing, need no culture
                        // conversion.
                        localData.Add(value);
                    }
                }
            }
            return localData.ToArray<string>();
        }

        /// <summary>
        /// Gets the locale independent (i.e. invariant) data for the specified localized value.
        /// </summary>
        /// <param name="localData">The local data.</param>
        /// <param name="fieldType">Type of the field.</param>
        /// <returns>The invariant values.</returns>
        public static string[] GetInvariantData(string[] localData, FieldType fieldType)
        {
            // This is the inverse of GetLocalData. The output keeps the length and order of the
            // input, and a null input gives an empty array.
            List<string> invariantData = new List<string>();
            if (localData != null)
            {
                foreach (string value in localData)
                {
                    //Attempt to convert the local string value to an invariant string value
                    if (fieldType == FieldType.ShortDateTime)
                    {
                        // The fourth argument, false, is passed for the date-and-time and time
                        // paths. The date path uses the three-argument form.
                        InvariantCultureDateTime invariantDateTime = new InvariantCultureDateTime(value, true, true, false);
                        if (invariantDateTime.ConversionSuccessful)
                        {
                            invariantData.Add(invariantDateTime.InvariantValue);
                        }
                        else
                        {
                            DateTime converted;
                            // The text is assumed to be in local time and is converted to UTC.
                            // This lets GetLocalData's fallback restore the same instant.
                            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out converted))
                            {
                                converted = converted.ToUniversalTime();
                                // Invariant-culture formatting keeps the stored text independent
                                // of the machine's regional settings.
                                invariantData.Add(converted.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                invariantData.Add(value);
                            }
                        }
                    }
                    else if (fieldType == FieldType.Date)
                    {
                        InvariantCultureDateTime invariantDateTime = new InvariantCultureDateTime(value, true, false);
                        if (invariantDateTime.ConversionSuccessful)
                        {
                            invariantData.Add(invariantDateTime.InvariantValue);
                        }
                        else
                        {
                            invariantData.Add(value);
                        }
                    }
                    else if (fieldType == FieldType.Time)
                    {
                        InvariantCultureDateTime invariantDateTime = new InvariantCultureDateTime(value, false, true, false);
                        if (invariantDateTime.ConversionSuccessful)
                        {
                            invariantData.Add(invariantDateTime.InvariantValue);
                        }
                        else
                        {
                            invariantData.Add(value);
                        }
                    }
                    else if (fieldType == FieldType.Decimal)
                    {
                        InvariantCultureDecimal invariantDecimal = new InvariantCultureDecimal(value);
                        if (invariantDecimal.ConversionSuccessful)
                        {
                            invariantData.Add(invariantDecimal.InvariantValue);
                        }
                        else
                        {
                            decimal converted;
                            // Parsing with the current culture lets local decimal and group
                            // separators be read correctly, for example "1.234,5" under a culture
                            // that uses a comma for decimals.
                            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out converted))
                            {
                                invariantData.Add(converted.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                invariantData.Add(value);
                            }
                        }
                    }
                    else if (fieldType == FieldType.Short || fieldType == FieldType.Long)
                    {
                        InvariantCultureDecimal invariantDecimal = new InvariantCultureDecimal(value);
                        if (invariantDecimal.ConversionSuccessful)
                        {
                            invariantData.Add(invariantDecimal.InvariantValue);
                        }
                        else
                        {
                            long converted;
                            if (long.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out converted))
                            {
                                invariantData.Add(converted.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Values that cannot be converted are kept verbatim, so token
                                // expressions survive the round trip.
                                invariantData.Add(value);
                            }
                        }
                    }
                    else
                    {
                        invariantData.Add(value);
                    }
                }
            }
            return invariantData.ToArray<string>();
        }

        /// <summary>
        /// Create a clone of this object
        /// </summary>
        /// <returns>A copy of this object with its own copy of the field data.</returns>
        public AssignFieldActivityData Clone()
        {
            // The memberwise copy shares the RuntimeData list and copies the field name and flags.
            AssignFieldActivityData clone = (AssignFieldActivityData)this.MemberwiseClone();
            // Null and empty arrays are left shared with the original. Only a non-empty array gets
            // its own copy, so element edits do not leak between copies.
            if (fieldData != null && fieldData.Length > 0)
            {
                clone.fieldData = new string[fieldData.Length];
                this.fieldData.CopyTo(clone.fieldData, 0);
            }

            return clone;
        }

        #region ICloneable Members

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
