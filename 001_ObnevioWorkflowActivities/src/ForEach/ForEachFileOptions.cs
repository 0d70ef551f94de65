using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// File access options, from either token or folder path.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class ForEachFileOptions : System.ICloneable, ILfSerializable, IEquatable<ForEachFileOptions>
    {
        #region public constants
        /// <summary>
        /// Name of the <see cref="ForEachFileOptions"/> property.
        /// </summary>
        public const string ForEachFileOptionsPropertyName = "ForEachFileOptions";

        /// <summary>
        /// Dependency property of ForEachFileOptions.
        /// </summary>
        public static DependencyProperty ForEachFileOptionsProperty = DependencyProperty.RegisterAttached(ForEachFileOptionsPropertyName, typeof(ForEachFileOptions), typeof(ForEachFileOptions));

        /// <summary>
        /// The name of this element in XmlReader.
        /// </summary>
        public const string XmlElementName = "ForEachFileOptions";

        /// <summary>
        /// The "FromToken" attribute used for storing <see cref="FromTokenValue"/>.
        /// </summary>
        public const string XmlAttributeFromToken = "FromToken";

        /// <summary>
        /// The "ObjectType" attribute used for storing <see cref="TokenObjectType"/>.
        /// </summary>
        public const string XmlAttributeObjectType = "ObjectType";

        /// <summary>
        /// The "TokenValue" attribute used for storing <see cref="TokenValue"/>.
        /// </summary>
        public const string XmlAttributeTokenValue = "TokenValue";

        /// <summary>
        /// The "Flags" attribute used for storing <see cref="Flags"/>.
        /// </summary>
        public const string XmlAttributeFlags = "Flags";

        /// <summary>
        /// The "Filter" attribute used for storing <see cref="Filter"/>.
        /// </summary>
        public const string XmlAttributeFilter = "Filter";

        /// <summary>
        /// The "ApplyFilter" attribute used for storing <see cref="ApplyFilter"/>.
        /// </summary>
        public const string XmlAttributeApplyFilter = "ApplyFilter";
        #endregion //public constants
        #region private fields
        private string tokenValue;
        private string filter;
        private bool applyFilter;
        private bool fromTokenValue;
        private ForEachFileObjectType tokenObjectType;
        private ForEachFileFlags flags;
        #endregion
        #region public properties
        /// <summary>
        /// Targeting files that satisfy the filter value.
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Whether the filter is used for finding files.
        /// </summary>
        public bool ApplyFilter
        {
            get { return applyFilter; }
            set { applyFilter = value; }
        }

        /// <summary>
        /// Token string, the value could be folder full path or filter string.
        /// </summary>
        public string TokenValue
        {
            get { return tokenValue; }
            set { tokenValue = value; }
        }

        /// <summary>
        /// Indicate the form of the token, textual filter or file path folder.
        /// </summary>
        public ForEachFileObjectType TokenObjectType
        {
            get { return tokenObjectType; }
            set { tokenObjectType = value; }
        }

        /// <summary>
        /// Defines if the option is defined by propertyValue. This should always to be true.
        /// </summary>
        public bool FromTokenValue
        {
            get { return fromTokenValue; }
            set { fromTokenValue = value; }
        }

        /// <summary>
        /// The current ForEach File flags (non-portable).
        /// </summary>
        public ForEachFileFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns a value indicating whether two ForEachFileOptions are equal or null
        /// </summary>
        public static bool Equals(ForEachFileOptions left, ForEachFileOptions right)
        {
            if (left == null && right == null)
            {
                return true;
            }
            else if (left != null && right != null)
            {
                // Compares every field; strings use ordinal comparison with null equal only to
                // null.
                if (string.Equals(left.tokenValue, right.tokenValue)
                    && string.Equals(left.filter, right.filter)
                    && left.applyFilter == right.applyFilter
                    && left.flags == right.flags
                    && left.fromTokenValue == right.fromTokenValue
                    && left.tokenObjectType == right.tokenObjectType)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region IEquatable Member
        /// <summary>
        /// Returns a value indicating whether this instance equals the other options.
        /// </summary>
        public bool Equals(ForEachFileOptions other)
        {
            return Equals(this, other);
        }

        #endregion
        #region ICloneable Member
        /// <summary>
        /// Clones the instance.
        /// </summary>
        /// <returns></returns>
        public ForEachFileOptions Clone()
        {
            // A shallow copy is enough because every field is a string, bool or enum.
            return this.MemberwiseClone() as ForEachFileOptions;
        }

        object ICloneable.Clone()
        {
            return this.MemberwiseClone() as ForEachFileOptions;
        }
        #endregion

        #region ILfSerializable Members
        /// <summary>
        /// Reads attributes and properties of this instance from an XML element.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Attributes missing from the element fall back to the defaults chosen by XmlUtility;
            // ApplyFilter instead defaults to whether a non-empty filter was read, so older markup
            // without that attribute keeps filtering.
            if (reader.Name == ForEachFileOptions.XmlElementName)
            {
                filter = reader.GetAttribute(XmlAttributeFilter);
                applyFilter = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeApplyFilter, new bool?(!string.IsNullOrEmpty(filter)));
                tokenObjectType = XmlUtility.GetAttributeAsEnum<ForEachFileObjectType>(reader, XmlAttributeObjectType);
                fromTokenValue = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeFromToken);
                flags = XmlUtility.GetAttributeAsEnum<ForEachFileFlags>(reader, XmlAttributeFlags);
                tokenValue = reader.GetAttribute(XmlAttributeTokenValue);

                // Consumes the empty element so the reader moves past it; an element with any
                // other name throws instead.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <summary>
        /// Writes attributes and properties of this instance to an XML element.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null filter or token value leaves the attribute out, and it reads back as null.
            writer.WriteAttributeString(XmlAttributeFilter, filter);
            XmlUtility.WriteAttributeString(writer, XmlAttributeApplyFilter, applyFilter);
            XmlUtility.WriteAttributeString(writer, XmlAttributeObjectType, tokenObjectType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFromToken, fromTokenValue);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, flags);
            writer.WriteAttributeString(XmlAttributeTokenValue, tokenValue);
            writer.WriteEndElement();
        }
        #endregion
    }
}
