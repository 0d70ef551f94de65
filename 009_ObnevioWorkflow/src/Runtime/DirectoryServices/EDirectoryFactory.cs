/*
 * Builds eDirectory user providers for the workflow runtime, either new from connection options or
 * restored from a stored record. New providers get the default mapping from workflow user
 * properties to directory attributes before LoadProperties runs. Existing providers restore their
 * state from XML before LoadProperties runs. In both paths the provider type is set to EDirectory
 * before the provider is returned, and the eDirectory override of LoadProperties adds its extra
 * attributes only when they are not already listed.
 */
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    /// <summary>
    /// Factory to create eDirectory users
    /// </summary>
    public class EDirectoryFactory : WorkflowUserProviderFactory
    {
        #region Constructor

        public EDirectoryFactory()
            : base()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The constructor stores the option data. The default property mapping is then filled in,
        /// and LoadProperties runs after it, so the attribute list is built once the mapping
        /// exists.
        /// </summary>
        public override WorkflowUserProvider CreateNewProvider(UserProviderOptionsData optionData)
        {
            EDirectoryUserProvider provider = new EDirectoryUserProvider(optionData);

            //set default properties
            SetDefaultUserProperties(provider.Properties);

            //load the table
            provider.LoadProperties();

            //set the provider type
            provider.ProviderType = UserProviderType.EDirectory;

            return provider;
        }

        /// <summary>
        /// Creates the existing provider.
        /// </summary>
        /// <param name="optionData">The option data.</param>
        /// <returns></returns>
        public override WorkflowUserProvider CreateExistingProvider(ExternalObjectData optionData)
        {
            // The parameterless constructor leaves OptionsData unset, so ReadXml must restore the
            // provider's saved state before LoadProperties runs. The Id comes from the stored
            // record rather than from the XML.
            EDirectoryUserProvider provider = new EDirectoryUserProvider();

            provider.ReadXml(optionData.Value);
            provider.Id = optionData.Id;

            //set the provider type
            provider.ProviderType = UserProviderType.EDirectory;

            //load the table
            provider.LoadProperties();

            return provider;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Sets the default user providers name. This is a method since we have the ability to 
        /// override these and perhaps create some user properties
        /// </summary>
        /// <param name="properties">The properties to set</param>
        protected virtual void SetDefaultUserProperties(WorkflowUserProviderProperties properties)
        {
            // The account, id, display name and email search values set here are read directly by
            // EDirectoryUserProvider when it builds search and proxy attribute lists. An override
            // that leaves any of them unset makes those searches fail.
            WorkflowUserProperty actProp = new WorkflowUserProperty();
            properties.AccountNameProperty = actProp;
            actProp.PropertyType = WellKnownPropertyType.Account;
            actProp.Name = "account";
            actProp.Display = CommonWorkflowStrings.AccountName;
            actProp.IsReadOnly = true;
            actProp.SearchValue = "sAMAccountName";

            //setup the id property
            WorkflowUserProperty idProp = new WorkflowUserProperty();
            properties.IdProperty = idProp;
            idProp.PropertyType = WellKnownPropertyType.Id;
            idProp.Name = "id";
            idProp.Display = CommonWorkflowStrings.GuidID;
            idProp.IsReadOnly = true;
            // The id is matched against the objectGuid attribute. The eDirectory provider rejects
            // any guid search value containing "*", so ids can never be wildcard-matched.
            idProp.SearchValue = "objectGuid";

            //setup the display name
            WorkflowUserProperty dispProp = new WorkflowUserProperty();
            properties.DisplayNameProperty = dispProp;
            dispProp.PropertyType = WellKnownPropertyType.DisplayName;
            dispProp.Name = "displayName";
            dispProp.Display = CommonWorkflowStrings.DisplayName;
            dispProp.SearchValue = "displayName";
            dispProp.IsReadOnly = true;

            //now setup a additional property (givenName )
            WorkflowUserProperty givenProp = new WorkflowUserProperty();
            properties.AdditionalProperties.Add(givenProp);
            givenProp.PropertyType = WellKnownPropertyType.Custom;
            givenProp.Name = "givenName";
            givenProp.Display = CommonWorkflowStrings.FirstName;
            givenProp.SearchValue = "givenName";
            givenProp.IsReadOnly = true;

            //setup surName
            WorkflowUserProperty snProp = new WorkflowUserProperty();
            properties.AdditionalProperties.Add(snProp);
            snProp.PropertyType = WellKnownPropertyType.Custom;
            snProp.Name = "surName";
            snProp.Display = CommonWorkflowStrings.LastName;
            // Last name maps to the directory attribute "SN", while first name maps to
            // "givenName". Both are custom additional properties, so they are requested only when
            // a search explicitly asks for them.
            snProp.SearchValue = "SN";
            snProp.IsReadOnly = true;

            //setup email name
            WorkflowUserProperty mailProp = new WorkflowUserProperty();
            mailProp.PropertyType = WellKnownPropertyType.Email;
            properties.EmailProperty = mailProp;
            mailProp.Name = "email";
            mailProp.Display = CommonWorkflowStrings.Email;
            mailProp.SearchValue = "mail";
            mailProp.IsReadOnly = true;

            //setup manager prop

            WorkflowUserProperty manProp = new WorkflowUserProperty();
            manProp.PropertyType = WellKnownPropertyType.Manager;
            properties.ManagerProperty = manProp;
            manProp.Name = "manager";
            manProp.Display = CommonWorkflowStrings.Manager;
            manProp.SearchValue = "manager";
            manProp.IsReadOnly = true;

            //user parameters folder HOWEVER, with a special provider
            WorkflowUserProperty folderProp = new WorkflowUserProperty();
            // Only this property is writable. Through AppProvider its value is read and written by
            // ActiveDirectoryFolderProvider, which stores it with UserParametersHelper. That store
            // is keyed by a Guid parsed from the user's Id or from the ID part of a qualified
            // name, so the "defaultFolder" search value is not where the folder is read or saved.
            folderProp.PropertyType = WellKnownPropertyType.Folder;
            properties.FolderProperty = folderProp;
            folderProp.Name = "folder";
            folderProp.Display = CommonWorkflowStrings.Folder;
            folderProp.IsReadOnly = false;
            folderProp.SearchValue = "defaultFolder";
            folderProp.AppProvider = typeof(ActiveDirectoryFolderProvider).AssemblyQualifiedName;
        }
        #endregion
    }
}
