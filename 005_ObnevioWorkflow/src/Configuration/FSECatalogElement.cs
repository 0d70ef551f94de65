/*
 * Maps a nested configuration element with optional name and id attributes, both defaulting to an
 * empty string, onto typed properties. Each property reads and writes through the base element's
 * string-keyed indexer, and the owning section exposes the element as its catalog entry.
 */
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Provides a configuration element to automatically create an FSE catalog when establishing an FSE connection.
    /// </summary>
    public class FSECatalogElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the name of the catalog.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false, DefaultValue = "")]
        public string CatalogName
        {
            get
            {
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Guid to be associated with the catalog when automatically creating the catalog.
        /// </summary>
        [ConfigurationProperty("id", IsRequired = false, DefaultValue = "")]
        public string CatalogId
        {
            get
            {
                // Stored as plain text; nothing here checks that the value parses as a Guid.
                return (string)this["id"];
            }
            set
            {
                this["id"] = value;
            }
        }
    }
}
