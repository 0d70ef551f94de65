using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// This class contains distributed processing server properties.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.MemberwiseSerializableAttribute, Obnevio.ComponentModel.PrimitiveSerializableAttribute]
    public class DpsServerOptions : ICloneable, ILfSerializable, IEquatable<DpsServerOptions>
    {
        #region Fields
        #region private fields
        /// <summary>
        /// Defaults to true, the same value ReadXml uses when the UseDefault attribute is missing.
        /// </summary>
        private bool useDefault = true;
        #endregion
        #endregion

        #region Constants
        public const string XmlAttributeCustomServerName = "CustomServerName";
        public const string XmlAttributeServerId = "ServerId";
        public const string XmlAttributeUseDefault = "UseDefault";
        public const string XmlElementName = "DpsServerOptions";
        #endregion

        #region Properties
        #region public properties

        /// <summary>
        /// Written as the ServerId attribute. A missing attribute reads back as an empty string,
        /// and Equals treats an empty string as different from null.
        /// </summary>
        string internalID;
        /// <summary>
        /// Gets or sets the internal ID.
        /// </summary>
        /// <value>The internal ID.</value>
        public string InternalID
        {
            get { return internalID;}
            set { internalID = value;}
        }

        public bool UseDefault
        {
            get
            {
                return this.useDefault;
            }
            set
            {
                this.useDefault = value;
            }
        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Makes a shallow copy of this server options object.
        /// </summary>
        /// <returns>The newly cloned object.</returns>
        public DpsServerOptions Clone()
        {
            // The only fields are a string and a bool, so the copy shares no mutable state with
            // the original.
            return (DpsServerOptions)this.MemberwiseClone();
        }

        #region IEquatable<DpsServerOptions> Members

        /// <summary>
        /// Determines whether this active DPS server is equally to the specified active DPS server.
        /// </summary>
        /// <param name="other">The other DPS server.</param>
        /// <returns><c>true</c> if this DPS server is equally to the other DPS server; otherwise, <c>false</c>.</returns>
        public bool Equals(DpsServerOptions other)
        {
            // other must not be null, since it is dereferenced without a check. The ID comparison
            // is ordinal, so letter case matters.
            return
                string.Equals(this.InternalID, other.InternalID) &&
                this.UseDefault == other.UseDefault;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Read in the contents from an xml, and fill the instance.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <param name="version">The version of the reader content.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be on a DpsServerOptions element. Any other element raises an
            // unexpected-element error.
            if (reader.Name == XmlElementName)
            {
                this.internalID = XmlUtility.GetAttributeAsString(reader, XmlAttributeServerId, string.Empty);
                this.useDefault = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseDefault, true);
                // The element is expected to have no content. The reader moves past it, ready for
                // the caller's next node.
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        /// <summary>
        /// Write the instance to the xml writer.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // XmlWriter writes a null value as an empty attribute, so a null ID comes back as an
            // empty string.
            writer.WriteAttributeString(XmlAttributeServerId, this.internalID);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseDefault, this.useDefault);

            writer.WriteEndElement(); // DpsServerOptions
        }

        #endregion

        #endregion
    }
}
