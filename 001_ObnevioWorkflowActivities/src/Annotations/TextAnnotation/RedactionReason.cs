/*
 * Holds a redaction reason as display text plus a numeric ID, where empty text with ID -1 is the
 * unset state that both constructors and the property initializers agree on. It writes itself as
 * one RedactionReason element carrying Text and ID attributes, and reads those attributes back,
 * falling back to empty text and -1 when an attribute is absent. TextAnnotationTaskModule reads
 * only the ID, and leaves the annotation's reason untouched when it is -1.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RedactionReason : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "RedactionReason";
        public const string XmlElementText = "Text";
        public const string XmlElementID = "ID";

        public object Clone()
        {
            // A shallow copy is enough here, because the only members are an immutable string and
            // an int, so the copy shares nothing mutable with the original.
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Gets or sets the reason's name.  
        /// </summary>
        public String Text { get; set; } = "";

        /// <summary>
        /// Gets or sets reason's WebAPIServerId.  
        /// </summary>
        public int ID { get; set; } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionReason"/> class.
        /// </summary>
        public RedactionReason()
        {
            this.Text = "";
            this.ID = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionReason"/> class.
        /// </summary>
        /// <param name="text">The reason's name.</param>
        /// <param name="id">The reason's WebAPIServerId</param>
        public RedactionReason(String text, Int32 id)
        {
            this.Text = text;
            this.ID = id;
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // ReadToFollowing skips forward to the next RedactionReason element anywhere after the
            // reader's position; if there is none, the object keeps the values it already had.
            if (reader.ReadToFollowing(XmlElementName))
            {
                this.Text = XmlUtility.GetAttributeAsString(reader, XmlElementText, "");
                this.ID = XmlUtility.GetAttributeAsInt32(reader, XmlElementID, -1);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlElementText, this.Text);
            XmlUtility.WriteAttributeString(writer, XmlElementID, this.ID);
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Compares by value: the same instance or two nulls are equal, and a single null is not.
        /// Otherwise both ID and Text must match, with Text compared ordinally and
        /// case-sensitively, so "Privacy" and "privacy" differ.
        /// </summary>
        public static bool Equals(RedactionReason value1, RedactionReason value2)
        {
            if (object.ReferenceEquals(value1, value2))
            {
                return true;
            }
            if ((value1 == null) || (value2 == null))
            {
                return false;
            }
            if (value1.ID != value2.ID)
            {
                return false;
            }
            if (!string.Equals(value1.Text, value2.Text))
            {
                return false;
            }
            return true;
        }
    }
}
