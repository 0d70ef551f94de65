namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Describes base forms of repository access.  Users must be granted a specified privilege in 
    /// order to perform a particular operation.
    /// </summary>
    /// <remarks>
    /// Privileges <see cref="Trustee"/> and <see cref="BypassFilters"/> are mutually exclusive.
    /// </remarks>
    public enum LFPrivilege
    {
        /// <summary>
        /// Contains no bits at all.
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Grants the privilege to view, create, delete and modify user and group trustees and their
        /// privileges and Microsoft SQL database connections.
        /// </summary>
        Trustee = 0x00000001,
        /// <summary>
        /// Grants the privilege to view, create, delete and change the name of a volume.
        /// </summary>
        Volume = 0x00000002,
        /// <summary>
        /// Grants the privilege to view, create, delete, change the name, index type, data type and
        /// table properties of repository properties such as template fields, document info fields 
        /// and  Personal Link.
        /// </summary>
        /// <remarks>
        /// Does not include the field definitions for template Select Options Field and any Microsoft SQL
        /// repository properties, as they are not LFSO-aware.
        /// </remarks>
        Property = 0x00000004,
        /// <summary>
        /// Grants the privilege to recursively expose folder structure to the client, through browse
        /// and search operations.
        /// </summary>
        /// <remarks>
        /// For clients physically attached to the repository, this determines if a user can enumerate 
        /// entries, search or change directories and view the contents of documents. 
        /// 
        /// For remote clients, this determines if repository objects will be exposed from the
        /// server. 
        /// </remarks>
        EntryAccess = 0x00000008,
        /// <summary>
        /// Grants the privilege to view and modify existing user-defined templates.
        /// </summary>
        /// <remarks>
        /// It does not allow the user to use templates to set metadata for documents or folders. 
        /// </remarks>
        ReadAccess = 0x00000010,
        /// <summary>
        /// Grants the privilege to view, create, delete and modify retention rules and dispositions.
        /// </summary>
        RecordManager = 0x00000020,
        /// <summary>
        /// Grants the privilege to view, create, delete and modify database connections to ODBC-compliant
        /// databases and custom applications and to register pluggable authentication engines on the server.
        /// </summary>
        Connection = 0x00000040,
        /// <summary>
        /// Grants the privilege to view the system log.
        /// </summary>
        ViewAudit = 0x00000080,
        /// <summary>
        /// Grants the privilege to bypass entry-level security on folders and documents.
        /// </summary>
        BypassPropertyPasswords = 0x00000100,
        /// <summary>
        /// Grants the privilege to enable or disable event monitoring and set frequency of execution for event operations.
        /// </summary>
        ConfigureAudit = 0x00000200,
        /// <summary>
        /// Grants the privilege to modify the fuzzy search level for document file viewing in the Search Window.
        /// </summary>
        ConfigureSettings = 0x00000400,
        /// <summary>
        /// Grants the privilege to build, index, view and delete indices.
        /// </summary>
        ConfigureSearch = 0x00000800,
        /// <summary>
        /// Grants the privilege to perform all of the privilege operations on the server using the 
        /// standalone client Trustee Manager.
        /// </summary>
        SetPrivileges = 0x00001000,
        /// <summary>
        /// Grants the privilege to use the activity view in the Obnevio administration client.
        /// </summary>
        ViewActivityLog = 0x00002000,
        /// <summary>
        /// Grants the privilege to permanently remove records with retention information dialog disposition plugin
        /// and delete reviewable documents using the File->Delete command from the Obnevio client.
        /// </summary>
        PurgeEntries = 0x00004000,
        /// <summary>
        /// Grants the privilege to surpass document or folder filters.
        /// </summary>
        /// <remarks>
        /// Users with this privilege also bypass SRB.
        /// </remarks>
        BypassFilters = 0x00008000,
        /// <summary>
        /// Grants the privilege to import data into a template from an external table.
        /// </summary>
        ExternalTable = 0x00010000,
        /// <summary>
        /// Grants the privilege to allow users to bypass browse rights.
        /// </summary>
        BypassBrowse = 0x00020000,
        /// <summary>
        /// Grants the privilege to view Other user areas in the application file tree.
        /// </summary>
        SeeAllUserAreas = 0x00040000,
        /// <summary>
        /// Grants the privilege to modify, rename and delete all user areas in the application file tree.
        /// </summary>
        ModifyAllUserAreas = 0x00080000,
        /// <summary>
        /// Grants the privilege to add stamp annotations to documents.
        /// </summary>
        Stamp = 0x00100000,
        /// <summary>
        /// Grants the privilege to filter what items will be exposed in a repository enumeration.
        /// </summary>
        FilterExpressions = 0x00200000,
        /// <summary>
        /// Grants the privilege to read and set tags.
        /// </summary>
        Tag = 0x00400000, 
        /// <summary>
        /// Grants the privilege to create new web field templates.
        /// </summary>
        CreateField = 0x00800000, 
        /// <summary>
        /// Grants the privilege to link entries together from remote clients.
        /// </summary>
        /// <remarks>Has no relevance to local clients.</remarks>
        EntryLink = 0x01000000,
        /// <summary>
        /// Grants the privilege to modify the server properties via the Web Client Admin.
        /// </summary>
        RepositoryProperties = 0x02000000,
        /// <summary>
        /// Grants the privilege to modify and delete certificates in the repository.
        /// </summary>
        Certificates = 0x04000000,
        /// <summary>
        /// Grants the privilege to modify an entry's comment.
        /// </summary>
        SetEntryComment = 0x08000000,  
        /// <summary>
        /// Grants the privilege to delete existing revisions of a document.
        /// </summary>
        DeleteRevision = 0x10000000,
        /// <summary>
        /// Grants the privilege to have knowledge of the Com Check Forums properties and to have ability to create replies.
        /// </summary>
        Discussions = 0x20000000,
        /// <summary>
        /// Grants the privilege to search trustees by name (as directory user providers do).
        /// </summary>
        SearchTrusteeName = 0x40000000,
        /// <summary>
        /// Contains all the privilege bits set.
        /// </summary>
        All = 0x3FFFFFFF
    }
}
