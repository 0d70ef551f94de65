using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security.Principal;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// The WorkflowUserProvider class is used to retrieve users and user properties from any directory or directory-like
    /// service.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class WorkflowUserProvider : ILfSerializable
    {
        #region << Fields >>

        /// <summary>
        /// Set only on instances made by CreateExecutionClone; it decides whether ResolutionContext
        /// is shared or rebuilt.
        /// </summary>
        Boolean isClone;
        ResolutionContext resolutionContext;
        String providerDisplayName;
        #endregion

        #region << Properties >>
        /// <summary>
        /// Most run-time properties read and write this object, so replacing it through OptionsData
        /// or UpdateConfiguration changes Name, Id, Prefix and the rest at once.
        /// </summary>
        UserProviderOptionsData optionsData = new UserProviderOptionsData();
        WorkflowUserProviderProperties properties = new WorkflowUserProviderProperties();
        #endregion

        /// <summary>
        /// When set, a qualified name is resolved by the account ID first and then by the account name,
        /// instead of by the account name first.
        /// </summary>
        public static bool ResolveTrusteesByIDThenName { get; set; }

        #region <<Construction and Init>>
        /// <summary>
        /// parameterless construction
        /// </summary>
        public WorkflowUserProvider()
        {
        }
        #endregion

        #region << Run Time Properties >>

        /// <summary>
        /// Gets or sets the name of the directory provider.
        /// </summary>
        public virtual String Name
        {
            get { return optionsData.Name;}
            set { optionsData.Name = value; }
        }

        /// <summary>
        /// ID of the user provider.
        /// </summary>
        public virtual Int32 Id
        {
            get { return optionsData.Id; }
            set { optionsData.Id = value; }
        }

        /// <summary>
        /// Gets or sets the display name of the user provider.
        /// </summary>
        public virtual String ProviderDisplayName
        {
            // Until a display name is set, the provider's Name is shown; setting one leaves Name as it is.
            get { return providerDisplayName ?? optionsData.Name; }
            set { providerDisplayName = value; }
        }

        /// <summary>
        /// The prefix for the providers, e.g. "local" for Workflow local user provider.
        /// </summary>
        public virtual string Prefix
        {
            get { return optionsData.Prefix; }
            set { optionsData.Prefix = value; }
        }

        /// <summary>
        /// The connection string type param, e.g. in Workflow this is the repository
        /// </summary>
        public virtual String ProviderParam
        {
            get { return optionsData.Repository; }
            set { optionsData.Repository = value; }
        }

        /// <summary>
        /// For systems that allow for multiple directory instances such as LDAP and ODBC providers,
        /// the server uses the UniqeIdentifier to distinguish instances.
        /// The UniqueIdentifier is an API only UserProvider setting that's not
        /// serialized via the administrative interface.
        /// </summary>
        public virtual String UniqueIdentifier
        {
            get { return optionsData.DistinguishedName; }
            set { optionsData.DistinguishedName = value; }
        }

        /// <summary>
        /// The type of the user provider
        /// </summary>
        public UserProviderType ProviderType
        {
            get { return optionsData.Type; }
            set { optionsData.Type = value; }
        }

        /// <summary>
        /// Qualified name for the provider - prefix and name in one property
        /// </summary>
        public string ProviderQualifiedName
        {
            // For example, prefix "local" and name "Main" give "local\Main".
            get { return String.Format("{0}\\{1}", this.Prefix, this.Name); }
        }

        /// <summary>
        /// The properties of the user provider
        /// </summary>
        public WorkflowUserProviderProperties Properties
        {
            get { return this.properties; }
        }

        /// <summary>
        /// The configuration for the dir provider
        /// </summary>
        public virtual UserProviderOptionsData OptionsData
        {
            get { return this.optionsData; }
            set { this.optionsData = value; }
        }

        /// <summary>
        /// Used for implementation, not part of the API.  If IsCloned is true, this provider was created by
        /// <see cref="CreateExecutionClone" /> with an instance of the <see cref="ResolutionContext" />, which allows
        /// more flexibility in resolving groups and managers and fewer calls to look up user information repeatedly.
        /// For a provider that is not a clone, a new <see cref="ResolutionContext" /> is returned on each call.
        /// </summary>
        protected ResolutionContext ResolutionContext
        {
            get
            {
                // A clone shares one context so caches and failure sets persist between calls; a
                // non-clone gets a fresh empty context on every read, so anything stored in it is
                // lost.
                if (isClone) return resolutionContext;
                return new ResolutionContext();
            }
        }

        /// <summary>
        /// Indicates whether this instance was created by <see cref="CreateExecutionClone" />.
        /// </summary>
        protected bool IsCloned
        {
            get { return isClone; }
        }

        #endregion

        #region << Helper Functions >>

        /// <summary>
        /// Create the Qualified name for the user
        /// </summary>
        public static string CreateQualifiedName(WorkflowUserProvider provider, string accountId, string account)
        {
            // For example, prefix "local", name "Main", ID "42" and account "jdoe" give
            // "local\Main\42_jdoe".
            return String.Format("{0}\\{1}\\{2}_{3}", provider.Prefix, provider.Name, accountId, account);
        }

        /// <summary>
        /// Tries to parse the Qualified Name to retrieve the Prefix and Provider Name.
        /// </summary>
        /// <returns>Returns true if it succeeds and false if it fails.</returns>
        public static bool TryParseProviderQualifiedname(string qualifiedName, out string prefix, out string providerName)
        {
            prefix = String.Empty;
            providerName = String.Empty;

            if (String.IsNullOrEmpty(qualifiedName))
                return false;

            // Only the first two segments matter; anything after them, such as a user segment, is
            // ignored.
            string[] names = qualifiedName.Split(new char[] { '\\' });
            // A value without a backslash, such as "local", fails.
            if (names.Length < 2)
                return false;

            prefix = names[0];
            providerName = names[1];

            return true;
        }

        /// <summary>
        /// Tries to parse the Qualified Name to retrieve the Prefix, Provider Name, User ID and Account Name.
        /// </summary>
        /// <returns>Returns true if it succeeds and false if it fails.</returns>
        public static bool TryParseQualifiedname(string qualifiedName, out string prefix, out string providerName, out string userId, out string accountName)
        {
            prefix = String.Empty;
            providerName = String.Empty;
            userId = String.Empty;
            accountName = String.Empty;

            if (String.IsNullOrEmpty(qualifiedName))
                return false;

            // Three segments are the least that holds a user; the user part may be split further
            // by backslashes in the account name.
            string[] names = qualifiedName.Split(new char[] { '\\' });
            if (names.Length < 3)
                return false;

            // The first underscore separates the ID from the account, so an ID containing an
            // underscore splits wrongly; underscores in the account are kept.
            int index = names[2].IndexOf('_');
            var uid = names[2];
            // Without an underscore the whole third segment becomes both the user ID and the
            // account name.
            if (index != -1)
            {
                uid = names[2].Substring(0, index);
                accountName = names[2].Substring(index + 1);
                // In case the account name has \ in it, we need to add it back.
                if (names.Length > 3)
                {
                    // For example, "p\n\7_DOM\jdoe" splits into four segments and gives ID "7"
                    // with account "DOM\jdoe".
                    string newAccountName = String.Join('\\'.ToString(), names, 3, names.Length - 3);
                    accountName = accountName + '\\' + newAccountName;
                }
            }
            else
                accountName = names[2];

            userId = uid;
            prefix = names[0];
            providerName = names[1];
           
            return true;
        }

        /// <summary>
        /// Determines whether this instance looks like a qualified name.
        /// This method does not verify that the value represents an actual user, only that
        /// the string value looks like a qualified name.
        /// </summary>
        /// <returns>
        /// true if the value looks like a qualified name; otherwise, false.
        /// </returns>
        public static bool IsQualifiedName(String value)
        {
            string s = String.Empty;
            // The same variable takes every out value, since only the return value matters here.
            return TryParseQualifiedname(value, out s, out s, out s, out s);
        }

        /// <summary>
        /// Create a qualified name from a prefix and user provider
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static string CreateProviderQualifiedName(string prefix, string provider)
        {
            return String.Format("{0}\\{1}", prefix, provider);
        }

        /// <summary>
        /// The account name for a proxy			
        /// </summary>
        public static string GetAccountName(WorkflowUserProxy proxy)
        {
            return GetAccountName(proxy.QualifiedName);
        }

        /// <summary>
        /// Gets the account name from the qualified name.
        /// </summary>
        /// <param name="qualifiedName"></param>
        /// <returns></returns>
        public static string GetAccountName(String qualifiedName)
        {
            string s = String.Empty;
            string a = String.Empty;
            // When parsing succeeds the account name is returned; otherwise the input comes back
            // unchanged.
            if (TryParseQualifiedname(qualifiedName, out s, out s, out s, out a))
            {
                return a;
            }
            else
            {
                return qualifiedName;
            }
        }
        #endregion

        #region << Methods >>

        /// <summary>
        /// Clones the user provider.
        /// </summary>
        /// <returns></returns>
        public virtual WorkflowUserProvider CreateExecutionClone(ResolutionContext context)
        {
            // The clone is shallow, so it shares optionsData and properties with the original;
            // changes made through one show in the other.
            WorkflowUserProvider instance = (WorkflowUserProvider)MemberwiseClone();
            // A null context is replaced by a new one, so a clone always has a usable context.
            instance.resolutionContext = context ?? new ResolutionContext();
            instance.isClone = true;
            return instance;
        }

        /// <summary>
        /// Create the qualified name for the user - the provider prefix and name are 2/3 of the qualified name.
        /// </summary>
        public String CreateQualifiedName(WorkflowUser workflowUser)
        {
            return CreateQualifiedName(this, workflowUser.Id, workflowUser.AccountName);
        }

        /// <summary>
        /// Create the qualified name for the user - the provider prefix and name are 2/3 of the qualified name.
        /// </summary>
        public String CreateQualifiedName(String accountId, String accountName)
        {
            return CreateQualifiedName(this, accountId, accountName);
        }
        /// <summary>
        /// Finds a WorkflowUser corresponding to the provided qualified name.
        /// ResolveTrusteesByIDThenName can be used to change the default behavior for the case
        /// when the input qualifiedName contains an account ID.
        /// </summary>
        /// <param name="qualifiedName">The qualified name to search for.</param>
        /// <param name="user">The WorkflowUser corresponding to the qualified name or null if the user cannot be found</param>
        /// <returns>Returns true if a user is found; otherwise, false.</returns>
        public virtual bool TryResolveQualifiedName(String qualifiedName, out WorkflowUser user)
        {
            // We prefer using the name because the head node may not be able to resolve users
            // that satisfy the prefix.  OTOH, the head node is probably better suited at
            // resolving the user ID - but this probably has to do with the head node's cached
            // knowledge of special users like tracking associates.
            if (ResolveTrusteesByIDThenName)
                return TryResolveQualifiedNameByIdThenName(qualifiedName, out user);

            string prefix, providerName, userId, accountName;
            // Prefix and provider name are compared ignoring case; a name for another provider
            // fails without any lookup.
            if (TryParseQualifiedname(qualifiedName, out prefix, out providerName, out userId, out accountName)
                && String.Equals(prefix, this.Prefix, StringComparison.OrdinalIgnoreCase)
                && String.Equals(this.Name, providerName, StringComparison.OrdinalIgnoreCase))
            {
                // The account name is tried first and the ID only if that lookup fails.
                return this.TryGetUserFromAccountName(accountName, out user) ||
                    this.TryGetUserFromId(userId, out user);
            }
            user = null;
            return false;
        }

        /// <summary>
        /// Find a WorkflowUser by using the Account Name
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public virtual bool TryGetUserFromAccountName(String accountName, out WorkflowUser user)
        {
            WorkflowUserProperty property = this.Properties.AccountNameProperty;
            return FindUserWithProperty(property, accountName, out user);
        }

        /// <summary>
        /// Get a workflow user by using the ID
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public virtual bool TryGetUserFromId(String userId, out WorkflowUser user)
        {
            return this.FindUserWithProperty(this.Properties.IdProperty, userId, out user);
        }

        /// <summary>
        /// Finds a WorkflowUser corresponding to the <paramref name="property"/> with <paramref name="propertyValue"/>.
        /// </summary>
        /// <param name="property">The <see cref="WorkflowUserProperty"/> to use when searching.</param>
        /// <param name="propertyValue">The value to use when searching the property.</param>
        /// <param name="user">The WorkflowUser corresponding to the property value or null if the user cannot be found</param>
        /// <returns>Returns true if a user is found; otherwise, false.</returns>
        public virtual bool FindUserWithProperty(WorkflowUserProperty property, Object propertyValue, out WorkflowUser user)
        {
            // The base implementation finds nothing; lookups only succeed in derived providers
            // that override this.
            user = null;
            return false;
        }

        /// <summary>
        /// Find users with property matching an object value.
        /// </summary>
        /// <param name="property">user property</param>
        /// <param name="propertyValue">value to query for</param>
        /// <param name="limit">maximum number of users to return</param>
        /// <param name="findUsers">Return user</param>
        /// <param name="findGroups">return group</param>
        /// <returns></returns>
        public virtual IList<WorkflowUser> FindUsersWithProperty(WorkflowUserProperty property, Object propertyValue, int limit, bool findUsers, bool findGroups)
        {
            // The base implementation returns an empty list and never null.
            return new List<WorkflowUser>();
        }

        /// <summary>
        /// This method is implemented by providers that support serviceable properties
        /// </summary>
        public virtual void ApplyChanges(string userQualifiedName, Dictionary<string, string> values)
        {
        }

        /// <summary>
        /// Returns a list of WorkflowUserProxy instances that match the given search string. The filter
        /// is performed against a single property.
        /// </summary>
        /// <param name="propertyFilter">The user property to filter the results on.</param>
        /// <param name="searchString">The search string used to find those users.</param>
        public List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy propertyFilter, string searchString)
        {
            SearchForUserOptions options = new SearchForUserOptions();
            return SearchForUsers(propertyFilter, searchString, options);
        }

        /// <summary>
        /// Returns a list of WorkflowUserProxy instances that match the given search string. The filter
        /// is performed against a single property. Include the additional property values for each user.
        /// </summary>
        /// <param name="propertyFilter">The user property to filter the results on.</param>
        /// <param name="searchString">The search string used to find those users.</param>
        /// <param name="additionalProperties">Additional user properties that should be returned for each user that matches the search criteria.</param>
        public virtual List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy propertyFilter, string searchString, WorkflowUserPropertyProxy[] additionalProperties)
        {
            SearchForUserOptions options = new SearchForUserOptions();
            options.AdditionalProperties = additionalProperties;
            return SearchForUsers(propertyFilter, searchString, options);
        }

        /// <summary>
        /// Returns a list of WorkflowUserProxy instances that match the given search string. The filter
        /// is performed against a single property. Include the additional property values for each user.
        /// </summary>
        /// <param name="propertyFilter">The user property to filter the results on.</param>
        /// <param name="searchString">The search string used to find those users.</param>
        /// <param name="userOptions">The <see cref="SearchForUserOptions"/> options to use when searching.</param>
        public virtual List<WorkflowUserProxy> SearchForUsers(WorkflowUserPropertyProxy propertyFilter, string searchString, SearchForUserOptions userOptions)
        {
            // The base implementation returns an empty list.
            return new List<WorkflowUserProxy>();
        }

        /// <summary>
        /// Returns a list of WorkflowUserProxy instances that match the given search string. The filter
        /// is performed against a single property. Include the additional property values for each user.
        /// </summary>
        /// <param name="propertyFilter">The user property to filter the results on.</param>
        /// <param name="searchString">The search string used to find those users.</param>
        /// <param name="additionalPropertyNames">Additional user properties that should be returned for each user that matches the search criteria.</param>
        public virtual List<WorkflowUserProxy> SearchForUsers(String propertyFilter, String searchString, String[] additionalPropertyNames)
        {
            // The list is never null, so the null check in the call below always passes and an
            // empty array is sent when no names are given.
            List<WorkflowUserPropertyProxy> proxies = new List<WorkflowUserPropertyProxy> ();
            if (additionalPropertyNames != null)
            {
                proxies = new List<WorkflowUserPropertyProxy>();
                foreach (String name in additionalPropertyNames)
                    proxies.Add(new WorkflowUserPropertyProxy(name));
            }

            WorkflowUserPropertyProxy proxy = null;
            // A null or empty filter passes a null proxy to the search.
            if (!string.IsNullOrEmpty(propertyFilter))
            {
                proxy = new WorkflowUserPropertyProxy(propertyFilter);
            }
            return SearchForUsers(proxy, searchString, proxies == null ? null : proxies.ToArray());
        }

        /// <summary>
        /// Find a property based on property name
        /// </summary>
        public virtual WorkflowUserProperty FindProperty(WorkflowUserPropertyProxy proxyProperty)
        {
            foreach (WorkflowUserProperty p in this.Properties.GetAllProperties())
            {
                // Names are compared exactly, with case, unlike the case-insensitive lookup in
                // WorkflowUser.GetProperty.
                if (p.Name == proxyProperty.PropertyName)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Find a property based on property name
        /// </summary>
        public WorkflowUserProperty FindProperty(string propertyName)
        {
            foreach (WorkflowUserProperty p in this.Properties.GetAllProperties())
            {
                if (p.Name == propertyName)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public void ReadXml(string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Skips anything before the first UserProvider element; when there is none,
                    // this instance is left unchanged and no error is raised.
                    if (reader.ReadToFollowing(XmlElementName))
                    {
                        // Passes a null version and provider to the reader overload.
                        ReadXml(reader, null, null);
                    }
                }
            }
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Read XML object for user provider
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is on any other element nothing is read.
            if (reader.Name == XmlElementName)
            {
                // Moves past the UserProvider start tag; the Type attribute written there is not
                // read here and is left to the options data.
                reader.Read();  //Read the Wrapper node
                // Options must be read before properties, matching the order WriteXml uses.
                optionsData.ReadXml(reader, version, provider); //Read the options data.             
                properties.ReadXml(reader, version, provider); //Read the properties.
                reader.ReadEndElement();
            }
        }
        /// <summary>
        /// This method writes the provider data.
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public void WriteXml(XmlWriter writer)
        {
            WriteXml(writer, null);
        }

        /// <summary>
        /// Write XML
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The type is written as an attribute on the outer element before the options and
            // properties are written as children.
            XmlUtility.WriteAttributeString(writer, XmlAttributeType, optionsData.Type);
            optionsData.WriteXml(writer, provider); //Serialize the options data.
            properties.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The XML element name to use for serializing this object.
        /// </summary>
        public const string XmlElementName = "UserProvider";

        /// <summary>
        /// The XML attribute name to use for Type for serialization of this object's UserProviderType
        /// enumeration to be a type-safe enum indicator.  The value is "Type"
        /// </summary>
        public const string XmlAttributeType = "Type";
       
        /// <summary>
        /// Replaces the options of this user provider.
        /// </summary>
        public virtual void UpdateConfiguration(UserProviderOptionsData userProviderOptionsData)
        {
            // Replaces the options object itself, so clones made earlier keep the old instance.
            this.optionsData = userProviderOptionsData;
        }

        #endregion

        #region << Overriden methods >>

        /// <summary>
        /// Prefer ProviderDisplayName over ProviderName when used in scripts and string conversions
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
                // An empty display name falls back to Name.
                if (String.IsNullOrEmpty(ProviderDisplayName))
                    return this.Name;
                return this.ProviderDisplayName;
        }
        #endregion

        #region << UserProviderProxy >>
        /// <summary>
        /// Returns a WorkflowUserProvderProxy instance
        /// </summary>
        /// <returns></returns>
        public WorkflowUserProviderProxy ToProxy()
        {
            return WorkflowUserProviderProxy.FromProvider(this);
        }
        #endregion

        #region << Creates download data >>
        /// <summary>
        /// Converts the UserProvider object to a serializable object.
        /// </summary>
        /// <returns></returns>
        public TrusteeDirectoryData CreateDownload()
        {
            TrusteeDirectoryData data = new TrusteeDirectoryData();
            data.DirectoryId = this.Id;
            // The download holds a reference to the live options object rather than a copy.
            data.Options = this.optionsData;
            data.QualifiedName = this.ProviderQualifiedName;

            data.AccountNameProperty = this.CreatePropertyDownload(this.Properties.AccountNameProperty);
            data.DisplayNameProperty = this.CreatePropertyDownload(this.Properties.DisplayNameProperty);
            data.EmailProperty = this.CreatePropertyDownload(this.Properties.EmailProperty);
            data.FolderProperty = this.CreatePropertyDownload(this.Properties.FolderProperty);
            data.IdProperty = this.CreatePropertyDownload(this.Properties.IdProperty);
            data.ManagerProperty = this.CreatePropertyDownload(this.Properties.ManagerProperty);
            data.AdditionalProperties = new List<TrusteePropertyData>();
            foreach (WorkflowUserProperty p in this.Properties.AdditionalProperties)
            {
                data.AdditionalProperties.Add(this.CreatePropertyDownload(p));
            }

            return data;
        }

        /// <summary>
        /// A convenience method to create download data for a provider property.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public TrusteePropertyData CreatePropertyDownload(WorkflowUserProperty property)
        {
            return property.CreatePropertyDownload();
        }
        #endregion

        #region << Events >>
        /// <summary>
        /// To be overriden by an inheriting class to handle the event of a new property being added to this provider
        /// </summary>
        /// <param name="newProperty">The new property that was added</param>
        public virtual void NotifyOfNewProperty(WorkflowUserProperty newProperty)
        {
            //Nothing to do here, override this function in subclasses to do something with the new property.
        }

        /// <summary>
        /// To be overriden by an inheriting class to handle the event of a property being removed from this provider
        /// </summary>
        /// <param name="newProperty">The property that was removed</param>
        public virtual void NotifyOfRemovedProperty(WorkflowUserProperty newProperty)
        {
            //Nothing to do here, override this function in subclasses to do something with the removed property.
        }

        /// <summary>
        /// To be overriden by an inheriting class to handle the event of a property being edited in thsi provider
        /// </summary>
        /// <param name="backup">The property prior to editing</param>
        /// <param name="data">The data used to update the property</param>
        public virtual void NotifyOfEditedProperty(WorkflowUserProperty backup, TrusteePropertyData data)
        {
            //Nothing to do here, override this function in subclasses to do something with the edited property.
        }
        #endregion

        #region << Methods used by user provider implementation >>
        /// <summary>
        /// Request a property for a user, optionally using an additional provider
        /// </summary>
        /// <param name="property">The property</param>
        /// <param name="user">The user</param>
        /// <returns></returns>
        protected virtual object RequestUserProviderProperty(WorkflowUserProperty property, WorkflowUser user)
        {
            object value = null;

            try
            {
                // A missing or invalid AppProvider type, or a provider that throws, is logged and
                // gives null.
                WorkflowUserPropertyProvider provider = (WorkflowUserPropertyProvider)Activator.CreateInstance(property.AppProviderType);
                value = provider.RequestProperty(this, user, property.SearchValue, typeof(object));
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }

            return value;
        }

        /// <summary>
        /// Converts the user provider property to a string
        /// </summary>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual string ConvertPropertyValueToString(WorkflowUserProperty property, Object value)
        {
            if (property != null && !String.IsNullOrEmpty(property.TypeConverter))
            {

                // This converter name is handled here directly instead of being loaded as a type;
                // the value must be a base64 string holding a binary SID.
                if (property.TypeConverter == "base64SIDConverter")
                {
                    try
                    {
                        // For a valid SID this yields its "S-1-..." string form; bad input gives
                        // an empty string.
                        return new SecurityIdentifier(Convert.FromBase64String(Convert.ToString(value)), 0).Value;
                    }
                    catch (Exception ex)
                    {
                        WfLog.Trace(ex);
                        return String.Empty;
                    }
                }

                try
                {
                    // If the converter type cannot be created or cannot convert, the error is
                    // logged and the plain ToString fallback below is used.
                    System.ComponentModel.TypeConverter converter = (System.ComponentModel.TypeConverter)Activator.CreateInstance(property.TypeConverterType);
                    return converter.ConvertToString(value);
                }
                catch (Exception e)
                {
                    ExceptionHandler.DiagnosticException(e);
                }
            }

            // Null gives an empty string, never null.
            if (value == null)
                return String.Empty;

            return value.ToString();
        }

        /// <summary>
        /// Overridden by other providers to handle property change if "supportsChange" return true.
        /// </summary>
        protected virtual void ApplyProviderChange(string qualifiedName, WorkflowUserProperty property, string value)
        {
            try
            {
                // Failures to create the provider or to apply the change are logged, not thrown,
                // so the caller cannot tell a rejected change from a successful one.
                WorkflowUserPropertyProvider provider = (WorkflowUserPropertyProvider)Activator.CreateInstance(property.AppProviderType);
                // An unsupported property is skipped without error.
                if (provider.SupportsChange(this, property.SearchValue))
                {
                    provider.ChangeProperty(this, qualifiedName, property.SearchValue, value);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }
        }

        /// <summary>
        /// Applies a property change for the user through its qualified name.
        /// </summary>
        protected void ApplyProviderChange(WorkflowUser user, WorkflowUserProperty property, string value)
        {
            ApplyProviderChange(user.QualifiedName, property, value);
        }

        /// <summary>
        /// Find the user with the specified qualified name, searching by the user ID first
        /// and then by the account name.
        /// </summary>
        /// <param name="qualifiedName"></param>
        /// <returns></returns>
        private bool TryResolveQualifiedNameByIdThenName(String qualifiedName, out WorkflowUser user)
        {
            string prefix, providerName, userId, accountName;
            if (TryParseQualifiedname(qualifiedName, out prefix, out providerName, out userId, out accountName)
                && String.Equals(prefix, this.Prefix, StringComparison.OrdinalIgnoreCase)
                && String.Equals(this.Name, providerName, StringComparison.OrdinalIgnoreCase))
            {
                // The mirror of TryResolveQualifiedName: the ID is tried first and the account
                // name only if that fails.
                return this.TryGetUserFromId(userId, out user) ||
                    this.TryGetUserFromAccountName(accountName, out user);
            }
            user = null;
            return false;
        }
        #endregion
    }
}
