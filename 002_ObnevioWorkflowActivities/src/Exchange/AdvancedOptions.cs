/*
 * Holds the single assign setting used when an Exchange item is created, and round-trips it
 * through one XML element with one attribute. ReadXml reads and then steps past the element when
 * the reader is on it. On any other element it raises an expected-element error instead of
 * reading. Clone gives a shallow copy, and Equals compares only AssignToMethod, the one persisted
 * value.
 */
using System;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
 
namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Bundles the additional options for <see cref="CreateExchangeItemActivity"/> in a single object.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class AdvancedOptions : ICloneable, ILfSerializable, IEquatable<AdvancedOptions>
    {
        private const string XmlAttributeAssignToMethod = "AssignToMethod";
        private const string XmlElement = "AdvancedOptions";
        // persisted properties
        private AssignMethod assignToMethod;

        public AssignMethod AssignToMethod
        {
            get { return assignToMethod; }
            set { assignToMethod = value; }
        }
        #region ILfSerializable Members


        public void ReadXml(System.Xml.XmlReader reader, Version version, System.IServiceProvider provider)
        {
            if (reader.Name == XmlElement)
            {
                // A missing attribute falls back to SaveToFolder.
                assignToMethod = XmlUtility.GetAttributeAsEnum<AssignMethod>(reader, XmlAttributeAssignToMethod,
                    AssignMethod.SaveToFolder);
                // Reads past the element, which WriteXml always writes with no child content.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowExpectedElementError(reader, XmlElement, false);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElement);
            XmlUtility.WriteAttributeString(writer, XmlAttributeAssignToMethod, assignToMethod);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        public AdvancedOptions Clone()
        {
            return (AdvancedOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<AdvancedOptions> Members

        /// <summary>
        /// Equality rests on the one field only. For example, two instances both set to
        /// SaveToFolder are equal whatever else differs at runtime.
        /// </summary>
        public bool Equals(AdvancedOptions other)
        {
            return this.AssignToMethod == other.AssignToMethod;
        }
        #endregion
    }
}
