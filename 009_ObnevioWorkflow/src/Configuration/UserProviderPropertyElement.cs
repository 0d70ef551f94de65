using System;
using System.Configuration;
using Obnevio.Configuration;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Maps one user property: its key name, display text, provider lookup name, app lookup
    /// pattern, read-only flag and converter type.
    /// </summary>
    public sealed class UserProviderPropertyElement : ConfigurationElement, IObjectWithKey, ILfSerializable
    {
        /// <summary>
        /// Xml Element name for element
        /// </summary>
        public const string XmlElementName = @"property";
        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty name;
        private ConfigurationProperty display;
        private ConfigurationProperty isReadonly;
        private ConfigurationProperty appProvider;
        private ConfigurationProperty searchKey;
        private ConfigurationProperty typeConverter;

        public UserProviderPropertyElement()
        {
            this.properties = new ConfigurationPropertyCollection();

            // Name is both required and the key, so within one collection the names must be
            // unique.
            this.name = new ConfigurationProperty("name", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            this.display = new ConfigurationProperty("display", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            this.searchKey = new ConfigurationProperty("search", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            this.appProvider = new ConfigurationProperty("appProvider", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            // Readonly defaults to false when the attribute is missing.
            this.isReadonly = new ConfigurationProperty("readonly", typeof(bool), false, ConfigurationPropertyOptions.None);
            this.typeConverter = new ConfigurationProperty("converter", typeof(string), string.Empty, ConfigurationPropertyOptions.None);

            this.properties.Add(this.name);
            this.properties.Add(this.display);
            this.properties.Add(this.searchKey);
            this.properties.Add(this.appProvider);
            this.properties.Add(this.isReadonly);
            this.properties.Add(this.typeConverter);
        }

        /// <summary>
        /// property name
        /// </summary>
        [ConfigurationPropertyAttribute("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)base[name]; }
            set { base[name] = value; }
        }

        /// <summary>
        /// display name for the user property
        /// </summary>
        [ConfigurationPropertyAttribute("display")]
        public string Display
        {
            get { return (string)base[display]; }
            set { base[display] = value; }
        }

        /// <summary>
        /// the internal name from the underlying provider used to lookup the value
        /// </summary>
        [ConfigurationPropertyAttribute("search")]
        public string SearchName
        {
            get { return (string)base[searchKey]; }
            set { base[searchKey] = value; }
        }

        /// <summary>
        /// This is an optional field, the appProvider first tries to locate a lookup key that has the following pattern:
        /// ".*->ldapname->workfolowpropertyname" for example AppProvider property would map user id to a userid by first doing a lookup on "objectSid->UserId" and if one is not present trying "cn->UserId"
        /// </summary>
        [ConfigurationPropertyAttribute("appProvider")]
        public string AppProvider
        {
            get { return (string)base[appProvider]; }
            set { base[appProvider] = value; }
        }

        /// <summary>
        /// is this value read only
        /// </summary>
        [ConfigurationPropertyAttribute("readonly")]
        public bool IsValueReadOnly
        {
            get { return (bool)base[isReadonly]; }
            set { base[isReadonly] = value; }
        }

        /// <summary>
        /// serialized name of a type implementing IValueConverter to call
        /// </summary>
        [ConfigurationPropertyAttribute("converter")]
        public string TypeConverter
        {
            get { return (string)base[typeConverter]; }
            set { base[typeConverter] = value; }
        }
        
        public Type TypeConverterType
        {
            get
            {
                // The converter type is resolved from the stored string on every read; an empty
                // converter name is handed to TypeGetter as it is.
                return TypeGetter.GetType(this.TypeConverter);
            }
        }
        #region IObjectWithKey<string>
        public string Key
        {
            // The key is taken from Name, so the collection indexes properties by name.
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
            // The reader is not moved when it is positioned on another element.
            if (reader.Name == XmlElementName)
            {
                this.Name = reader.GetAttribute("name");
                this.Display = reader.GetAttribute("display");
                this.SearchName = reader.GetAttribute("search");
                this.AppProvider = reader.GetAttribute("appProvider");
                // Readonly is read through XmlUtility, while the string attributes come back null
                // when absent.
                this.IsValueReadOnly = XmlUtility.GetAttributeAsBoolean(reader, "readonly");
                this.TypeConverter = reader.GetAttribute("converter");
                // A single Read steps past the start tag, which assumes an empty <property/>
                // element; any child content or end tag is left for the caller's loop to handle.
                reader.Read();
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
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("display", this.Display);
            writer.WriteAttributeString("search", this.SearchName);
            writer.WriteAttributeString("appProvider", this.AppProvider);
            // The boolean is written through XmlUtility so that GetAttributeAsBoolean can read it
            // back.
            XmlUtility.WriteAttributeString(writer, "readonly", this.IsValueReadOnly);
            writer.WriteAttributeString("converter", this.TypeConverter);
            writer.WriteEndElement();
        }
        #endregion
    }
}
