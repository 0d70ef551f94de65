/*
 * Describes one EDirectory domain as a configuration element: a required name that acts as its
 * key, a server, a distinguished name, a protocol, and nested network, filter and user-property
 * elements. The constructor builds one ConfigurationProperty per setting with its default and
 * options. Each public accessor reads and writes the stored value by indexing the base with that
 * same descriptor object. The ConfigurationPropertyAttribute on each accessor repeats the name and
 * defaults given to the descriptors. Through IObjectWithKey the domain exposes its Name as its
 * key.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using Obnevio.Serialization;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration.EDirectory
{
    [System.Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public sealed class EDirectoryDomainElement : ConfigurationElement, IObjectWithKey
    {
        private ConfigurationPropertyCollection properties;
        /// <summary>
        /// Each descriptor is both the definition of a setting and the key the accessors pass to
        /// the base indexer, so the constructor must create all of them before any accessor is
        /// used.
        /// </summary>
        private readonly ConfigurationProperty name;
        private readonly ConfigurationProperty server;
        private readonly ConfigurationProperty distinguished;
        private readonly ConfigurationProperty protocol;
        private readonly ConfigurationProperty network;
        private readonly ConfigurationProperty filter;
        private readonly ConfigurationProperty userProperties;

        public EDirectoryDomainElement()
        {
            this.properties = new ConfigurationPropertyCollection();
            // Name is required and marked as the key, with an empty-string default until
            // configuration supplies a value.
            this.name = new ConfigurationProperty("name", typeof(string), string.Empty, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            this.server = new ConfigurationProperty("server", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            this.distinguished = new ConfigurationProperty("distinguished", typeof(string), string.Empty, ConfigurationPropertyOptions.None);
            this.protocol = new ConfigurationProperty("protocol", typeof(string), "LDAP://", ConfigurationPropertyOptions.IsRequired);
            // Network and filter are optional nested elements with null defaults. The required
            // child is named "properties" in configuration although the member exposing it is
            // UserProperties.
            this.network = new ConfigurationProperty("network", typeof(EDirectoryNetworkElement), null, ConfigurationPropertyOptions.None);
            this.filter = new ConfigurationProperty("filter", typeof(EDirectoryFilterElement), null, ConfigurationPropertyOptions.None);
            this.userProperties = new ConfigurationProperty("properties", typeof(UserProviderPropertyCollectionElement), null, ConfigurationPropertyOptions.IsRequired);
            this.properties.Add(this.name);
            this.properties.Add(this.server);
            this.properties.Add(this.distinguished);
            this.properties.Add(this.protocol);
            this.properties.Add(this.network);
            this.properties.Add(this.filter);
            this.properties.Add(this.userProperties);
        }

        /// <summary>
        /// Name for directory domain
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)base[this.name]; }
            set { base[this.name] = value; }
        }

        /// <summary>
        /// Directory server protocol
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("protocol", DefaultValue = "LDAP://", IsRequired = true)]
        public string Protocol
        {
            get { return (string)base[this.protocol]; }
            set { base[this.protocol] = value; }
        }

        /// <summary>
        /// Directory server
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("server")]
        public string Server
        {
            get { return (string)base[this.server]; }
            set { base[this.server] = value; }
        }

        /// <summary>
        /// Distinguished name of the directory domain
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("distinguished")]
        public string Distinguished
        {
            get { return (string)base[this.distinguished]; }
            set { base[this.distinguished] = value; }
        }

        /// <summary>
        /// Network properties element
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("network")]
        public EDirectoryNetworkElement Network
        {
            // The cast assumes that the value stored under "network" is an
            // EDirectoryNetworkElement, the type the descriptor declares.
            get { return (EDirectoryNetworkElement)base[this.network]; }
            set { base[this.network] = value; }
        }

        /// <summary>
        /// Filter properties element
        /// </summary>
        [System.Configuration.ConfigurationPropertyAttribute("filter")]
        public EDirectoryFilterElement Filter
        {
            get { return (EDirectoryFilterElement)base[this.filter]; }
            set { base[this.filter] = value; }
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

        #region IObjectWithKey<string>
        /// <summary>
        /// Explicit implementation, so Key is visible only through IObjectWithKey. It returns Name,
        /// so renaming a domain also changes its key.
        /// </summary>
        string IObjectWithKey.Key
        {
            get { return this.Name; }
        }
        #endregion
    }
}
