/*
 * Exposes the EDirectory domains as a configuration section whose single required property,
 * "EDirectoryDomains", holds an EDirectoryDomainCollection.
 */
using Obnevio.Workflow.Configuration.EDirectory;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    public sealed class EDirectorySection : ConfigurationSection
    {
        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty elements;

        public EDirectorySection()
        {
            this.properties = new ConfigurationPropertyCollection();
            this.elements = new ConfigurationProperty("EDirectoryDomains", typeof(EDirectoryDomainCollection), null, ConfigurationPropertyOptions.IsRequired);
            this.properties.Add(this.elements);
        }

        [ConfigurationProperty("EDirectoryDomains")]
        public EDirectoryDomainCollection Elements
        {
            // There is no setter, so callers reach the domain collection only through this getter
            // and cannot replace it.
            get
            {
                return (EDirectoryDomainCollection)base[elements];
            }
        }
    }
}
