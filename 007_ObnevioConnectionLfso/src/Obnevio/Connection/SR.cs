/*
 * Gathers the constants that the connection code shares: profile folder and file names, XML
 * element and attribute names, connection-string keys, format and split characters, and image keys
 * for tree nodes. It also exposes a single lazily created ResourceManager for the assembly's
 * Properties.Resources, through which GetObject and GetString look up embedded resources by name.
 */
using System;

namespace Obnevio.Connection {
    /// <summary>
    /// The constructor is private, so code outside the class uses only its constants and static
    /// members; the single instance exists only to hold the ResourceManager.
    /// </summary>
    internal sealed class SR {
        internal const string PathSeparator = "\\";
        internal const char PathSeparatorChar = '\\';
        internal const string EntryInformationElement = "EntryInformation";
        internal const string EntryIdElement = "EntryId";
        internal const string EntryFullPathElement = "EntryFullPath";
        internal const string EntryServerElement = "EntryServer";
        internal const string EntryRepositoryElement = "EntryRepository";
        internal const string EntryGuidElement = "EntryGuid";
        internal const string WorkflowUser = "WFUser$";
        internal const string ProfileSectionName = "obnevioConnectionProfiles";
        internal const string ApplicationName = "Obnevio Workflow";
        internal const string ValidationApplicationName = "Obnevio Workflow Login Validation";
        internal const string UserProfileSeperator = "__@";

        internal static readonly Guid InstanceKey = new Guid("{3603AF5E-A013-4f56-99A0-B6D2E395C4A6}");

        /// <summary>
        /// These are arrays so they can be handed straight to String.Split. Splitting
        /// "server=s1;repository=r1" on the first gives "server=s1" and "repository=r1", and
        /// splitting each part on the second gives a key and a value.
        /// </summary>
        internal static readonly char[] CSAttributeSplit = new char[] { ';' };
        internal static readonly char[] CSElementSplit = new char[] { '=' };

        internal const string ConnectionPolicy = "ConnectionPolicy";

        /// <summary>
        /// These are the key names matched against the keys produced by the split characters above,
        /// and the spelling of each value is what must match.
        /// </summary>
        internal const string Server = "server";
        internal const string Repository = "repository";
        internal const string User = "uer";
        internal const string Password = "password";
        internal const string UseSSL = "UseSSL";
        internal const string WA = "WA";
        internal const string Integrated = "Integrated";
        internal const string ReadOnly = "ReadOnly";
        internal const string InstanceId = "InstanceId";
        internal const string NotAConnectionString = "The given arguement is not a connection string.";
        /// <summary>
        /// {0} takes the method name, so formatting with "Save" gives "The method Save is not
        /// allowed in this context."
        /// </summary>
        internal const string OperationDenied = "The method {0} is not allowed in this context.";

        internal const string CPNS = "http:\\obnevio\\workflow\\connection";
        internal const string ConnectionProfile = "ConnectionProfile";
        internal const string ProfileName = "ProfileName";
        internal const string InternalProfileId = "ProfileId";
        internal const string InternalProfile = "InternalProfile";
        internal const string ConnectionInfo = "ConnectionInfo";

        /// <summary>
        /// The path for the connection profile xml.
        /// </summary>
        internal const string CPFolderPathOld = "Obnevio\\Workflow\\";
        /// <summary>
        /// These folder paths are relative and carry no leading separator, so they must be combined
        /// with a base directory before use.
        /// </summary>
        internal const string CPFolderPathOld2 = "Obnevio\\Workflow 8.3\\";
        internal const string CPFolderPath = "Obnevio\\WF\\Profiles";
        /// <summary>
        /// The path for the legacy connection profile xml.
        /// </summary>
        internal const string CPLegacyFolderPath = "Obnevio\\Workflow\\";
        internal const string CPFilename = "ConnectionProfiles.xml";
        internal const string CPExtFilter = "*.xml";
        internal const string ConnectionProfileManager = "ConnectionProfileManager";

        internal const string UserProviderSection_ElementsProperty = "profiles";
        internal const string UserProfileElement_Name = "name";
        /// <summary>
        /// This is the name of the .NET protected-configuration provider that encrypts
        /// configuration sections with the Windows data protection API.
        /// </summary>
        internal const string EncryptionProvider = "DataProtectionConfigurationProvider";
        internal const string XML_EncNS = "http://www.w3/.org/2001/04/xmlenc#";
        /// <summary>
        /// This is the XML Encryption type URI marking that a whole element, not only its content,
        /// was encrypted.
        /// </summary>
        internal const string XML_EncType = "http://www.w3.org/2001/04/xmlenc#Element";
        internal const string EncryptedData = "EncryptedData";
        internal const string CipherData = "CipherData";
        internal const string CipherValue = "CipherValue";
        internal const string IntegrityCheck = "IntegrityCheck";
        internal const string TypeAttr = "type";

        /// <summary>
        /// The same separator is kept both as a string for concatenation and as a char for
        /// String.Split.
        /// </summary>
        internal const string Connection_ServerSeparator = ".";
        internal const char Connection_ServerSeparatorChar = '.';

        /// <summary>
        /// Formatting with "a" and "b" gives "a; b".
        /// </summary>
        internal const string ConnectionManager_ToStringFormat = "{0}; {1}";
        internal const string ConnectionManager_Deleted = "Deleted Item";

