using System.Configuration;
using Obnevio.Workflow.Configuration.ActiveDirectory;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Section in app.config which contains Active Directory configuration.
    /// </summary>
    public sealed class ActiveDirectorySection : ConfigurationSection
    {
        #region Constructors

        /// <summary>
        /// Creates a new active directory section in the app.config.
        /// Should only be called by the system.
        /// </summary>
        public ActiveDirectorySection()
            : base()
        {
            // Properties are registered in code through a ConfigurationPropertyCollection; the
            // element is required, so configuration loading fails when ActiveDirectoryDomains is
            // missing.
            properties = new ConfigurationPropertyCollection();
            elements = new ConfigurationProperty(
               "ActiveDirectoryDomains",
               typeof(ActiveDirectoryDomainCollection),
               null,
               ConfigurationPropertyOptions.IsRequired);

            properties.Add(elements);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Contains a list of Active Directory domains.
        /// </summary>
        [ConfigurationProperty("ActiveDirectoryDomains")]
        public ActiveDirectoryDomainCollection Elements
        {
            // Reads through the registered ConfigurationProperty object rather than looking the
            // element up by its name.
            get { return (ActiveDirectoryDomainCollection)this[elements]; }
        }
        #endregion

        #region Class Fields and Properties

        private ConfigurationPropertyCollection properties;
        private ConfigurationProperty elements;

        #endregion


    }


}
