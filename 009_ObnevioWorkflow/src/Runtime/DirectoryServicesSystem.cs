/*
 * Keeps an in-memory list of directory-service user providers, loaded lazily from TrusteeDirectory
 * external objects held by the options system. As providers and their custom properties are added,
 * changed and removed, it keeps that list matching the stored XML. The public lookup and editing
 * methods first call InitializeProviderCaches, then find the provider under the read lock.
 * Serialization and options-store calls run outside the lock, and the write lock is taken only to
 * change the list. A factory chosen by UserProviderType builds each provider, either from options
 * data or from stored XML. After an in-memory change, the provider's XML is written back, and if
 * that save throws, the change is undone and the exception rethrown.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.DirectoryServices;
using Obnevio.Workflow.Runtime.Systems;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.DirectoryServices;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;


namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Provides access to external directory services and the ability to load and create providers.
    /// </summary>
    [DisplayName("Directory services")]
    public class DirectoryServicesSystem : Subsystem
    {
        /// <summary>
        /// Guards the providers field. Searches run under the read lock; only adding, removing and
        /// installing the loaded list take the write lock. Provider objects themselves are edited
        /// outside the lock by ChangeProvider and the property methods.
        /// </summary>
        private ReaderWriterLockSlim providerLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Starts empty, so lookups before a successful load find nothing; replaced by a new list
        /// on the first successful load.
        /// </summary>
        private List<WorkflowUserProvider> providers = new List<WorkflowUserProvider>();

        /// <summary>
        /// Set once, under the write lock, after a successful load and never cleared here. After
        /// that, the cache changes only through this class's own add and remove methods.
        /// </summary>
        private bool providersLoaded;
        /// <summary>
        /// One factory per supported UserProviderType; AddProvider and CreateProvider choose among
        /// these three and reject any other type.
        /// </summary>
        private WorkflowUserProviderFactory activeDirectoryFactory = new ActiveDirectoryFactory();
        private WorkflowUserProviderFactory edirectoryFactory = new EDirectoryFactory();
        private WorkflowUserProviderFactory obnevioFactory = new ObnevioUserFactory();

        /// <summary>
        /// Starts the subsystem.
        /// </summary>
        /// <param name="workflowRuntimeHost">The Obnevio Workflow runtime host service.</param>
        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            // Passing false means a failure to list the stored providers is logged instead of
            // thrown, leaving the cache unloaded so a later call tries again.
            InitializeProviderCaches(false);
        }

        #region Get providers

        /// <summary>
        /// Get the loaded directory service provider.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the directory service provider.</param>
        /// <returns>The specified directory service provider.</returns>
        public WorkflowUserProvider GetProvider(string qualifiedName)
        {
            // If the database test fails, nothing is loaded and the empty cache makes the lookup
            // return null.
            InitializeProviderCaches();

            using (new ReadLock(providerLock))
            {
                // Null when no cached provider has exactly this qualified name.
                return FindProvider(qualifiedName);
            }
        }

        /// <summary>
        /// Get the loaded directory service provider.
        /// </summary>
        /// <param name="providerId">The ID of the directory service provider.</param>
        /// <returns>The specified directory service provider.</returns>
        public WorkflowUserProvider GetProvider(int providerId)
        {
            InitializeProviderCaches();

            using (new ReadLock(providerLock))
            {
                return FindProvider(providerId);
            }
        }

        /// <summary>
        /// Gets all configured directory service providers.
        /// </summary>
        /// <returns>All the configured directory service providers.</returns>
        public IEnumerable<WorkflowUserProvider> GetAllProviders()
        {
            InitializeProviderCaches();

            using (new ReadLock(providerLock))
            {
                // A copy made under the read lock, so callers can enumerate it while other threads
                // add or remove providers.
                return new List<WorkflowUserProvider>(providers);
            }
        }
        #endregion

        #region Remove provider
        /// <summary>
        /// Remove a directory services provider.
        /// </summary>
        /// <param name="providerId">The ID of the directory provider to remove.</param>
        /// <returns>True if the provider is removed.</returns>
        public Boolean RemoveProvider(int providerId)
        {
            InitializeProviderCaches();

            WorkflowUserProvider provider = null;
            // The read lock is released before InternalRemoveProvider takes the write lock, so the
            // two are never held together.
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(providerId);
            }
            if (provider != null)
                InternalRemoveProvider(provider);
            // True only when a provider with this Id was found and passed on for removal.
            return provider != null;
        }

        /// <summary>
        /// Remove a directory services provider.
        /// </summary>
        /// <param name="qualifiedName">
        /// The qualified name of the id of the directory provider to remove.
        /// </param>
        /// <returns>True if the provider is removed.</returns>
        public Boolean RemoveProviderByQualifiedName(String qualifiedName)
        {
            InitializeProviderCaches();

            WorkflowUserProvider provider = null;
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(qualifiedName);
            }
            if (provider != null)
                InternalRemoveProvider(provider);
            return provider != null;
        }
        #endregion

        #region Add nodes
        /// <summary>
        /// Adds a node based on details in the user provider options.
        /// </summary>
        /// <param name="userProviderOptionsData">The node to add.</param>
        /// <returns>The newly added node.</returns>
        public WorkflowUserProvider AddProvider(UserProviderOptionsData userProviderOptionsData)
        {
            InitializeProviderCaches();
            WorkflowUserProvider newProvider = null;

            // The factory turns the options into an unsaved provider; no Id has been assigned yet.
            switch (userProviderOptionsData.Type)
            {
                case UserProviderType.ActiveDirectory:
                    {
                        newProvider = activeDirectoryFactory.CreateNewProvider(userProviderOptionsData);
                        break;
                    }
                case UserProviderType.EDirectory:
                    {
                        newProvider = edirectoryFactory.CreateNewProvider(userProviderOptionsData);
                        break;
                    }
                case UserProviderType.ObnevioUsers:
                    {
                        newProvider = obnevioFactory.CreateNewProvider(userProviderOptionsData);
                        break;
                    }
                default:
                    // An unsupported type throws before anything is serialized or stored.
                    throw WER.NewInvalidOperationException(592, userProviderOptionsData.Type);
            }

            // The XML is built before the store call, because it is the value stored for the new
            // external object.
            StringBuilder providerXml = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(providerXml, false))
            {
                newProvider.WriteXml(writer);
            }

            // First duplicate check: if a provider with the same qualified name is already cached,
            // it is returned and nothing is stored.
            WorkflowUserProvider test = null;
            using (new ReadLock(providerLock))
            {
                test = FindProvider(newProvider.ProviderQualifiedName);
            }

            if (test != null)
                return test;

            ExternalObjectData externalObjectData = new ExternalObjectData();
            externalObjectData.Name = userProviderOptionsData.Name;
            externalObjectData.Value = providerXml.ToString();
            externalObjectData.Type = WorkflowExternalObjectType.TrusteeDirectory;

            OptionsSystem options = Obnevio.Workflow.ServerApplication.GetOptions();
            // The options store assigns the Id. This call runs outside the lock, so another thread
            // can add the same provider meanwhile.
            newProvider.Id = options.SetExternalObject(externalObjectData);

            using (new WriteLock(providerLock))
            {
                // Second check under the write lock handles that race. Example: two calls with the
                // same options both pass the first check and both store a record. The first to get
                // the write lock adds its provider. The second finds it here, deletes its own
                // record, and returns the first one.
                test = FindProvider(newProvider.ProviderQualifiedName);
                if (test != null)
                {
                    options.DeleteExternalObject(newProvider.Id);
                    return test;
                }

                providers.Add(newProvider);

                return newProvider;
            }
        }
        #endregion

        #region Change a node
        /// <summary>
        /// Changes the properties of an existing provider.
        /// </summary>
        /// <param name="userProviderOptionsData">The provider with updated properties.</param>
        /// <returns>The updated node.</returns>
        public WorkflowUserProvider ChangeProvider(UserProviderOptionsData userProviderOptionsData)
        {
            InitializeProviderCaches();

            int providerId = userProviderOptionsData.Id;
            WorkflowUserProvider provider = null;
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(providerId);
            }
            if (provider != null)
            {
                // Kept so a failed save can assign it back to OptionsData.
                UserProviderOptionsData oldData = provider.OptionsData;
                provider.UpdateConfiguration(userProviderOptionsData);

                StringBuilder providerXml = new StringBuilder();
                using (XmlWriter writer = XmlUtility.CreateXmlWriter(providerXml, false))
                {
                    provider.WriteXml(writer, null);
                }
                try
                {
                    // Saved under the Id from the incoming data, the same Id used for the lookup
                    // above.
                    ServerApplication.GetOptions().SetExternalObjectXml(userProviderOptionsData.Id, providerXml.ToString());
                    return provider;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                    provider.OptionsData = oldData;
                    throw;
                }
            }
            else
            {
                // No cached provider has the given Id.
                throw WER.NewInvalidOperationException(589);
            }
        }
        #endregion        
        
        #region Provider Properties
        /// <summary>
        /// Add a property to this provider.
        /// </summary>
        /// <param name="providerId">The Id of the directory provider object.</param>
        /// <param name="name">The unique name of this property.</param>
        /// <param name="displayName">The display name of this property.</param>
        /// <param name="searchString">The search string of this property.</param>
        /// <returns>True if the property is added successfully, else False.</returns>
        public Boolean AddProviderProperty(int providerId, String name, String displayName, string searchString)
        {
            InitializeProviderCaches();

            WorkflowUserProvider provider = null;
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(providerId);
            }

            if (provider != null)
            {
                // Added as a writable custom property. The catch below undoes only the list entry.
                WorkflowUserProperty trusteeProp = new WorkflowUserProperty();
                trusteeProp.PropertyType = WellKnownPropertyType.Custom;
                trusteeProp.Name = name;
                trusteeProp.Display = displayName;
                trusteeProp.SearchValue = searchString;
                trusteeProp.IsReadOnly = false;
                provider.Properties.AdditionalProperties.Add(trusteeProp);

                provider.NotifyOfNewProperty(trusteeProp);

                StringBuilder providerXml = new StringBuilder();
                using (XmlWriter writer = XmlUtility.CreateXmlWriter(providerXml, false))
                {
                    provider.WriteXml(writer, null);
                }

                try
                {
                    // On success, the cached provider and the stored XML both hold the new
                    // property.
                    ServerApplication.GetOptions().SetExternalObjectXml(providerId, providerXml.ToString());

                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                    provider.Properties.AdditionalProperties.Remove(trusteeProp);
                    throw;
                }
            }

            // False when no cached provider has this Id.
            return false;
        }

        /// <summary>
        /// Remove a custom property from this provider.
        /// </summary>
        /// <param name="providerId">The Id of the directory provider object.</param>
        /// <param name="propertyName">The name of the property to remove.</param>
        /// <returns>True if the property removed, else False.</returns>
        public Boolean RemoveProviderProperty(int providerId, String propertyName)
        {
            InitializeProviderCaches();

            WorkflowUserProvider provider = null;
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(providerId);
            }

            if (provider != null)
            {
                WorkflowUserProperty trusteeProp = null;
                foreach (WorkflowUserProperty property in provider.Properties.AdditionalProperties)
                {
                    // Names match case-insensitively and the first match wins, whereas
                    // EditProviderProperty compares names exactly.
                    if (String.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        trusteeProp = property;
                        break;
                    }
                }

                if (trusteeProp != null)
                {
                    provider.Properties.AdditionalProperties.Remove(trusteeProp);

                    provider.NotifyOfRemovedProperty(trusteeProp);

                    StringBuilder providerXml = new StringBuilder();
                    using (XmlWriter writer = XmlUtility.CreateXmlWriter(providerXml, false))
                    {
                        provider.WriteXml(writer, null);
                    }

                    try
                    {
                        ServerApplication.GetOptions().SetExternalObjectXml(providerId, providerXml.ToString());
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                        // Rollback adds the property at the end of the list, so its position may
                        // differ from before the removal.
                        provider.Properties.AdditionalProperties.Add(trusteeProp);
                        throw;
                    }
                }
            }
            // False when either the provider or the named property is not found.
            return false;
        }

        /// <summary>
        /// Edit an additional property for this provider.
        /// </summary>
        /// <param name="providerId">The ID of the provider to edit.</param>
        /// <param name="data">The trustee property data.</param>
        public void EditProviderProperty(int providerId, TrusteePropertyData data)
        {
            InitializeProviderCaches();

            WorkflowUserProvider provider = null;
            using (new ReadLock(providerLock))
            {
                provider = FindProvider(providerId);
            }

            if (provider == null)
            {
                // Unlike the add and remove methods, which return false, editing throws when the
                // provider is missing.
                throw WER.NewInvalidOperationException(590, providerId);
            }

            WorkflowUserProperty copyProperty = null;
            foreach (WorkflowUserProperty property in provider.Properties.AdditionalProperties)
            {
                if (property.Name == data.Name)
                {
                    copyProperty = property;
                    break;
                }
            }

            if (copyProperty == null)
            {
                throw WER.NewInvalidOperationException(591, provider.Name, data.Name);
            }

            // The clone supplies the old values to the notification and to the rollback in the
            // catch.
            WorkflowUserProperty oldProperty = copyProperty.Clone();
            // Values are copied in place, so the same object stays in AdditionalProperties.
            copyProperty.AssignToValue(data);
            provider.NotifyOfEditedProperty(oldProperty, data);

            StringBuilder providerXml = new StringBuilder();
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(providerXml, false))
            {
                provider.WriteXml(writer, null);
            }

            try
            {
                ServerApplication.GetOptions().SetExternalObjectXml(providerId, providerXml.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
                // Restores the old values into the same instance before rethrowing.
                copyProperty.AssignToValue(oldProperty);
                throw;
            }
        }
        #endregion

        #region User info
        /// <summary>
        /// Flattens a user into TrusteeData: copies the scalar fields, converts each manager, group
        /// and member proxy to its download form, and keys the additional properties by property
        /// name.
        /// </summary>
        internal static TrusteeData CreateDownload(Obnevio.Workflow.ComponentModel.DirectoryServices.WorkflowUser user)
        {
            TrusteeData ret = new TrusteeData();
            ret.AccountName = user.AccountName;
            ret.DisplayName = user.DisplayName;
            ret.Email = user.Email;
            ret.Id = user.Id;
            ret.IsGroup = user.IsGroup;
            ret.QualifiedName = user.QualifiedName;
            ret.UserFolder = user.WorkingFolder;

            foreach (WorkflowUserProxy proxy in user.Managers)
            {
                ret.Managers.Add(proxy.CreateDownloadData());
            }

            foreach (WorkflowUserProxy proxy in user.Groups)
            {
                ret.Groups.Add(proxy.CreateDownloadData());
            }

            foreach (WorkflowUserProxy proxy in user.GroupMembers)
            {
                ret.GroupMembers.Add(proxy.CreateDownloadData());
            }

            ret.Properties = new System.Collections.Generic.Dictionary<String, String>();
            foreach (var pair in user.AddlProperties)
            {
                // If two property keys share a Name, the later value overwrites the earlier one.
                ret.Properties[pair.Key.Name] = pair.Value;
            }

            return ret;
        }
        #endregion

        #region Private
        /// <summary>
        /// Linear scan using exact ordinal string equality. Callers hold the providers lock while
        /// it runs.
        /// </summary>
        private WorkflowUserProvider FindProvider(String qualifiedName)
        {
            foreach (WorkflowUserProvider provider in providers)
            {
                if (provider.ProviderQualifiedName == qualifiedName)
                    return provider;
            }

            return null;
        }

        /// <summary>
        /// Returns the first cached provider whose Id matches, or null.
        /// </summary>
        private WorkflowUserProvider FindProvider(int providerId)
        {
            foreach (WorkflowUserProvider provider in providers)
            {
                if (provider.Id == providerId)
                    return provider;
            }
            return null;
        }

        private void InternalRemoveProvider(WorkflowUserProvider providerToRemove)
        {
            if (providerToRemove != null)
            {
                // The stored record is deleted before the cached entry. If the delete throws, the
                // provider stays in the cache.
                Obnevio.Workflow.ServerApplication.GetOptions().DeleteExternalObject(providerToRemove.Id);

                using (new WriteLock(providerLock))
                {
                    providers.Remove(providerToRemove);
                }
            }
        }

        #region Initialization
        /// <summary>
        /// The unlocked check skips work once the cache is loaded. Loading runs outside the lock
        /// into a local list. If several first calls race, each may load, but only the first to
        /// reach the write lock installs its list. If the database is unreachable or loading fails,
        /// the flag stays false and the next call tries again.
        /// </summary>
        private void InitializeProviderCaches(Boolean throwErrors = true)
        {
            if (!providersLoaded)
            {
                if (DbHelper.TestDbConnection(false))
                {
                    OptionsSystem optionSystem = ServerApplication.GetOptions();
                    // This local list hides the field until it is copied in under the write lock.
                    List<WorkflowUserProvider> providers = new List<WorkflowUserProvider>();
                    if (LoadProviders(optionSystem, WorkflowExternalObjectType.TrusteeDirectory, providers, throwErrors))
                    {
                        using (new WriteLock(providerLock))
                        {
                            if (!providersLoaded)
                            {
                                this.providers = new List<WorkflowUserProvider>(providers);
                                providersLoaded = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when listing the stored objects fails and throwErrors is false. A
        /// failure for a single object is logged and that object is skipped, so the others still
        /// load.
        /// </summary>
        private Boolean LoadProviders(OptionsSystem optionSystem, WorkflowExternalObjectType providerType,
            List<WorkflowUserProvider> providers, Boolean throwErrors)
        {
            try
            {
                foreach (ExternalObjectData optionData in optionSystem.GetAllExternalObjects(providerType))
                {
                    try
                    {
                        // Reloads the full XML by name, always as a TrusteeDirectory object
                        // whatever providerType was passed.
                        optionData.Value = optionSystem.GetExternalObjectXml(optionData.Name, WorkflowExternalObjectType.TrusteeDirectory);
                        WorkflowUserProvider newProvider = CreateProvider(optionData);
                        if (newProvider != null)
                            providers.Add(newProvider);
                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleException(ex);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (throwErrors)
                    throw;
                WfLog.HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads only the Type attribute of the first UserProvider element to pick a factory; the
        /// factory receives the whole option data.
        /// </summary>
        private WorkflowUserProvider CreateProvider(ExternalObjectData optionData)
        {
            UserProviderType type = UserProviderType.Unknown;
            using (StringReader stringReader = new StringReader(optionData.Value))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;

                using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                {
                    if (xmlReader.ReadToFollowing("UserProvider"))
                    {
                        // If no UserProvider element exists, type stays Unknown. Unknown is also
                        // the default passed for the attribute.
                        type = XmlUtility.GetAttributeAsEnum<UserProviderType>(xmlReader, "Type", UserProviderType.Unknown);
                    }
                }
            }

            switch (type)
            {
                case UserProviderType.ActiveDirectory:
                    return activeDirectoryFactory.CreateExistingProvider(optionData);
                case UserProviderType.EDirectory:
                    return edirectoryFactory.CreateExistingProvider(optionData);
                case UserProviderType.ObnevioUsers:
                    return obnevioFactory.CreateExistingProvider(optionData);
                default:
                    // An unrecognized type is logged and null returned, which LoadProviders skips.
                    WfLog.HandleExceptionNoEvent(WER.NewInvalidOperationException(592, type));
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// Retrieves a user based on their account name.
        /// </summary>
        /// <param name="accountName">The account name.</param>
        /// <param name="type">The type of provider to look in to find the user.</param>
        /// <returns>The user account.</returns>
        internal WorkflowUser RetrieveUserFromAccountName(string accountName, UserProviderType type, Func<WorkflowUserProvider, WorkflowUser, Object, Boolean> matchesFilter = null, Object filterState = null)
        {
            // Does not call InitializeProviderCaches, so it returns null while the cache is
            // unloaded.
            using (new ReadLock(providerLock))
            {
                foreach (WorkflowUserProvider provider in providers)
                {
                    // The filter runs twice per provider: first with a null user to screen the
                    // provider, then with the user that was found.
                    if (matchesFilter == null || matchesFilter(provider, null, filterState))
                    {
                        if (provider.ProviderType == type)
                        {
                            try
                            {
                                WorkflowUser user;
                                // A provider that finds the user but fails the filter does not end
                                // the search; the remaining providers are tried in list order.
                                if (provider.TryGetUserFromAccountName(accountName, out user))
                                {
                                    if (matchesFilter == null || matchesFilter(provider, user, filterState))
                                    {
                                        return user;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // One provider's failure is logged and the scan continues with the
                                // next provider.
                                WfLog.HandleExceptionNoEvent(ex);
                            }
                        }
                    }
                }

                return null;
            }


        }
        #endregion
    }
}
