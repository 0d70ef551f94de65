using Obnevio.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a Workflow Subsystem.
    /// </summary>
    public class SubsystemElement : ConfigurationElement, IObjectWithKey
    {
        private ConfigurationProperty name;
        private ConfigurationProperty enabled;
        private ConfigurationProperty type;
        private ConfigurationProperty config;
        /// <summary>
        /// These are filled only while deserializing. Keys are the XML names as read, compared
        /// case-sensitively, and a repeated name overwrites the earlier value.
        /// </summary>
        private Dictionary<string, string> unrecognizedAttributes = new Dictionary<string, string>();
        private Dictionary<string, string> unrecognizedElements = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the SubsystemElement class.
        /// </summary>
        public SubsystemElement()
        {
            // Name is required and is the key, and type is also required. Enabled defaults to true
            // and parameter to empty. The [ConfigurationProperty] names on the properties repeat
            // these XML names, so rename both together.
            this.name = new ConfigurationProperty("name", typeof(string), null,
                ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            
            this.enabled = new ConfigurationProperty("enabled", typeof(bool), true,
                ConfigurationPropertyOptions.None);

            this.type = new ConfigurationProperty("type", typeof(string), string.Empty,
                ConfigurationPropertyOptions.IsRequired);

            this.config = new ConfigurationProperty("parameter", typeof(string), string.Empty,
                ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Gets the key of this element, which is its name.
        /// </summary>
        public string Key
        {
            // The key mirrors Name, so an element without a name has a null key.
            get { return this.Name; }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="ISubsystem" />. Cannot be null or empty.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)base[this.name]; }
            set { base[this.name] = value; }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="ISubsystem" /> is enabled. Can be null. Default is <see langword="true" />.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)base[this.enabled]; }
            set { base[this.enabled] = value; }
        }
        /// <summary>
        /// Gets or sets the type name of the <see cref="ISubsystem" /> to load, in assembly-qualified format. Cannot be null or empty.
        /// </summary>
        [ConfigurationProperty("type")]
        public string Type
        {
            get { return (string)base[this.type]; }
            set { base[this.type] = value; }
        }

        /// <summary>
        /// Gets or sets a string of configuration parameters to pass to the <see cref="ISubsystem" />. Can be null or empty.
        /// </summary>
        [ConfigurationProperty("parameter")]
        public string Config
        {
            get { return (string)base[this.config]; }
            set { base[this.config] = value; }
        }

        /// <summary>
        /// Returns the value of an unrecognized attribute read from the configuration.
        /// </summary>
        /// <param name="attribute">Name of attribute.</param>
        /// <returns>The attribute value, or null if the attribute was not found.</returns>
        public string GetAdditinalAttributeValue(string attribute)
        {
            string attributeXml;
            // On a miss, TryGetValue leaves the out value null, so an absent name returns null.
            this.unrecognizedAttributes.TryGetValue(attribute, out attributeXml);
            return attributeXml;
        }

        /// <summary>
        /// Returns the XML of an unrecognized element read from the configuration.
        /// </summary>
        /// <param name="element">Name of element.</param>
        /// <returns>The element XML, or null if the element was not found.</returns>
        public string GetAdditionalElementXml(string element)
        {
            string elementXml;
            this.unrecognizedElements.TryGetValue(element, out elementXml);
            return elementXml;
        }

        /// <summary>
        /// Stores unrecongized attributes in member dictionary.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        /// <returns>Value indicating if parsing of element should continue.</returns>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            this.unrecognizedAttributes[name] = value;
            // Returning true marks the attribute as handled, so an unknown attribute does not make
            // loading fail.
            return true;
        }

        /// <summary>
        /// Stores unrecognized elements in member dictionary.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <param name="reader">Reader object.</param>
        /// <returns>Value indicating if parsing of element should continue.</returns>
        protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
        {
            // ReadOuterXml captures the element's markup and also moves the reader past it, which
            // returning true requires.
            this.unrecognizedElements[elementName] = reader.ReadOuterXml();
            return true;
        }
    }
}