        /// <summary>
        /// Formatting each code with "{0};" and appending gives "780;781;", which ends in ';'.
        /// Splitting that on the splitter char therefore yields an empty last item unless empty
        /// entries are removed. The default error lists in Settings also contain spaces after the
        /// separators, so split items such as " 781" keep a leading space.
        /// </summary>
        internal const string OptionsProvider_ErrorListFormat = "{0};";
        internal const char OptionsProvider_SplitterChar = ';';

        internal const char EntryHelper_Separator = '\\';
        /// <summary>
        /// With the separator as the middle argument, "Root", '\\' and "Docs" give "Root\Docs". The
        /// format inserts no separator of its own.
        /// </summary>
        internal const string EntryHelper_PathFormat = "{0}{1}{2}";

        internal const string ObnevioUser_Attribute_DisplayName = "Display Name";
        internal const string ObnevioUser_Attribute_FirstName = "First Name";
        internal const string ObnevioUser_Attribute_LastName = "Last Name";
        internal const string ObnevioUser_Attribute_Email = "Email";
        internal const string ObnevioUser_Attribute_Id = "WorkflowId";
        internal const string ObnevioUser_Attribute_WorkflowFolder = "WorkflowFolder";

        internal const string ObnevioUserProvider_SpecialUserChar = "$";
        /// <summary>
        /// In this non-verbatim literal "\\" is a single backslash, so formatting "a" and "b" gives
        /// "a\b".
        /// </summary>
        internal const string ObnevioUserProvider_QualifiedNameFormat = "{0}\\{1}";
        internal const string ObnevioUserProvider_Prefix = "LF";

        internal const string ConnectionProfileSerializerComment = "Generated by the ConnectionProfileSerializer";
        internal const string ConnectionProfileSerializerFromXml = "FromXML";

        internal const string Theme_PropertyBroderColor = "PropertyBorderColor";

        internal const string WorkflowProfileCollection = "WorkflowConnectionProfileCollection";

        #region Get Resource methods

        /// <summary>
        /// The instance is created on first use of Instance and reused afterwards. The
        /// ResourceManager is reached only through it.
        /// </summary>
        private static SR instance;
        private System.Resources.ResourceManager resources;
        /// <summary>
        /// Resolves to "Obnevio.Connection.Properties.Resources"; renaming the namespace changes
        /// this base name, so it must still match the embedded resource name.
        /// </summary>
        private string resourceClass = typeof(SR).Namespace + ".Properties.Resources";

        /// <summary>
        /// The ResourceManager is bound to the base name and this assembly, but it loads no
        /// resource set until the first lookup.
        /// </summary>
        private SR() {
            resources = new System.Resources.ResourceManager(resourceClass, GetType().Assembly);
        }

        /// <summary>
        /// Any first access to Resources, GetObject or GetString goes through this getter, so those
        /// calls never see an unset instance.
        /// </summary>
        private static SR Instance {
            get {
                if (instance == null) {
                    instance = new SR();
                }
                return instance;
            }
        }

        public static System.Resources.ResourceManager Resources {
            get {
                return Instance.resources;
            }
        }

        /// <summary>
        /// ResourceManager.GetObject looks in the current UI culture and falls back to the neutral
        /// resources. It returns null when no resource has that name.
        /// </summary>
        public static object GetObject(string name) {

            if (Instance == null) {
                return null;
            }

            return Instance.resources.GetObject(name);
        }

        /// <summary>
        /// A name that does not exist gives null rather than an exception. A name that exists but
        /// holds a non-string resource makes ResourceManager.GetString throw
        /// InvalidOperationException.
        /// </summary>
        public static string GetString(string name) {

            if (Instance == null) {
                return null;
            }

            return Instance.resources.GetString(name);
        }

        #endregion Get Resource methods

        /// <summary>
        /// These are image keys for tree nodes, grouped as opened/closed pairs per kind of node.
        /// Each value must match a key in whatever image list the tree uses.
        /// </summary>
        internal const string BrowsableTreeNode_DocumentKey = "Document";
        internal const string BrowsableTreeNode_DocumentShortcutKey = "DocumentShortcut";
        internal const string BrowsableTreeNode_FolderClosedKey = "ClosedFolder";
        internal const string BrowsableTreeNode_FolderOpenedKey = "OpenedFolder";
        internal const string BrowsableTreeNode_ShortcutOpenedKey = "OpenedShortcut";
        internal const string BrowsableTreeNode_ShortcutClosedKey = "ClosedShortcut";

        internal const string BrowsableTreeNode_RecordClosedKey = "ClosedRecord";
        internal const string BrowsableTreeNode_RecordOpenedKey = "OpenedRecord";

        internal const string BrowsableTreeNode_RecordShortcutClosedKey = "ClosedRecordShortcut";
        internal const string BrowsableTreeNode_RecordShortcutOpenedKey = "OpenedRecordShortcut";

        internal const string BrowsableTreeNode_RecordSeriesClosedKey = "ClosedRecordSeries";
        internal const string BrowsableTreeNode_RecordSeriesOpenedKey = "OpenedRecordSeries";

        internal const string BrowsableTreeNode_RecordSeriesShortcutClosedKey = "ClosedRecordSeriesShortcut";
        internal const string BrowsableTreeNode_RecordSeriesShortcutOpenedKey = "OpenedRecordSeriesShortcut";
    }
}
