using Obnevio.Serialization;
using System;
using System.Configuration;
using System.Xml;

namespace Obnevio.Workflow.Configuration.ObnevioDirectory
{
    /// <summary>
    /// Login data for the repository server: server, repository, user, password, and flags for
    /// protection and session mode.
    /// </summary>
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class ObnevioDirectoryNetworkElement : ConfigurationElement, ILfSerializable
    {
        /// <summary>
        /// Xml Element name for element
        /// </summary>
        public const string XmlElementName = @"obnevioDirectoryNetwork";

        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty server;
        private ConfigurationProperty repository;
        private ConfigurationProperty user;
        private ConfigurationProperty password;
        private ConfigurationProperty isProtected;
        private ConfigurationProperty readwrite;
        private ConfigurationProperty shared;

        public ObnevioDirectoryNetworkElement()
        {
            this.properties = new ConfigurationPropertyCollection();
            // Server, repository, user and password are required and default to the empty string.
            this.server = new ConfigurationProperty("server", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.repository = new ConfigurationProperty("repository", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.user = new ConfigurationProperty("user", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.password = new ConfigurationProperty("password", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired);
            this.isProtected = new ConfigurationProperty("isProtected", typeof(bool), false, ConfigurationPropertyOptions.None);
            // ReadWrite and Shared both default to true when the attributes are missing from the
            // configuration.
            this.readwrite = new ConfigurationProperty("readwrite", typeof(bool), true, ConfigurationPropertyOptions.None);
            this.shared = new ConfigurationProperty("shared", typeof(bool), true, ConfigurationPropertyOptions.None);
            this.properties.Add(this.server);
            this.properties.Add(this.repository);
            this.properties.Add(this.user);
            this.properties.Add(this.password);
            this.properties.Add(this.isProtected);
            this.properties.Add(this.readwrite);
            this.properties.Add(this.shared);
        }

        [System.Configuration.ConfigurationPropertyAttribute("server", DefaultValue = "", IsRequired = true)]
        public string Server
        {
            get { return (string)base[this.server]; }
            set { base[this.server] = value; }
        }

        [System.Configuration.ConfigurationPropertyAttribute("repository", DefaultValue = "", IsRequired = true)]
        public string Repository
        {
            get { return (string)base[this.repository]; }
            set { base[this.repository] = value; }
        }

        [System.Configuration.ConfigurationPropertyAttribute("user", DefaultValue = "", IsRequired = true)]
        public string User
        {
            get { return (string)base[this.user]; }
            set { base[this.user] = value; }
        }

        /// <summary>
        /// Specifies if the BLL password is encrypted
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("isProtected", DefaultValue = false, IsRequired = false)]
        public bool IsProtected
        {
            get { return (bool)base[this.isProtected]; }
            set { base[this.isProtected] = value; }
        }

        /// <summary>
        /// Specifies if the BLL logs in with read/write or read-only
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("readwrite", DefaultValue = true, IsRequired = false)]
        public bool ReadWrite
        {
            get { return (bool)base[this.readwrite]; }
            set { base[this.readwrite] = value; }
        }

        /// <summary>
        /// Specifies if the BLL logs in with a shared session
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("shared", DefaultValue = true, IsRequired = false)]
        public bool Shared
        {
            get { return (bool)base[this.shared]; }
            set { base[this.shared] = value; }
        }

        /// <summary>
        /// The password for the BLL. Depending on the IsProtected property this 
        /// property can be either unencrypted or encrypted.
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("password", IsRequired = true)]
        public string InternalPassword
        {
            // This is the raw stored string; it is cipher text only when IsProtected is true.
            get { return (string)base[password]; }
            set { base[password] = value; }
        }

        /// <summary>
        /// The password for the BLL.
        /// </summary>
        public SecureString Password
        {
            // The form of the password is chosen by IsProtected: when it is set, the stored text
            // goes through AssignKey, otherwise it is wrapped as plain text.
            get
            {
                string p = this.InternalPassword;
                if (this.IsProtected)
                {
                    SecureString s = new SecureString();
                    s.AssignKey(p);
                    return s;
                }
                else
                {
                    return new SecureString(p);
                }
            }
            // Assigning a password always switches to protected storage, so the cipher and the
            // flag have to change together; setting only one of them makes the getter misread the
            // value.
            set
            {
                this.IsProtected = true;
                // Reading value.Cipher throws on a null assignment before anything is stored, but
                // IsProtected has already been set to true.
                this.InternalPassword = value.Cipher;
            }
        }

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
            // Skips the work and leaves the reader unmoved when it is not on a
            // obnevioDirectoryNetwork element.
            if (reader.Name == XmlElementName)
            {
                reader.Read();  // skip this element tag
                // Child elements must come in the exact order WriteXml uses, from server through
                // shared.
                this.Server = reader.ReadElementContentAsString();
                this.Repository = reader.ReadElementContentAsString();
                this.User = reader.ReadElementContentAsString();
                // The password is read before isProtected, and neither is converted, so the stored
                // text is kept verbatim.
                this.InternalPassword = reader.ReadElementContentAsString();
                // The boolean children must hold valid xs:boolean text such as "true" or "0",
                // otherwise ReadElementContentAsBoolean throws.
                this.IsProtected = reader.ReadElementContentAsBoolean();
                this.ReadWrite = reader.ReadElementContentAsBoolean();
                this.Shared = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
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
            writer.WriteElementString("server", this.Server);
            writer.WriteElementString("repository", this.Repository);
            writer.WriteElementString("user", this.User);
            // The stored text is written as it is, either clear or cipher, with isProtected
            // alongside so the value round-trips.
            writer.WriteElementString("password", this.InternalPassword);
            // The boolean values go through XmlUtility so the element text can be read back by
            // ReadElementContentAsBoolean.
            XmlUtility.WriteElementString(writer, "isProtected", this.IsProtected);
            XmlUtility.WriteElementString(writer, "readwrite", this.ReadWrite);
            XmlUtility.WriteElementString(writer, "shared", this.Shared);
            writer.WriteEndElement();
        }
        #endregion
    }
}
