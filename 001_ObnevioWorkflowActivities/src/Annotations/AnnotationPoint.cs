using System;
using System.Globalization;
using System.Xml;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Annotations
{
    [Serializable]
    [PrimitiveSerializable]
    public class AnnotationPoint : ILfSerializable, ICloneable, IEquatable<AnnotationPoint>
    {
        public const string XmlElementName = "Point";
        public const string XmlAttributeX = "X";
        public const string XmlAttributeY = "Y";

        private string x;
        private string y;

        public AnnotationPoint() 
        {
            x = StringConvert.GetString(StringResources.Zero);
            y = StringConvert.GetString(StringResources.Zero);
        }

        /// <summary>
        /// Integer coordinates are stored as invariant-culture strings, so "1500" has no group
        /// separators.
        /// </summary>
        public AnnotationPoint(int x, int y)
        {
            this.x = x.ToString(CultureInfo.InvariantCulture);
            this.y = y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Coordinates are strings so they can hold tokens that are resolved at run time.
        /// </summary>
        public AnnotationPoint(string x, string y)
        {
            this.x = x;
            this.y = y;
        }

        public string X
        {
            get { return x; }
            set { x = value; }
        }

        public string Y
        {
            get { return y; }
            set { y = value; }
        }

        #region ILfSerializable Members
        /// <summary>
        /// Reads an object's data from an XmlReader for the latest version
        /// of the object.
        /// </summary>
        /// <param name="reader">The XmlReader created from the XML document.</param>
        /// <param name="version">The version of the XML document.</param>
        /// <param name="provider">
        /// A class that can be used to customize the deserialization of the document.
        /// It is the caller's responsibility to conform to the parameter twhen
        /// calling the ILfSerializable methods on types defined in the
        /// Obnevio.Workflow.* assemblies.
        /// </param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (XmlElementName == reader.Name)
            {
                this.x = reader.GetAttribute(XmlAttributeX);
                this.y = reader.GetAttribute(XmlAttributeY);
                // Point is written as an empty element with only attributes, so it is consumed
                // without reading child content.
                Obnevio.Serialization.XmlUtility.ReadEmptyElement(reader, null);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes an object's data to an XmlWriter for the latest version.
        /// </summary>
        /// <param name="writer">The XmlWriter to write to.</param>
        /// <param name="provider">
        /// A class that can be used to customize the deserialization of the document.
        /// It is the caller's responsibility to conform to the parameter twhen
        /// calling the ILfSerializable methods on types defined in the
        /// Obnevio.Workflow.* assemblies.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeX, x);
            writer.WriteAttributeString(XmlAttributeY, y);

            writer.WriteEndElement();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Returns a deep clone of this object.
        /// </summary>
        /// <returns>The cloned value.</returns>
        public AnnotationPoint Clone()
        {
            // A shallow copy is enough here because the only fields are immutable strings.
            return (AnnotationPoint)this.MemberwiseClone();
        }

        public AnnotationPoint CloneToCulture(CultureInfo culture)
        {
            AnnotationPoint clone = (AnnotationPoint)this.MemberwiseClone();

            // cast the X, Y value to numbers and then back to string using the target culture
            int xValue; int yValue;
            // Only integer coordinates are formatted again. Token text and other values that do
            // not parse are kept unchanged.
            if (int.TryParse(clone.X, out xValue))
            {
                clone.X = xValue.ToString(culture);
            }
            if (int.TryParse(clone.Y, out yValue))
            {
                clone.Y = yValue.ToString(culture);
            }

            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region IEquatable<AnnotationPoint> Members
        public bool Equals(AnnotationPoint other)
        {
            // Coordinates are compared ignoring case, so token names that differ only in case
            // count as equal. Assumes other is not null.
            return String.Equals(this.x, other.x, StringComparison.OrdinalIgnoreCase) && String.Equals(this.y, other.y, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
