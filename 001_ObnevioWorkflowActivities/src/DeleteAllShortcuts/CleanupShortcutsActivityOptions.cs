using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// Holds one GUID that picks out which recorded shortcuts belong to this cleanup.
    /// </summary>
    [PrimitiveSerializable]
    [Serializable]
    public class CleanupShortcutsActivityOptions : ILfSerializable, ICloneable
    {
        #region Public Members
        /// <summary>
        /// Element name of the serialized object
        /// </summary>
        public const string XmlElementName = "Options";


        /// <summary>
        /// Attribute name of the serialized object
        /// </summary>
        public const string XmlAttributeId = "SubscriptionId";

        #endregion

        #region Member Variables
        /// <summary>
        /// Starts as Guid.Empty until a value is assigned or read.
        /// </summary>
        private Guid subscriptionId = new Guid();
        #endregion

        #region Public Properties
        public Guid SubscriptionId
        {
            get { return subscriptionId; }
            set { subscriptionId = value; }
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Deserializes the attributes and elements for the current options
        /// </summary>
        /// <param name="reader">The XmlReader that contains the elements to read</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The id is stored as an attribute on an empty element, so there are no children
                // to read.
                subscriptionId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeId);
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
            }
        }

        /// <summary>
        /// Serializes the attributes and elements to the specified XmlWriter
        /// </summary>
        /// <param name="writer">The XmlWriter to which you want to write</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes a single empty element with one attribute; ReadXml expects that shape.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, subscriptionId);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a shallow copy of the current task options
        /// </summary>
        public CleanupShortcutsActivityOptions Clone()
        {
            // A shallow copy is enough because the only field is a Guid value.
            return this.MemberwiseClone() as CleanupShortcutsActivityOptions;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
