/*
 * Defines configuration elements for an Active Directory domain. The domain element holds name,
 * display text, protocol and domain, plus nested network, filter and user-property elements. The
 * network element holds credentials and authentication types, and the filter element holds an LDAP
 * search filter. Each element stores its values through the base ConfigurationElement indexer,
 * keyed by ConfigurationProperty objects made in its constructor. Each also writes and reads
 * itself as XML through ILfSerializable, and ReadXml must consume elements in exactly the order
 * WriteXml emits them, because the readers move forward by position rather than looking elements
 * up by name.
 */
using System;
using System.Configuration;
using System.DirectoryServices;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Configuration.ActiveDirectory
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class ActiveDirectoryDomainElement : ConfigurationElement, Obnevio.Configuration.IObjectWithKey, ILfSerializable
    {
        /// <summary>
        /// Tag that WriteXml emits and that ReadXml requires at the reader's current position; on
        /// any other name ReadXml reads nothing and leaves the reader where it was.
        /// </summary>
        public const string XmlElementName = "activeDirectoryDomain";

        /// <summary>
        /// Property definitions that act as keys into the base indexer; the typed properties below
        /// read and write through them.
        /// </summary>
        private readonly ConfigurationProperty name;
        private readonly ConfigurationProperty display;
        private readonly ConfigurationProperty protocol;
        private readonly ConfigurationProperty domain;
        private readonly ConfigurationProperty network;
        private readonly ConfigurationProperty filter;
        private readonly ConfigurationProperty userProperties;

        private ConfigurationPropertyCollection properties;

        public ActiveDirectoryDomainElement()
        {
            properties = new ConfigurationPropertyCollection();
            // Name is required and is the key, the same value IObjectWithKey.Key returns.
            name = new ConfigurationProperty("name", typeof(string), String.Empty, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            display = new ConfigurationProperty("display", typeof(string), String.Empty, ConfigurationPropertyOptions.None);
            protocol = new ConfigurationProperty("protocol", typeof(string), "LDAP://", ConfigurationPropertyOptions.IsRequired);
            domain = new ConfigurationProperty("domain", typeof(string), System.Environment.UserDomainName, ConfigurationPropertyOptions.None);
            network = new ConfigurationProperty("network", typeof(ActiveDirectoryNetworkElement), null, ConfigurationPropertyOptions.None);
            filter = new ConfigurationProperty("filter", typeof(ActiveDirectoryFilterElement), null, ConfigurationPropertyOptions.None);
            userProperties = new ConfigurationProperty("properties", typeof(UserProviderPropertyCollectionElement), null, ConfigurationPropertyOptions.IsRequired);

            properties.Add(name);
            properties.Add(display);
            properties.Add(protocol);
            properties.Add(domain);
            properties.Add(network);
            properties.Add(filter);
            properties.Add(userProperties);
        }

        [ConfigurationProperty("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[name]; }
            set { this[name] = value; }
        }

        [ConfigurationProperty("display")]
        public string Display
        {
            get { return (string)this[display]; }
            set { this[display] = value; }
        }

        [ConfigurationProperty("protocol", DefaultValue = "LDAP://", IsRequired = true)]
        public string Protocol
        {
            get { return (string)this[protocol]; }
            set { this[protocol] = value; }
        }

        [ConfigurationProperty("domain")]
        public string Domain
        {
            get { return (string)this[domain]; }
            set { this[domain] = value; }
        }

        [ConfigurationProperty("network")]
        public ActiveDirectoryNetworkElement Network
        {
            get { return (ActiveDirectoryNetworkElement)this[network]; }
            set { this[network] = value; }
        }

        [ConfigurationProperty("filter")]
        public ActiveDirectoryFilterElement Filter
        {
            get { return (ActiveDirectoryFilterElement)this[filter]; }
            set { this[filter] = value; }
        }

        [ConfigurationProperty("properties", IsRequired = true)]
        public UserProviderPropertyCollectionElement UserProperties
        {
            get { return (UserProviderPropertyCollectionElement)this[userProperties]; }
            set { this[userProperties] = value; }
        }

        #region IObjectWithKey implementation
        /// <summary>
        /// Explicit implementation, so callers see the key only through the interface; it is the
        /// Name value.
        /// </summary>
        string Obnevio.Configuration.IObjectWithKey.Key
        {
            get { return this.Name; }
        }
        #endregion

        #region ILfSerializable implementation
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps into the element. The four strings are then read by position, so their
                // element names are not checked, only the order name, display, protocol, domain.
                reader.Read();

                Name = reader.ReadElementContentAsString();
                Display = reader.ReadElementContentAsString();
                Protocol = reader.ReadElementContentAsString();
                Domain = reader.ReadElementContentAsString();

                // Each nested element sits inside a wrapper written by WriteXml. An empty wrapper,
                // written when the child was null, is stepped over and the property keeps its
                // current value. A non-empty one is entered, its child parses itself and
                // ReadEndElement closes the wrapper:
                // <network><activeDirectoryNetwork>...</activeDirectoryNetwork></network> sets
                // Network, while <network /> leaves it.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();

                if (isEmpty == false)
                {
                    Network = new ActiveDirectoryNetworkElement();
                    Network.ReadXml(reader, version, provider);

                    reader.ReadEndElement();
                }

                isEmpty = reader.IsEmptyElement;
                reader.Read();

                if (isEmpty == false)
                {
                    Filter = new ActiveDirectoryFilterElement();
                    Filter.ReadXml(reader, version, provider);

                    reader.ReadEndElement();
                }

                isEmpty = reader.IsEmptyElement;
                reader.Read();

                if (isEmpty == false)
                {
                    UserProperties = new UserProviderPropertyCollectionElement();
                    UserProperties.ReadXml(reader, version, provider);

                    reader.ReadEndElement();
                }

                // Closes activeDirectoryDomain so the reader ends positioned after it.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the order ReadXml expects: four string elements, then the network, filter and
        /// properties wrappers, all inside activeDirectoryDomain.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ActiveDirectoryDomainElement.XmlElementName);

            writer.WriteElementString("name", Name);
            writer.WriteElementString("display", this.Display);
            writer.WriteElementString("protocol", this.Protocol);
            writer.WriteElementString("domain", Domain);

            // The wrappers are written even for null children, so the reader always finds all
            // three in the same order.
            writer.WriteStartElement("network");
            if (this.Network != null)
                this.Network.WriteXml(writer, provider);
            writer.WriteEndElement();

            writer.WriteStartElement("filter");
            if (Filter != null)
                Filter.WriteXml(writer, provider);
            writer.WriteEndElement();

            writer.WriteStartElement("properties");
            if (UserProperties != null)
                UserProperties.WriteXml(writer, provider);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion ILfSerializable implementation
    }

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class ActiveDirectoryFilterElement : ConfigurationElement, ILfSerializable
    {
        public const string XmlElementName = "activeDirectoryFilter";
        private ConfigurationProperty value;

        public ActiveDirectoryFilterElement()
        {
            // The default filter matches entries that are users of category person, or groups.
            value = new ConfigurationProperty("value", typeof(string), "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))", ConfigurationPropertyOptions.None);
        }

        [ConfigurationProperty("value", DefaultValue = "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))")]
        public string Value
        {
            get { return (string)this[this.value]; }
            set { this[this.value] = value; }
        }

        #region ILfSerializable implementation
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // Reads the single value element by position, then closes activeDirectoryFilter.
                Value = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Produces
        /// &lt;activeDirectoryFilter&gt;&lt;value&gt;...&lt;/value&gt;&lt;/activeDirectoryFilter&gt;,
        /// the shape ReadXml consumes.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString("value", Value);
            
            writer.WriteEndElement();
        }
        #endregion ILfSerializable implementation
    }

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class ActiveDirectoryNetworkElement : ConfigurationElement, ILfSerializable
    {
        public const string XmlElementName = "activeDirectoryNetwork";

        private readonly ConfigurationProperty user;
        private readonly ConfigurationProperty password;
        private readonly ConfigurationProperty isProtected;
        private readonly ConfigurationProperty authType;

        private ConfigurationPropertyCollection properties;

        public ActiveDirectoryNetworkElement()
        {
            properties = new ConfigurationPropertyCollection();
            user = new ConfigurationProperty("user", typeof(string), String.Empty, ConfigurationPropertyOptions.IsRequired);
            password = new ConfigurationProperty("password", typeof(string), String.Empty, ConfigurationPropertyOptions.IsRequired);
            // isProtected defaults to false, meaning the stored password text is used as is.
            // authenticationTypes defaults to empty here, which the AuthenticationTypes property
            // maps to Secure.
            isProtected = new ConfigurationProperty("isProtected", typeof(bool), false, ConfigurationPropertyOptions.None);
            authType = new ConfigurationProperty("authenticationTypes", typeof(string), String.Empty, ConfigurationPropertyOptions.None);

            properties.Add(user);
            properties.Add(password);
            properties.Add(isProtected);
            properties.Add(authType);
        }

        [ConfigurationProperty("user", DefaultValue = "", IsRequired = true)]
        public string User
        {
            get { return (string)this[user]; }
            set { this[user] = value; }
        }
        [ConfigurationProperty("isProtected", DefaultValue = false, IsRequired = false)]
        public bool IsProtected
        {
            get { return (bool)this[isProtected]; }
            set { this[isProtected] = value; }
        }

        /// <summary>
        /// Raw password text as kept in configuration; the Password property interprets it
        /// according to IsProtected.
        /// </summary>
        [ConfigurationProperty("password", IsRequired = true)]
        public string InternalPassword
        {
            get
            {
                return (string)this[password];
            }
            set
            {
                this[password] = value;
            }
        }

        /// <summary>
        /// Wraps the stored text in an Obnevio.SecureString: when IsProtected is true the text goes
        /// to AssignKey on an empty instance, otherwise straight to the constructor. Setting the
        /// property stores the value's Cipher and turns IsProtected on, so a later get takes the
        /// AssignKey path.
        /// </summary>
        public SecureString Password
        {
            get
            {
                // get cipher value from xml configuration
                string cipher = InternalPassword;

                // if the IsProtected flag is set then decrypt and return the result
                if (IsProtected == true)
                {
                    SecureString result = new Obnevio.SecureString();
                    result.AssignKey(cipher);
                    return result;
                }
                else
                {
                    return new Obnevio.SecureString(cipher);
                }
            }
            set
            {
                IsProtected = true;
                InternalPassword = value.Cipher;
            }
        }

        [ConfigurationProperty("authenticationTypes", IsRequired = false, DefaultValue = "Secure")]
        public string Authentication
        {
            get
            {
                return (string)this[authType];
            }
            set
            {
                this[authType] = value;
            }
        }

        public AuthenticationTypes AuthenticationTypes
        {
            get
            {
                // A null or empty setting means Secure. Other text is parsed ignoring case, so a
                // flags combination such as "Secure, Sealing" works, and an unknown name throws
                // ArgumentException. The setter writes the enum's ToString form, which Enum.Parse
                // reads back.
                if (String.IsNullOrEmpty(this.Authentication))
                {
                    return AuthenticationTypes.Secure;
                }
                else
                {
                    return (AuthenticationTypes) Enum.Parse(typeof(AuthenticationTypes), this.Authentication, true);
                }
            }
            set
            {
                this.Authentication = value.ToString();
            }
        }

        #region ILfSerializable implementation
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Reads in the order WriteXml writes: user, isProtected, password,
                // authenticationTypes. isProtected must be valid xs:boolean text such as "true" or
                // "false".
                reader.Read();

                this.User = reader.ReadElementContentAsString();
                this.IsProtected = reader.ReadElementContentAsBoolean();
                this.InternalPassword = reader.ReadElementContentAsString();
                this.Authentication = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the four values in the order ReadXml reads them back, inside
        /// activeDirectoryNetwork.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString("user", this.User);
            Obnevio.Serialization.XmlUtility.WriteElementString(writer, "isProtected", this.IsProtected);
            writer.WriteElementString("password", this.InternalPassword);
            writer.WriteElementString("authenticationTypes", this.Authentication);
            writer.WriteEndElement();
        }
        #endregion ILfSerializable implementation
    }
}
