using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Obnevio.Serialization
{
    /// <summary>
    /// Readers and writers for the XML form of the serializable objects. Values are written in an
    /// invariant form (booleans as "true"/"false", numbers with XmlConvert, enums by name, dates
    /// round-trip) and read back by the matching Get/Read methods. A reader method given a default
    /// returns it when the attribute or element text is missing or cannot be parsed; without a
    /// default it returns the type's default value.
    /// </summary>
    public static partial class XmlUtility
    {
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        #region Errors and element handling

        public static void ThrowUnexpectedElementError(this XmlReader reader, string expectedElement)
        {
            ThrowUnexpectedElementError(reader, expectedElement, true);
        }

        /// <summary>
        /// Always throws an XmlException naming the expected element and the node the reader is on;
        /// includeLineInfo adds the reader's line and position when it has them.
        /// </summary>
        public static void ThrowUnexpectedElementError(this XmlReader reader, string expectedElement, bool includeLineInfo)
        {
            string found = reader.EOF ? "end of input" : string.Format(CultureInfo.InvariantCulture, "{0} '{1}'", reader.NodeType, reader.Name);
            throw CreateException(reader, string.Format(CultureInfo.InvariantCulture, "Unexpected {0}; expected element '{1}'.", found, expectedElement), includeLineInfo);
        }

        public static void ThrowExpectedElementError(this XmlReader reader, string expectedElement)
        {
            ThrowExpectedElementError(reader, expectedElement, true);
        }

        /// <summary>Always throws an XmlException saying that the element was expected and is missing.</summary>
        public static void ThrowExpectedElementError(this XmlReader reader, string expectedElement, bool includeLineInfo)
        {
            throw CreateException(reader, string.Format(CultureInfo.InvariantCulture, "Expected element '{0}' was not found (reader is on '{1}').", expectedElement, reader.Name), includeLineInfo);
        }

        private static XmlException CreateException(XmlReader reader, string message, bool includeLineInfo)
        {
            IXmlLineInfo info = reader as IXmlLineInfo;
            if (includeLineInfo && info != null && info.HasLineInfo())
                return new XmlException(message, null, info.LineNumber, info.LinePosition);
            return new XmlException(message);
        }

        /// <summary>Throws through ThrowUnexpectedElementError unless the reader is on a start tag of that name.</summary>
        public static void VerifyElementName(this XmlReader reader, string elementName)
        {
            if (!reader.IsStartElement(elementName))
                ThrowUnexpectedElementError(reader, elementName);
        }

        /// <summary>
        /// Records a non-fatal error on the reader when it collects errors (LfXmlTextReader);
        /// otherwise the exception is thrown.
        /// </summary>
        public static void AddError(this XmlReader reader, Exception exception)
        {
            LfXmlTextReader lfReader = reader as LfXmlTextReader;
            if (lfReader == null)
                throw exception;
            lfReader.Errors.Add(new SerializationError(exception, false, lfReader.LineNumber, lfReader.LinePosition));
        }

        public static void ReadEmptyElement(this XmlReader reader)
        {
            ReadEmptyElement(reader, null);
        }

        /// <summary>
        /// Moves past an element that has no content. With a name, the reader must be on that element
        /// (otherwise ThrowUnexpectedElementError); an element written with a separate end tag must have
        /// nothing between its tags. On the end tag of an element whose content was read, it moves past that end tag.
        /// </summary>
        public static void ReadEmptyElement(this XmlReader reader, string elementName)
        {
            reader.MoveToContent();
            if (elementName != null && reader.Name != elementName)
                ThrowUnexpectedElementError(reader, elementName);
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.ReadEndElement();
                return;
            }
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
                reader.ReadEndElement();
        }

        /// <summary>
        /// Sets the whitespace handling of an XmlTextReader until the result is disposed; other readers
        /// are left as they are.
        /// </summary>
        public static IDisposable ChangeWhiteSpaceHandling(this XmlReader reader, WhitespaceHandling handling)
        {
            return new WhitespaceScope(reader as XmlTextReader, handling);
        }

        private sealed class WhitespaceScope : IDisposable
        {
            private readonly XmlTextReader reader;
            private readonly WhitespaceHandling previous;

            public WhitespaceScope(XmlTextReader reader, WhitespaceHandling handling)
            {
                this.reader = reader;
                if (reader != null)
                {
                    this.previous = reader.WhitespaceHandling;
                    reader.WhitespaceHandling = handling;
                }
            }

            public void Dispose()
            {
                if (this.reader != null && this.reader.ReadState != ReadState.Closed)
                    this.reader.WhitespaceHandling = this.previous;
            }
        }

        #endregion

        #region Attribute readers (XmlReader)

        public static string GetAttributeAsString(this XmlReader reader, string name, string defaultValue)
        {
            return reader.GetAttribute(name) ?? defaultValue;
        }

        public static bool GetAttributeAsBoolean(this XmlReader reader, string name)
        {
            return GetAttributeAsBoolean(reader, name, null);
        }

        public static bool GetAttributeAsBoolean(this XmlReader reader, string name, bool? defaultValue)
        {
            return ParseBoolean(reader.GetAttribute(name)) ?? defaultValue.GetValueOrDefault();
        }

        public static bool? GetAttributeAsNullableBoolean(this XmlReader reader, string name)
        {
            return ParseBoolean(reader.GetAttribute(name));
        }

        public static short GetAttributeAsInt16(this XmlReader reader, string name, short defaultValue)
        {
            short value;
            return short.TryParse(reader.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static int GetAttributeAsInt32(this XmlReader reader, string name)
        {
            return GetAttributeAsInt32(reader, name, 0);
        }

        public static int GetAttributeAsInt32(this XmlReader reader, string name, int defaultValue)
        {
            return ParseInt32(reader.GetAttribute(name)) ?? defaultValue;
        }

        public static int? GetAttributeAsNullableInt32(this XmlReader reader, string name)
        {
            return ParseInt32(reader.GetAttribute(name));
        }

        public static long GetAttributeAsInt64(this XmlReader reader, string name)
        {
            return GetAttributeAsInt64(reader, name, 0);
        }

        public static long GetAttributeAsInt64(this XmlReader reader, string name, long defaultValue)
        {
            return ParseInt64(reader.GetAttribute(name)) ?? defaultValue;
        }

        public static decimal GetAttributeAsDecimal(this XmlReader reader, string name, decimal defaultValue)
        {
            decimal value;
            return decimal.TryParse(reader.GetAttribute(name), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static Guid GetAttributeAsGuid(this XmlReader reader, string name)
        {
            return GetAttributeAsGuid(reader, name, Guid.Empty);
        }

        public static Guid GetAttributeAsGuid(this XmlReader reader, string name, Guid defaultValue)
        {
            Guid value;
            return Guid.TryParse(reader.GetAttribute(name), out value) ? value : defaultValue;
        }

        public static TimeSpan GetAttributeAsTimeSpan(this XmlReader reader, string name, TimeSpan defaultValue)
        {
            TimeSpan value;
            return TimeSpan.TryParse(reader.GetAttribute(name), CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static DateTime GetAttributeAsInvariantDateTime(this XmlReader reader, string name)
        {
            return GetAttributeAsInvariantDateTime(reader, name, DateTimeStyles.RoundtripKind, DateTime.MinValue);
        }

        public static DateTime GetAttributeAsInvariantDateTime(this XmlReader reader, string name, DateTimeStyles styles)
        {
            return GetAttributeAsInvariantDateTime(reader, name, styles, DateTime.MinValue);
        }

        /// <summary>Parses the attribute with the invariant culture and the given styles.</summary>
        public static DateTime GetAttributeAsInvariantDateTime(this XmlReader reader, string name, DateTimeStyles styles, DateTime defaultValue)
        {
            return ParseDateTime(reader.GetAttribute(name), styles) ?? defaultValue;
        }

        public static T GetAttributeAsEnum<T>(this XmlReader reader, string name)
        {
            return GetAttributeAsEnum(reader, name, default(T));
        }

        /// <summary>
        /// Parses an enum written by name (or number, or a comma list of flags); a missing, empty or
        /// unknown value gives the default. For a nullable enum T an empty value gives null.
        /// </summary>
        public static T GetAttributeAsEnum<T>(this XmlReader reader, string name, T defaultValue)
        {
            return ParseEnum(reader.GetAttribute(name), defaultValue);
        }

        #endregion

        #region Attribute readers and writers (XmlElement)

        public static bool GetAttributeAsBoolean(XmlElement element, string name)
        {
            return GetAttributeAsBoolean(element, name, null);
        }

        public static bool GetAttributeAsBoolean(XmlElement element, string name, bool? defaultValue)
        {
            return ParseBoolean(AttributeOf(element, name)) ?? defaultValue.GetValueOrDefault();
        }

        public static bool? GetAttributeAsNullableBoolean(XmlElement element, string name)
        {
            return ParseBoolean(AttributeOf(element, name));
        }

        public static int GetAttributeAsInt32(XmlElement element, string name)
        {
            return GetAttributeAsInt32(element, name, 0);
        }

        public static int GetAttributeAsInt32(XmlElement element, string name, int defaultValue)
        {
            return ParseInt32(AttributeOf(element, name)) ?? defaultValue;
        }

        public static long GetAttributeAsInt64(XmlElement element, string name)
        {
            return GetAttributeAsInt64(element, name, 0);
        }

        public static long GetAttributeAsInt64(XmlElement element, string name, long defaultValue)
        {
            return ParseInt64(AttributeOf(element, name)) ?? defaultValue;
        }

        public static long? GetAttributeAsNullableInt64(XmlElement element, string name)
        {
            return ParseInt64(AttributeOf(element, name));
        }

        public static DateTime GetAttributeAsDateTime(XmlElement element, string name)
        {
            return GetAttributeAsDateTime(element, name, DateTimeStyles.RoundtripKind, null);
        }

        /// <summary>
        /// Parses the attribute with the invariant culture; a missing or bad value gives the default,
        /// or throws FormatException when there is none.
        /// </summary>
        public static DateTime GetAttributeAsDateTime(XmlElement element, string name, DateTimeStyles styles, DateTime? defaultValue)
        {
            DateTime? value = ParseDateTime(AttributeOf(element, name), styles) ?? defaultValue;
            if (!value.HasValue)
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Attribute '{0}' of element '{1}' is not a date.", name, element.Name));
            return value.Value;
        }

        public static DateTime? GetAttributeAsNullableDateTime(XmlElement element, string name)
        {
            return ParseDateTime(AttributeOf(element, name), DateTimeStyles.RoundtripKind);
        }

        public static void SetAttribute(XmlElement element, string name, object value)
        {
            element.SetAttribute(name, ToXmlString(value));
        }

        /// <summary>Creates a child element with the name in the parent's document and appends it.</summary>
        public static XmlElement AppendElement(XmlElement parent, string name)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(child);
            return child;
        }

        private static string AttributeOf(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        #endregion

        #region Element content readers

        public static bool ReadElementContentAsBoolean(this XmlReader reader, bool defaultValue)
        {
            return ParseBoolean(reader.ReadElementContentAsString()) ?? defaultValue;
        }

        /// <summary>Reads the element of that name as a boolean; any other element throws.</summary>
        public static bool ReadElementContentAsBoolean(this XmlReader reader, string elementName)
        {
            return ReadElementContentAsBoolean(reader, elementName, false);
        }

        public static bool ReadElementContentAsBoolean(this XmlReader reader, string elementName, bool defaultValue)
        {
            VerifyElementName(reader, elementName);
            return ReadElementContentAsBoolean(reader, defaultValue);
        }

        /// <summary>Reads the element when the reader is on one of that name; otherwise gives the default and does not move.</summary>
        public static bool ReadElementContentAsBooleanWithCheck(this XmlReader reader, string elementName, bool defaultValue)
        {
            return reader.IsStartElement(elementName) ? ReadElementContentAsBoolean(reader, defaultValue) : defaultValue;
        }

        /// <summary>Reads the element when the reader is on one of that name; otherwise gives the default and does not move.</summary>
        public static string ReadElementContentAsStringWithCheck(this XmlReader reader, string elementName, string defaultValue)
        {
            return reader.IsStartElement(elementName) ? reader.ReadElementContentAsString() : defaultValue;
        }

        /// <summary>Empty content reads as null.</summary>
        public static bool? ReadElementContentAsNullableBool(this XmlReader reader)
        {
            return ParseBoolean(reader.ReadElementContentAsString());
        }

        /// <summary>Reads the element (of that name, when one is given) as an integer; content that is no integer gives the default.</summary>
        public static int ReadElementContentAsInt(this XmlReader reader, string elementName, int defaultValue)
        {
            if (elementName != null)
                VerifyElementName(reader, elementName);
            int value;
            return int.TryParse(reader.ReadElementContentAsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static Guid ReadElementContentAsGuid(this XmlReader reader, Guid defaultValue)
        {
            Guid value;
            return Guid.TryParse(reader.ReadElementContentAsString(), out value) ? value : defaultValue;
        }

        /// <summary>Reads a round-trip date and gives it as UTC.</summary>
        public static DateTime ReadElementContentAsUTCDateTime(this XmlReader reader)
        {
            string text = reader.ReadElementContentAsString();
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public static T ReadElementContentAsEnum<T>(this XmlReader reader)
        {
            return ParseEnum(reader.ReadElementContentAsString(), default(T));
        }

        public static T ReadElementContentAsEnum<T>(this XmlReader reader, string elementName)
        {
            return ReadElementContentAsEnum(reader, elementName, default(T));
        }

        /// <summary>
        /// Reads the element of that name as an enum; when the reader is on another element nothing is
        /// read and the default is given, as it is for empty or unknown text.
        /// </summary>
        public static T ReadElementContentAsEnum<T>(this XmlReader reader, string elementName, T defaultValue)
        {
            if (!reader.IsStartElement(elementName))
                return defaultValue;
            return ParseEnum(reader.ReadElementContentAsString(), defaultValue);
        }

        #endregion

        #region Writers

        public static void WriteAttributeString(this XmlWriter writer, string name, bool value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }

        /// <summary>A null value writes no attribute, which GetAttributeAsNullableBoolean reads as null.</summary>
        public static void WriteAttributeString(this XmlWriter writer, string name, bool? value)
        {
            if (value.HasValue)
                WriteAttributeString(writer, name, value.Value);
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, int value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, long value)
        {
            writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, long? value)
        {
            if (value.HasValue)
                WriteAttributeString(writer, name, value.Value);
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, Guid value)
        {
            writer.WriteAttributeString(name, value.ToString());
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, DateTime value)
        {
            writer.WriteAttributeString(name, ToXmlString(value));
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, Enum value)
        {
            writer.WriteAttributeString(name, value == null ? null : value.ToString());
        }

        public static void WriteAttributeString(this XmlWriter writer, string name, object value)
        {
            writer.WriteAttributeString(name, ToXmlString(value));
        }

        /// <summary>Writes the date with all its fractional seconds and its kind.</summary>
        public static void WriteAttributeStringPrecise(this XmlWriter writer, string name, DateTime value)
        {
            writer.WriteAttributeString(name, value.ToString("o", CultureInfo.InvariantCulture));
        }

        public static void WriteElementString(this XmlWriter writer, string name, bool value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        /// <summary>A null value writes an empty element, which ReadElementContentAsNullableBool reads as null.</summary>
        public static void WriteElementString(this XmlWriter writer, string name, bool? value)
        {
            writer.WriteElementString(name, value.HasValue ? XmlConvert.ToString(value.Value) : string.Empty);
        }

        public static void WriteElementString(this XmlWriter writer, string name, int value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        public static void WriteElementString(this XmlWriter writer, string name, long value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        public static void WriteElementString(this XmlWriter writer, string name, double value)
        {
            writer.WriteElementString(name, XmlConvert.ToString(value));
        }

        public static void WriteElementString(this XmlWriter writer, string name, Guid value)
        {
            writer.WriteElementString(name, value.ToString());
        }

        public static void WriteElementString(this XmlWriter writer, string name, DateTime value)
        {
            writer.WriteElementString(name, ToXmlString(value));
        }

        public static void WriteElementString(this XmlWriter writer, string name, Enum value)
        {
            writer.WriteElementString(name, value == null ? null : value.ToString());
        }

        public static void WriteElementString(this XmlWriter writer, string name, object value)
        {
            writer.WriteElementString(name, ToXmlString(value));
        }

        /// <summary>Marks the current element with xml:space="preserve".</summary>
        public static void WritePreserveTextAttribute(this XmlWriter writer)
        {
            writer.WriteAttributeString("xml", "space", null, "preserve");
        }

        public static XmlWriter CreateXmlWriter(StringBuilder output, bool indent)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = indent;
            settings.OmitXmlDeclaration = true;
            return CreateXmlWriter(output, settings);
        }

        public static XmlWriter CreateXmlWriter(StringBuilder output, XmlWriterSettings settings)
        {
            return XmlWriter.Create(output, settings);
        }

        /// <summary>Removes a leading &lt;?xml ...?&gt; declaration and the whitespace after it.</summary>
        public static string StripXmlDeclaration(string xml)
        {
            if (xml == null)
                return null;
            string trimmed = xml.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (!trimmed.StartsWith("<?xml", StringComparison.Ordinal))
                return xml;
            int end = trimmed.IndexOf("?>", StringComparison.Ordinal);
            return end < 0 ? xml : trimmed.Substring(end + 2).TrimStart();
        }

        #endregion

        #region Lists and nullable objects

        /// <summary>Writes each item inside one element of the given name.</summary>
        public static void WriteList<T>(this XmlWriter writer, IEnumerable<T> list, string elementName, IServiceProvider provider) where T : ILfSerializable
        {
            writer.WriteStartElement(elementName);
            if (list != null)
            {
                foreach (T item in list)
                    item.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        public static List<T> ReadList<T>(this XmlReader reader, string elementName, Version version, IServiceProvider provider) where T : ILfSerializable, new()
        {
            return ReadList<T>(reader, elementName, version, provider, true);
        }

        /// <summary>
        /// Reads a list written by WriteList: each child of the element is read by a new T. When the
        /// reader is not on the element, an error is thrown, or with throwException false an empty
        /// list is given and nothing is read.
        /// </summary>
        public static List<T> ReadList<T>(this XmlReader reader, string elementName, Version version, IServiceProvider provider, bool throwException) where T : ILfSerializable, new()
        {
            List<T> list = new List<T>();
            if (!reader.IsStartElement(elementName))
            {
                if (throwException)
                    ThrowUnexpectedElementError(reader, elementName);
                return list;
            }
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    T item = new T();
                    item.ReadXml(reader, version, provider);
                    list.Add(item);
                }
                reader.ReadEndElement();
            }
            return list;
        }

        /// <summary>Writes the strings inside an element, each as one item element.</summary>
        public static void WriteStringList(this XmlWriter writer, IEnumerable<string> list, string elementName, string itemName, IServiceProvider provider)
        {
            WriteStrings(writer, list, elementName, itemName, false);
        }

        public static void WriteStringList(this XmlWriter writer, IEnumerable<int> list, string elementName, string itemName, IServiceProvider provider)
        {
            List<string> strings = new List<string>();
            if (list != null)
            {
                foreach (int value in list)
                    strings.Add(XmlConvert.ToString(value));
            }
            WriteStrings(writer, strings, elementName, itemName, false);
        }

        /// <summary>As WriteStringList, with each item marked xml:space="preserve".</summary>
        public static void WriteStringListWithWhitespace(this XmlWriter writer, IEnumerable<string> list, string elementName, string itemName, IServiceProvider provider)
        {
            WriteStrings(writer, list, elementName, itemName, true);
        }

        private static void WriteStrings(XmlWriter writer, IEnumerable<string> list, string elementName, string itemName, bool preserve)
        {
            writer.WriteStartElement(elementName);
            if (list != null)
            {
                foreach (string value in list)
                {
                    writer.WriteStartElement(itemName);
                    if (preserve)
                        WritePreserveTextAttribute(writer);
                    writer.WriteString(value);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public static List<string> ReadStringList(this XmlReader reader, string elementName, Version version, IServiceProvider provider)
        {
            return ReadStringList(reader, elementName, version, provider, true);
        }

        /// <summary>Reads a list written by WriteStringList; the item element names are not checked.</summary>
        public static List<string> ReadStringList(this XmlReader reader, string elementName, Version version, IServiceProvider provider, bool throwException)
        {
            List<string> list = new List<string>();
            if (!reader.IsStartElement(elementName))
            {
                if (throwException)
                    ThrowUnexpectedElementError(reader, elementName);
                return list;
            }
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                    list.Add(reader.ReadElementContentAsString());
                reader.ReadEndElement();
            }
            return list;
        }

        public static List<int> ReadStringListAsInt(this XmlReader reader, string elementName, Version version, IServiceProvider provider, bool throwException)
        {
            List<int> list = new List<int>();
            foreach (string value in ReadStringList(reader, elementName, version, provider, throwException))
                list.Add(XmlConvert.ToInt32(value));
            return list;
        }

        /// <summary>
        /// Writes the object, or for null an empty element of the given name marked xsi:nil, so that a
        /// reader always finds one element in its place.
        /// </summary>
        public static void WriteNullableObject(this XmlWriter writer, IServiceProvider provider, ILfSerializable value, string elementName)
        {
            if (value != null)
            {
                value.WriteXml(writer, provider);
                return;
            }
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString("xsi", "nil", XsiNamespace, "true");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads what WriteNullableObject wrote: null for the nil element, else a new T read from the
        /// reader. With a name, an element of another name is left unread and gives null.
        /// </summary>
        public static T ReadNullableObject<T>(this XmlReader reader, Version version, IServiceProvider provider, string elementName) where T : class, ILfSerializable, new()
        {
            if (reader.MoveToContent() != XmlNodeType.Element || (elementName != null && reader.Name != elementName))
                return null;
            if (ParseBoolean(reader.GetAttribute("nil", XsiNamespace)) == true)
            {
                ReadEmptyElement(reader, null);
                return null;
            }
            T value = new T();
            value.ReadXml(reader, version, provider);
            return value;
        }

        #endregion

        #region Value conversion

        internal static string ToXmlString(object value)
        {
            if (value == null)
                return null;
            if (value is bool)
                return XmlConvert.ToString((bool)value);
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is double)
                return XmlConvert.ToString((double)value);
            if (value is float)
                return XmlConvert.ToString((float)value);
            if (value is Enum)
                return value.ToString();
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        /// <summary>True for the types written as one text by ToXmlString (nullable ones included).</summary>
        internal static bool IsSimpleType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        /// <summary>Reads a simple value (as ToXmlString wrote it) as the given type; nullable types read their underlying type.</summary>
        internal static object FromXmlString(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(string))
                return text;
            if (type == typeof(Guid))
                return new Guid(text);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static bool? ParseBoolean(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            bool value;
            if (bool.TryParse(text, out value))
                return value;
            text = text.Trim();
            if (text == "1")
                return true;
            if (text == "0")
                return false;
            return null;
        }

        private static int? ParseInt32(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        private static long? ParseInt64(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (long?)null;
        }

        private static DateTime? ParseDateTime(string text, DateTimeStyles styles)
        {
            DateTime value;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out value) ? value : (DateTime?)null;
        }

        private static T ParseEnum<T>(string text, T defaultValue)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (string.IsNullOrEmpty(text))
                return type == typeof(T) ? defaultValue : default(T);
            try
            {
                return (T)Enum.Parse(type, text.Trim(), true);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        #endregion
    }
}
