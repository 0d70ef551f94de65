/*
 * Holds the string names that configuration and XML reading code matches against: settings for
 * Active Directory, eDirectory and Obnevio directory domains, generic user provider properties,
 * and volume and file nodes. Every member is an internal const, so callers get the literal values
 * at compile time and nothing is stored at run time. Several groups reuse the same literal, such
 * as "name", "display", "user" and "network", as separate constants, so editing one leaves the
 * others unchanged.
 */
namespace Obnevio.Workflow {
    /// <summary>
    /// Sealed and holding only constants, the class is used through its type name and has no
    /// instance state.
    /// </summary>
    sealed class RuntimeSR {
        
        // Active Directory
        internal const string ActiveDirectoryPrefix = "AD";
        internal const string ActiveDirectoryDomains = "ActiveDirectoryDomains";
        internal const string ActiveDirectoryDomain = "ActiveDirectoryDomain";
        /// <summary>
        /// Same literal as DefaultEDirectoryProtocol, so both directory kinds default to the LDAP
        /// scheme, but changing one does not change the other.
        /// </summary>
        internal const string DefaultActiveDirectoryProtocol = "LDAP://";
        // config element properties
        internal const string ActiveDirectoryNameProperty = "name";
        internal const string ActiveDirectoryDisplayProperty = "display";
        internal const string ActiveDirectoryProtocolProperty = "protocol";
        internal const string ActiveDirectoryDomainProperty = "domain";
        internal const string ActiveDirectoryUserProperty = "user";
        internal const string ActiveDirectoryPasswordProprety = "password";
        internal const string ActiveDirectoryIsProtectedProperty = "isProtected";
        internal const string ActiveDirectoryAuthType = "authenticationTypes";
        internal const string ActiveDirectoryNetworkElement = "network";

        internal const string ActiveDirectoryFilterValue = "value";
        /// <summary>
        /// In LDAP filter prefix syntax, | is OR and &amp; is AND, so this matches entries that are
        /// users with objectCategory person, or groups. In Active Directory the person clause
        /// leaves out computer accounts, whose objectClass also includes user.
        /// </summary>
        internal const string ActiveDirectoryDefaultFilter = "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))";
        internal const string ActiveDirectoryFilterElement = "filter";

        // eDirectory
        internal const string EDirectoryPrefix = "EDIR";
        internal const string EDirectoryDomains = "EDirectoryDomains";
        internal const string EDirectoryDomain = "EDirectoryDomain";
        internal const string DefaultEDirectoryProtocol = "LDAP://";
        // config element properties
        internal const string EDirectoryNameProperty = "name";
        internal const string EDirectoryDisplayProperty = "display";
        internal const string EDirectoryProtocolProperty = "protocol";
        internal const string EDirectoryDomainProperty = "domain";
        internal const string EDirectoryServerProperty = "server";
        internal const string EDirectoryDistinguishedProperty = "distinguished";
        internal const string EDirectoryUserProperty = "user";
        internal const string EDirectoryPasswordProprety = "password";
        internal const string EDirectoryIsProtectedProperty = "isProtected";
        internal const string EDirectoryAuthType = "authenticationTypes";
        internal const string EDirectoryNetworkElement = "network";

        internal const string EDirectoryFilterValue = "value";
        /// <summary>
        /// Unlike the Active Directory default there is no objectCategory clause, so any entry
        /// whose objectClass is user or group matches.
        /// </summary>
        internal const string EDirectoryDefaultFilter = "(|(objectClass=user)(objectClass=group))";
        internal const string EDirectoryFilterElement = "filter";

        // Obnevio Directory
        internal const string ObnevioDirectoryPrefix = "LF";
        internal const string ObnevioDirectoryDomains = "ObnevioDirectoryDomains";
        internal const string ObnevioDirectoryDomain = "ObnevioDirectoryDomain";
        // config element properties
        internal const string ObnevioDirectoryNameProperty = "name";
        internal const string ObnevioDirectoryDisplayProperty = "display";
        /// <summary>
        /// Here the "network" literal is named as a property, while the Active Directory and
        /// eDirectory groups name the same literal as an element.
        /// </summary>
        internal const string ObnevioDirectoryNetworkProperty = "network";
        internal const string ObnevioDirectoryNetworkServerProperty = "server";
        internal const string ObnevioDirectoryNetworkRepositoryProperty = "repository";
        internal const string ObnevioDirectoryNetworkUserProperty = "user";
        internal const string ObnevioDirectoryNetworkPasswordProperty = "password";
        internal const string ObnevioDirectoryNetworkIsProtectedProperty = "isProtected";
        internal const string ObnevioDirectoryNetworkReadWriteProperty = "readwrite";
        internal const string ObnevioDirectoryNetworkSharedProperty = "shared";

        // generic UserProvider classes
        internal const string UserProviderPropertyName = "name";
        internal const string UserProviderPropertyDisplayName = "display";
        internal const string UserProviderPropertySearchName = "search";
        internal const string UserProviderPropertyApplicationProvider = "appProvider";
        internal const string UserProviderPropertyReadOnly = "readonly";
        internal const string UserProviderTypeConverter = "converter";
        internal const string UserProviderPropertyElement = "property";

        /// <summary>
        /// The value is the plural of UserProviderPropertyElement's value; swapping the two
        /// constants would make code look for the container where it expects a single item.
        /// </summary>
        internal const string UserProviderPropertiesElement = "properties";
        internal const string UserProviderPropertyId = "id";  // allow "<value key="id">30</value>
        internal const string UserProviderPropertyWorkingFolder = "folder"; // allow "<value key="folder">\\folder path</value>

        internal const string UserProviderPropertyGroup = "group";

        internal const string UserProviderPropertyEmail = "email";

        internal const string UserProviderPropertyAccount = "account";

        /// <summary>
        /// Same literal as UserProviderPropertyDisplayName, so both constants match the same
        /// "display" key.
        /// </summary>
        internal const string UserProviderPropertyDisplay = "display";

        internal const string UserProviderPropertyManager = "manager";

        // node names
        internal const string WFV_VolumeElement = "volume";
        /// <summary>
        /// WFV_NameAttribute and WFVFile_NameAttribute share the literal "name", as do
        /// WFV_SizeAttribute and WFVFile_SizeAttribute, so which node is meant rests only on the
        /// constant the caller picks.
        /// </summary>
        internal const string WFV_NameAttribute = "name";
        internal const string WFV_PathAttribute = "path";
        internal const string WFV_ExtensionAttribute = "extension";
        internal const string WFV_FilesElement = "files";
        internal const string WFV_InfoElement = "info";
        internal const string WFV_CountAttribute = "count";
        internal const string WFV_SizeAttribute = "size";
        internal const string WFV_AdditionalPropertyAttribute = "additionalProperty";

        /// <summary>
        /// A file node carries volumePath and volumeName attributes, whose names differ from the
        /// volume node's own path and name attributes.
        /// </summary>
        internal const string WFVFile_FileElement = "file";
        internal const string WFVFile_SizeAttribute = "size";
        internal const string WFVFile_RelativePathAttribute = "relativePath";
        internal const string WFVFile_NameAttribute = "name";
        internal const string WFVFile_ExtAttribute = "ext";
        internal const string WFVFile_VolumePathAttribute = "volumePath";
        internal const string WFVFile_VolumeNameAttribute = "volumeName";
        internal const string WFVFile_BigAttribute = "big";
        internal const string WFVFile_NoContentAttribute = "noContent";
        internal const string WFVFile_AttachAttribute = "attach";
        internal const string WFVFile_ActualExtAttribute = "actualExt";
        
    }
}
