using System;
using System.Configuration;
using Obnevio.Configuration;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Configuration.EDirectory;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// This is not really a Collection, more like a horde of user provider runtime
    /// properties.
    /// </summary>
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class UserProviderPropertyCollectionElement : ElementCollection<UserProviderPropertyElement>, ILfSerializable
    {
        /// <summary>
        /// Xml Element name for element
        /// </summary>
        public const string XmlElementName = @"userProviderProperties";
        /// <summary>
        /// Maps the standard user fields to provider property names through attributes, and also
        /// holds a keyed list of property children.
        /// </summary>
        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty idProperty;
        private ConfigurationProperty defaultWorkingFolderProperty;
        private ConfigurationProperty emailProperty;
        private ConfigurationProperty accountProperty;
        private ConfigurationProperty displayProperty;
        private ConfigurationProperty managerProperty;

        /// <summary>
        /// The base collection stores its children under the UserProviderPropertyElement name
        /// "property".
        /// </summary>
        public UserProviderPropertyCollectionElement()
            : base(UserProviderPropertyElement.XmlElementName)
        {
            this.properties = new ConfigurationPropertyCollection();
            // All six mapping attributes are required by configuration, but ReadXml may still set
            // them to null when an attribute is missing.
            this.idProperty = new ConfigurationProperty("id", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.defaultWorkingFolderProperty = new ConfigurationProperty("folder", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.emailProperty = new ConfigurationProperty("email", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.accountProperty = new ConfigurationProperty("account", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.displayProperty = new ConfigurationProperty("display", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.managerProperty = new ConfigurationProperty("manager", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);

            this.properties.Add(this.idProperty);
            this.properties.Add(this.defaultWorkingFolderProperty);
            this.properties.Add(this.emailProperty);
            this.properties.Add(this.accountProperty);
            this.properties.Add(this.displayProperty);
            this.properties.Add(this.managerProperty);
        }

        /// <summary>
        /// identifier
        /// </summary>
        [ConfigurationPropertyAttribute("id", IsRequired = true)]
        public string Id
        {
            get { return (string)base[idProperty]; }
            set { base[idProperty] = value; }
        }

        /// <summary>
        /// the folder name or id depending on the repository protocol to save the working folder property on
        /// </summary>
        [ConfigurationPropertyAttribute("folder", IsRequired = true)]
        public string WorkingFolder
        {
            get { return (string)base[defaultWorkingFolderProperty]; }
            set { base[defaultWorkingFolderProperty] = value; }
        }

        /// <summary>
        /// email
        /// </summary>
        [ConfigurationPropertyAttribute("email", IsRequired = true)]
        public string Email
        {
            get { return (string)base[emailProperty]; }
            set { base[emailProperty] = value; }
        }

        /// <summary>
        /// account name for matching user id for security primitives in the component framework,
        /// for example it is the sAMAccount name and accountName for the ed.., 
        /// </summary>
        [ConfigurationPropertyAttribute("account", IsRequired = true)]
        public string Account
        {
            get { return (string)base[accountProperty]; }
            set { base[accountProperty] = value; }
        }

        /// <summary>
        /// displayname stores the standard display name according to the native naming conventions of the repository, example for ads it is the DisplayName property for ed it maps to the cn property.
        /// </summary>
        [ConfigurationPropertyAttribute("display", IsRequired = true)]
        public string Display
        {
            get { return (string)base[displayProperty]; }
            set { base[displayProperty] = value; }
        }

        /// <summary>
        /// manager
        /// </summary>
        [ConfigurationPropertyAttribute("manager", IsRequired = true)]
        public string Manager
        {
            get { return (string)base[managerProperty]; }
            set { base[managerProperty] = value; }
        }
        #region ILfSerializable members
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
            // When the reader is on a different element, nothing is read and the reader does not
            // move.
            if (reader.Name == XmlElementName)
            {
                // Each GetAttribute call returns null for an absent attribute, and that null is
                // stored as it is.
                this.Id = reader.GetAttribute("id");
                this.WorkingFolder = reader.GetAttribute("folder");
                this.Email = reader.GetAttribute("email");
                this.Account = reader.GetAttribute("account");
                this.Display = reader.GetAttribute("display");
                this.Manager = reader.GetAttribute("manager");

                // Emptiness is captured before Read, because <userProviderProperties/> has no
                // children and no end tag to consume.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    // Written as a do-while, so a non-empty element is assumed to start with a
                    // child; each child read advances the reader.
                    do
                    {
                        UserProviderPropertyElement element = new UserProviderPropertyElement();
                        element.ReadXml(reader, version, provider);
                        // Add goes through the keyed base, so a repeated property name may collide
                        // with an existing entry.
                        base.Add(element);
                    } while (reader.Name != XmlElementName && reader.NodeType == XmlNodeType.Element);
                    // Consumes the closing userProviderProperties tag that the loop stopped on.
                    reader.ReadEndElement(); // this element
                }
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
            // The mapping values go out as attributes and the children follow as property
            // elements, matching what ReadXml expects.
            writer.WriteAttributeString("id", this.Id);
            writer.WriteAttributeString("folder", this.WorkingFolder);
            writer.WriteAttributeString("email", this.Email);
            writer.WriteAttributeString("account", this.Account);
            writer.WriteAttributeString("display", this.Display);
            writer.WriteAttributeString("manager", this.Manager);

            foreach (UserProviderPropertyElement element in this)
            {
                element.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
