/*
 * Builds Obnevio directory user providers in two ways: from provider options for a new provider,
 * or from stored XML for an existing one. Only the new-provider path fills in the default user
 * property set, through the overridable SetDefaultUserProperties. That set has seven properties:
 * account and id are read-only and have empty search values, while display name, given name,
 * surname, email, manager and folder are editable and carry "[Workflow]"-prefixed search values.
 * Both paths set the provider type to ObnevioUsers last, after the provider is built.
 */
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// A user provider factory that creates <see cref="ObnevioDirectoryUserProvider"/> to search users from Obnevio directory.
    /// </summary>
    public class ObnevioUserFactory : WorkflowUserProviderFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObnevioUserFactory"/> class.
        /// </summary>
        public ObnevioUserFactory()
        {
        }

        /// <summary>
        /// Creates a new <see cref="ObnevioDirectoryUserProvider"/> based on the provider options data.
        /// </summary>
        /// <param name="optionData">The provider options data.</param>
        /// <returns>The user provider created.</returns>
        public override WorkflowUserProvider CreateNewProvider(UserProviderOptionsData optionData)
        {
            // The options go to the provider's constructor, and then the defaults are written into
            // its Properties. This means every newly created provider starts with the standard
            // property set before it is returned. A subclass that overrides
            // SetDefaultUserProperties changes this set for every new provider.
            ObnevioDirectoryUserProvider provider = new ObnevioDirectoryUserProvider(optionData);
            SetDefaultUserProperties(provider.Properties);
            // Setting the type after construction and defaults means this value wins over anything
            // the constructor may have set.
            provider.ProviderType = UserProviderType.ObnevioUsers;
            return provider;
        }

        /// <summary>
        /// Creates the specified <see cref="ObnevioDirectoryUserProvider"/> based on the existing provider.
        /// </summary>
        /// <param name="optionData">The external object data, containing the Id and Value of the existing provider.</param>
        /// <returns>The user provider created.</returns>
        public override WorkflowUserProvider CreateExistingProvider(ExternalObjectData optionData)
        {
            // The parameterless constructor is used here, so the provider's state comes only from
            // the XML in optionData.Value. Defaults are not applied on this path, unlike
            // CreateNewProvider.
            ObnevioDirectoryUserProvider provider = new ObnevioDirectoryUserProvider();
            provider.ReadXml(optionData.Value);
            // The Id is assigned after ReadXml, so the Id from optionData takes precedence over
            // any id the XML may contain. ProviderType on the next line is forced the same way.
            provider.Id = optionData.Id;
            provider.ProviderType = UserProviderType.ObnevioUsers;
            return provider;
        }

        /// <summary>
        /// Sets the default user provider properties, used for Obnevio directory user provider.
        /// </summary>
        /// <param name="properties">The user provider properties to set.</param>
        protected virtual void SetDefaultUserProperties(WorkflowUserProviderProperties properties)
        {
            // The account and id properties below are read-only and have empty SearchValue
            // strings. The five that follow are editable and each has a "[Workflow]"-prefixed
            // SearchValue.
            WorkflowUserProperty wellknownAccountNameProperty = new WorkflowUserProperty();
            properties.AccountNameProperty = wellknownAccountNameProperty;
            wellknownAccountNameProperty.PropertyType = WellKnownPropertyType.Account;
            wellknownAccountNameProperty.Name = "account";
            wellknownAccountNameProperty.Display = CommonWorkflowStrings.AccountName;
            wellknownAccountNameProperty.IsReadOnly = true;
            wellknownAccountNameProperty.SearchValue = string.Empty;

            WorkflowUserProperty wellknownIdProperty = new WorkflowUserProperty();
            properties.IdProperty = wellknownIdProperty;
            wellknownIdProperty.PropertyType = WellKnownPropertyType.Id;
            wellknownIdProperty.Name = "id";
            wellknownIdProperty.Display = CommonWorkflowStrings.GuidID;
            wellknownIdProperty.IsReadOnly = true;
            wellknownIdProperty.SearchValue = string.Empty;

            // The display name gets a dedicated slot on the properties object, as do account, id,
            // email, manager and folder. Each call replaces what that slot held.
            WorkflowUserProperty wellknownDisplayNameProperty = new WorkflowUserProperty();
            properties.DisplayNameProperty = wellknownDisplayNameProperty;
            wellknownDisplayNameProperty.PropertyType = WellKnownPropertyType.DisplayName;
            wellknownDisplayNameProperty.Name = "displayName";
            wellknownDisplayNameProperty.Display = CommonWorkflowStrings.DisplayName;
            wellknownDisplayNameProperty.SearchValue = "[Workflow]DisplayName";
            wellknownDisplayNameProperty.IsReadOnly = false;

            // Given name and surname have no dedicated slot, so they are typed Custom and added to
            // AdditionalProperties instead of filling a named property.
            WorkflowUserProperty wellknownFirstNameProperty = new WorkflowUserProperty();
            properties.AdditionalProperties.Add(wellknownFirstNameProperty);
            wellknownFirstNameProperty.PropertyType = WellKnownPropertyType.Custom;
            wellknownFirstNameProperty.Name = "givenName";
            wellknownFirstNameProperty.Display = CommonWorkflowStrings.FirstName;
            wellknownFirstNameProperty.SearchValue = "[Workflow]GivenName";
            wellknownFirstNameProperty.IsReadOnly = false;

            WorkflowUserProperty wellknownLastNameProperty = new WorkflowUserProperty();
            properties.AdditionalProperties.Add(wellknownLastNameProperty);
            wellknownLastNameProperty.PropertyType = WellKnownPropertyType.Custom;
            wellknownLastNameProperty.Name = "surName";
            wellknownLastNameProperty.Display = CommonWorkflowStrings.LastName;
            wellknownLastNameProperty.SearchValue = "[Workflow]SurName";
            wellknownLastNameProperty.IsReadOnly = false;

            WorkflowUserProperty wellknownEmailProperty = new WorkflowUserProperty();
            properties.EmailProperty = wellknownEmailProperty;
            wellknownEmailProperty.PropertyType = WellKnownPropertyType.Email;
            wellknownEmailProperty.Name = "email";
            wellknownEmailProperty.Display = CommonWorkflowStrings.Email;
            wellknownEmailProperty.SearchValue = "[Workflow]E-mail";
            wellknownEmailProperty.IsReadOnly = false;

            // The manager's Name "manager" and its SearchValue "[Workflow]ManagedBy" differ. Name
            // and search value are set independently, so changing one does not change the other.
            WorkflowUserProperty wellknownManagerProperty = new WorkflowUserProperty();
            properties.ManagerProperty = wellknownManagerProperty;
            wellknownManagerProperty.PropertyType = WellKnownPropertyType.Manager;
            wellknownManagerProperty.Name = "manager";
            wellknownManagerProperty.Display = CommonWorkflowStrings.Manager;
            wellknownManagerProperty.SearchValue = "[Workflow]ManagedBy";
            wellknownManagerProperty.IsReadOnly = false;

            // The working folder fills FolderProperty as an editable property. Like the other
            // editable ones, it has a "[Workflow]" search value.
            WorkflowUserProperty wellknownWorkingFolderProperty = new WorkflowUserProperty();
            properties.FolderProperty = wellknownWorkingFolderProperty;
            wellknownWorkingFolderProperty.PropertyType = WellKnownPropertyType.Folder;
            wellknownWorkingFolderProperty.Name = "folder";
            wellknownWorkingFolderProperty.Display = CommonWorkflowStrings.Folder;
            wellknownWorkingFolderProperty.IsReadOnly = false;
            wellknownWorkingFolderProperty.SearchValue = "[Workflow]WorkingFolder";
        }
    }
}
