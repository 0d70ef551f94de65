/*
 * Builds Active Directory user providers and supplies the default mapping between workflow user
 * properties and directory attributes. A new provider receives the defaults and then loads its
 * properties. An existing provider is rebuilt from its serialized options and keeps the id of its
 * stored record. Each default pairs an internal Name and a localized Display text with a
 * SearchValue naming a directory attribute, such as sAMAccountName for the account or mail for
 * email. Only the folder property is editable, and it names a separate folder provider type.
 */
using System.DirectoryServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// The factory which is responsible for creating ActiveDirectoryUserProvider objects
    /// </summary>
    public class ActiveDirectoryFactory : WorkflowUserProviderFactory
    {
        /// <summary>
        /// Creates a new ActiveDirectoryFactory
        /// </summary>
		public ActiveDirectoryFactory()
        {
        }

        /// <summary>
        /// Creates a new ActiveDirectoryUserProvider based on the provided optionData.
        /// </summary>
        /// <param name="optionData">The options data just like options we should use to create the provider.</param>
        /// <returns>A new provider created from the provided optionData</returns>
		public override WorkflowUserProvider CreateNewProvider(UserProviderOptionsData optionData)
        {
            // The options go into the constructor here, whereas an existing provider starts empty
            // and reads them from XML.
            var newProvider = new ActiveDirectoryUserProvider(optionData);
            // The defaults are placed into Properties before LoadProperties runs, so loading
            // starts from the full default set.
            this.SetDefaultUserProperties(newProvider.Properties);
            newProvider.LoadProperties();
            // ProviderType is set on both creation paths.
            newProvider.ProviderType = UserProviderType.ActiveDirectory;
            return newProvider;
        }

        /// <summary>
        /// Creates a new provider based on the optionData and a provider id.
        /// This will typically be called when the provider has previously been registered
        /// in the database and we are re-creating it based on it's serialized options data.
        /// </summary>
        /// <param name="optionData">The options data with value being the options we should use to create the provider.</param>
        /// <returns>The instance of the provider created from the optionData</returns>
		public override WorkflowUserProvider CreateExistingProvider(ExternalObjectData optionData)
        {
            var provider = new ActiveDirectoryUserProvider();
            // optionData.Value holds the serialized provider; no defaults are applied on this
            // path, so properties come only from that XML and LoadProperties.
            provider.ReadXml(optionData.Value);
            // The id is assigned after ReadXml, so the provider keeps the stored record's id.
            provider.Id = optionData.Id;
            provider.ProviderType = UserProviderType.ActiveDirectory;
            provider.LoadProperties();
            return provider;
        }

        /// <summary>
        /// Adds user properties from Obnevio 9.1
        /// </summary>
        /// <param name="properties">The properties to add the custom user properties to</param>
		public void AddPropertiesFrom91(WorkflowUserProviderProperties properties)
        {
			// Each call appends three custom, read-only properties; calling it twice on the same
			// properties adds department, title and company again.
			var departmentProperty = new WorkflowUserProperty
			{
				PropertyType = WellKnownPropertyType.Custom
			};
			properties.AdditionalProperties.Add(departmentProperty);
            // Name and SearchValue both use the directory attribute name department.
            departmentProperty.Name = "department";
            departmentProperty.Display = CommonWorkflowStrings.Department;
            departmentProperty.SearchValue = "department";
            departmentProperty.IsReadOnly = true;

			var titleProperty = new WorkflowUserProperty
			{
				PropertyType = WellKnownPropertyType.Custom
			};
			properties.AdditionalProperties.Add(titleProperty);
            // Maps to the directory's title attribute, which holds the job title.
            titleProperty.Name = "title";
            titleProperty.Display = CommonWorkflowStrings.Title;
            titleProperty.SearchValue = "title";
            titleProperty.IsReadOnly = true;

			var companyProperty = new WorkflowUserProperty
			{
				PropertyType = WellKnownPropertyType.Custom
			};
			properties.AdditionalProperties.Add(companyProperty);
            // Maps to the directory's company attribute.
            companyProperty.Name = "company";
            companyProperty.Display = CommonWorkflowStrings.Company;
            companyProperty.SearchValue = "company";
            companyProperty.IsReadOnly = true;
        }

        /// <summary>
        /// Sets the default user properties used by the provider.
        /// </summary>
        /// <param name="properties">Properties.</param>
        protected virtual void SetDefaultUserProperties(WorkflowUserProviderProperties properties)
        {
            // Account, id, display name, email, manager and folder go into dedicated slots on
            // properties, while first name, last name and the extra attributes go into
            // AdditionalProperties.
            var accountProperty = new WorkflowUserProperty();
            properties.AccountNameProperty = accountProperty;
            accountProperty.PropertyType = WellKnownPropertyType.Account;
            accountProperty.Name = "account";
            accountProperty.Display = CommonWorkflowStrings.AccountName;
            accountProperty.IsReadOnly = true;
            // sAMAccountName is the Active Directory logon name attribute.
            accountProperty.SearchValue = "sAMAccountName";

			var idProperty = new WorkflowUserProperty();
			properties.IdProperty = idProperty;
            idProperty.PropertyType = WellKnownPropertyType.Id;
            idProperty.Name = "id";
            idProperty.Display = CommonWorkflowStrings.GuidID;
            idProperty.IsReadOnly = true;
            // objectGUID is the directory's unique identifier for the object, which matches the
            // GuidID display text.
            idProperty.SearchValue = "objectGUID";

			var displayNameProperty = new WorkflowUserProperty();
			properties.DisplayNameProperty = displayNameProperty;
            displayNameProperty.PropertyType = WellKnownPropertyType.DisplayName;
            displayNameProperty.Name = "displayName";
            displayNameProperty.Display = CommonWorkflowStrings.DisplayName;
            displayNameProperty.SearchValue = "displayName";
            displayNameProperty.IsReadOnly = true;

			var firstNameProperty = new WorkflowUserProperty
			{
				PropertyType = WellKnownPropertyType.Custom
			};
			properties.AdditionalProperties.Add(firstNameProperty);
            // givenName is the directory attribute for a first name.
            firstNameProperty.Name = "givenName";
            firstNameProperty.Display = CommonWorkflowStrings.FirstName;
            firstNameProperty.SearchValue = "givenName";
            firstNameProperty.IsReadOnly = true;
	
			var lastNameProperty = new WorkflowUserProperty
			{
				PropertyType = WellKnownPropertyType.Custom
			};
			properties.AdditionalProperties.Add(lastNameProperty);
            // The internal Name is surName, but the attribute searched is SN, the directory's
            // surname attribute.
            lastNameProperty.Name = "surName";
            lastNameProperty.Display = CommonWorkflowStrings.LastName;
            lastNameProperty.SearchValue = "SN";
            lastNameProperty.IsReadOnly = true;

			var emailProperty = new WorkflowUserProperty();
			properties.EmailProperty = emailProperty;
            emailProperty.PropertyType = WellKnownPropertyType.Email;
            emailProperty.Name = "email";
            emailProperty.Display = CommonWorkflowStrings.Email;
            // mail is the directory attribute holding the primary email address.
            emailProperty.SearchValue = "mail";
            emailProperty.IsReadOnly = true;

            var managerProperty = new WorkflowUserProperty();
            properties.ManagerProperty = managerProperty;
            managerProperty.PropertyType = WellKnownPropertyType.Manager;
            managerProperty.Name = "manager";
            managerProperty.Display = CommonWorkflowStrings.Manager;
            // The directory's manager attribute holds the distinguished name of the user's
            // manager.
            managerProperty.SearchValue = "manager";
            managerProperty.IsReadOnly = true;

            // Called between manager and folder, so AdditionalProperties ends up ordered
            // givenName, surName, department, title, company.
            this.AddPropertiesFrom91(properties);

            var folderProperty = new WorkflowUserProperty();
            properties.FolderProperty = folderProperty;
            folderProperty.PropertyType = WellKnownPropertyType.Folder;
            folderProperty.Name = "folder";
            folderProperty.Display = CommonWorkflowStrings.Folder;
            // The only default property left editable.
            folderProperty.IsReadOnly = false;
            folderProperty.SearchValue = "defaultFolder";
            // Stores ActiveDirectoryFolderProvider by its assembly-qualified type name; renaming
            // the class or moving it to another assembly changes this string.
            folderProperty.AppProvider = typeof(ActiveDirectoryFolderProvider).AssemblyQualifiedName;
        }
    }
}
