/*
 * Holds an enabled flag and a text value for an advanced query option. It supports value equality,
 * shallow cloning, and XML round-tripping through an AdvancedQuery element: the Enabled attribute
 * carries the flag and the element text carries the value.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Xml;

namespace Obnevio.Workflow.Activities.Forms
{
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public class AdvancedSubmissionOption : IEquatable<AdvancedSubmissionOption>, ICloneable, Obnevio.Serialization.ILfSerializable
    {
        public const string XmlElementName = "AdvancedQuery";
        public const string XmlAttributeEnabled = "Enabled";

        private bool enabled;
        private string value;

        public bool Enabled 
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public AdvancedSubmissionOption Clone()
        {
            // MemberwiseClone copies both fields; because string is immutable, the copy shares no
            // mutable state with the original.
            return (AdvancedSubmissionOption)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Compares Enabled and Value, with Value compared ordinally; two null Values count as
        /// equal.
        /// </summary>
        public bool Equals(AdvancedSubmissionOption other)
        {
            if (other == null)
                return false;
            else
                return this.Enabled == other.Enabled && string.Equals(this.Value, other.Value);
        }

        /// <summary>
        /// The reader must be positioned on the AdvancedQuery element; version is not consulted.
        /// ReadElementString consumes the element through its end tag, so the reader is left on the
        /// following node.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.Enabled = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeEnabled, true);
                // Significant whitespace handling during the read keeps whitespace inside the
                // text, so leading or trailing spaces in Value are kept; the using block limits
                // the change to this read.
                using (Obnevio.Serialization.XmlUtility.ChangeWhiteSpaceHandling(reader, WhitespaceHandling.Significant))
                {
                    this.Value = reader.ReadElementString();
                }
            }
            else
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        /// <summary>
        /// Both attributes are written before the text because XmlWriter cannot accept attributes
        /// after element content has been written.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeEnabled, this.Enabled);
            Obnevio.Serialization.XmlUtility.WritePreserveTextAttribute(writer);
            writer.WriteValue(this.Value);
            writer.WriteEndElement();
        }
    }
}
