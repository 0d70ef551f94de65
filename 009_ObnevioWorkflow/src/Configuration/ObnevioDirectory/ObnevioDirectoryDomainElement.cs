using System.Xml;
using System;
using System.ComponentModel;
using System.Configuration;
using Obnevio.Serialization;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration.ObnevioDirectory
{
    /// <summary>
    /// Describes one repository directory domain: its key name, an optional display text, the
    /// network login and the user property mapping.
    /// </summary>
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class ObnevioDirectoryDomainElement : ConfigurationElement, IObjectWithKey, ILfSerializable
    {
        /// <summary>
        /// Xml Element name for element
        /// </summary>
        public const string XmlElementName = @"obnevioDirectoryDomain";
        /// <summary>
        /// Only name, display and properties are added to this collection below, so network is
        /// declared here but not registered in it.
        /// </summary>
        private ConfigurationPropertyCollection properties;
        private readonly ConfigurationProperty name;
        private readonly ConfigurationProperty display;
        private readonly ConfigurationProperty network;
        private readonly ConfigurationProperty userProperties;

        public ObnevioDirectoryDomainElement()
        {
            this.properties = new ConfigurationPropertyCollection();
            // Name is the collection key, so two domains with the same name collide in the owning
            // collection.
            this.name = new ConfigurationProperty("name", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            this.display = new ConfigurationProperty("display", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            // Declared as required, but never added to the properties collection in this
            // constructor.
            this.network = new ConfigurationProperty("network", typeof(ObnevioDirectoryNetworkElement), null, ConfigurationPropertyOptions.IsRequired);
            this.userProperties = new ConfigurationProperty("properties", typeof(UserProviderPropertyCollectionElement), null, ConfigurationPropertyOptions.IsRequired);
            this.properties.Add(this.name);
            this.properties.Add(this.display);
            this.properties.Add(this.userProperties);
        }

        /// <summary>
        /// Name for directory domain
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            // Gives the string empty default when the attribute is absent, and the same value
            // serves as the IObjectWithKey key.
            get { return (string)base[this.name]; }
            set { base[this.name] = value; }
        }

        /// <summary>
        /// Optional Display name for directory
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("display")]
        public string Display
        {
            get { return (string)base[this.display]; }
            set { base[this.display] = value; }
        }

        /// <summary>
        /// Properties defined by the user for this domain
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("properties", IsRequired = true)]
        public UserProviderPropertyCollectionElement UserProperties
        {
            get { return (UserProviderPropertyCollectionElement)base[this.userProperties]; }
            set { base[this.userProperties] = value; }
        }

        /// <summary>
        /// Network properties element
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("network", IsRequired = true)]
        public ObnevioDirectoryNetworkElement Network
        {
            // This is the only getter whose property object is not in the registered collection,
            // so depending on how the base resolves it, this lookup may not behave like the
            // others.
            get { return (ObnevioDirectoryNetworkElement)base[this.network]; }
            set { base[this.network] = value; }
        }

        #region IObjectWithKey<string>
        string IObjectWithKey.Key
        {
            // The key is taken straight from Name, so renaming a domain changes its identity in
            // the collection.
            get { return this.Name; }
        }
        #endregion

        #region ILfSerializable
        /// <summary>
        /// Reads from a XmlReader and populates the object from xml.
        /// </summary>
        /// <param name="reader">the reader whose position is at the element whose name will match
        /// <see cref="XmlElementName"/></param>
        /// <param name="version">Version of the object Xml at the time of the serialization.
        /// use it to determine how to create the object from xml.</param>
        /// <param name="provider">Contains information for type converters to use to handle special
        /// serialization cases the common framework does not know about ahead of time, such as
        /// deserialization requiring a reference to an IResourceLocator in the app code. This is
        /// normally the same as the provider that was passed to SetXml</param>
        /// <exception cref="ArgumentNullException">reader or provider</exception>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing when the reader is not on this element, which leaves the object
            // unchanged and the reader unmoved.
            if (reader.Name == XmlElementName)
            {
                reader.Read();  // skip this element tag
                // The order is fixed to match WriteXml: name, display, network, properties; a
                // reordered document throws from ReadElementContentAs.
                this.Name = reader.ReadElementContentAsString();
                this.Display = reader.ReadElementContentAsString();

                // An empty <network/> has no end tag, so the emptiness is recorded before Read
                // moves past the start tag.
                bool reading = reader.IsEmptyElement;
                reader.Read();
                if (!reading)
                {
                    this.Network = new ObnevioDirectoryNetworkElement();
                    // Assumes the inner obnevioDirectoryNetwork element follows straight after
                    // the network start tag.
                    this.Network.ReadXml(reader, version, provider);
                    // Closes the <network> wrapper that WriteXml emits around the inner element.
                    reader.ReadEndElement();
                }

                // The same pattern applies to the properties wrapper: an empty <properties/> keeps
                // the default and no new instance is created.
                reading = reader.IsEmptyElement;
                reader.Read();
                if (!reading)
                {
                    this.UserProperties = new UserProviderPropertyCollectionElement();
                    this.UserProperties.ReadXml(reader, version, provider);
                    reader.ReadEndElement();
                }

                // Consumes this element's own end tag so the caller's reader is positioned after
                // it.
                reader.ReadEndElement(); // this element
            }
        }

        /// <summary>
        /// Writes an xml representation of this object
        /// </summary>
        /// <param name="writer">Xml writer</param>
        /// <param name="provider">Contains information for type converters to use to handle special
        /// serialization cases the common framework does not know about ahead of time, such as
        /// deserialization requiring a reference to an IResourceLocator in the app code. This is
        /// normally the same as the provider that was passed to SetXml</param>
        /// <exception cref="ArgumentNullException">writer or provider</exception>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString("name", this.Name);
            writer.WriteElementString("display", this.Display);
            // The network wrapper is always written, and when Network is null it comes out empty,
            // which ReadXml then skips.
            writer.WriteStartElement("network");
            if (this.Network != null)
            {
                ((ILfSerializable)this.Network).WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            // Writes the properties wrapper, kept even when empty so ReadXml can expect a fixed
            // sequence of elements.
            writer.WriteStartElement("properties");
            if (this.UserProperties != null)
            {
                ((ILfSerializable)this.UserProperties).WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }
}
