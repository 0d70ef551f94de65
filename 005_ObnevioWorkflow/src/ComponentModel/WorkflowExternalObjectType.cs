using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Defines an external Workflow object.
    /// </summary>
    /// <remarks><seealso cref="WorkflowExternalObjectInfo"/></remarks>
    [DataContract]
    public enum WorkflowExternalObjectType
    {
        /// <summary>
        /// A connection to a registration service used to validate or connect to an Obnevio Server.
        /// </summary>
        [EnumMember]
        ObnevioRegistration = 0,
        /// <summary>
        /// A connection to an Obnevio Server repository used to store Workflow artifacts.
        /// </summary>
        [EnumMember]
        ConnectionProfile = 1,
        /// <summary>
        /// Stores e-mail server settings.
        /// </summary>
        [EnumMember]
        EmailServer = 2,
        /// <summary>
        /// Stores similarly configured folder mappings.
        /// </summary>
        [EnumMember]
        FolderMap = 3,
        /// <summary>
        /// Stores connection information to a trustee (user/group) directory.
        /// </summary>
        [EnumMember]
        TrusteeDirectory = 4,
        /// <summary>
        /// Stores information about an X509 certificate to be used for digital signing.
        /// </summary>
        [EnumMember]
        X509Certificate = 5,
        /// <summary>
        /// Stores mappings from QuickFileds field names to database field names.
        /// </summary>
        [EnumMember]
        ActivityMigrationDefinition = 6,
        /// <summary>
        /// Stores Workflow roles. Roles consist of groups of Workflow email addresses and allows workflow managers to avoid creating static email recipient lists in each Workflow.
        /// </summary>
        [EnumMember]
        WorkflowRoles = 7,
        /// <summary>
        /// Stores connection information to a database.
        /// </summary>
        [EnumMember]
        DataSource = 20,
        /// <summary>
        /// Stores user-defined script methods referenced by script activities.
        /// </summary>
        [EnumMember]
        ScriptReference = 21,
        /// <summary>
        /// Stores information about a QuickFields server.
        /// </summary>
        [EnumMember]
        QuickFieldsServer = 22,
        /// <summary>
        /// Stores information about a connection to a webservice.
        /// </summary>
        [EnumMember]
        ServiceReference = 23,
        /// <summary>
        /// Stores error codes and their corresponding error messages. Similar error codes across various activities are consolidated to one single activity error code.
        /// </summary>
        [EnumMember]
        ActivityErrorCodes = 24,
        /// <summary>
        /// Stores information about holiday dates in the organization.
        /// </summary>
        [EnumMember]
        Holiday = 25,
        /// <summary>
        /// Stores a collection of files to be used as attachments in notification templates and scripting.
        /// </summary>
        [EnumMember]
        Attachment = 26,
        /// <summary>
        /// Stores notification templates used for sending formatted notification emails.
        /// </summary>
        [EnumMember]
        NotificationTemplates = 27,
        /// <summary>
        /// Stores information of a distributed processing server.
        /// </summary>
        [EnumMember]
        DistributedProcessingServer = 28,
        /// <summary>
        /// Kinds of what a workflow refers to that are not stored as server objects (the publisher
        /// links none of them to the workflow).
        /// </summary>
        [EnumMember]
        Condition = 29,
        [EnumMember]
        Data = 30,
        [EnumMember]
        Metadata = 31,
        [EnumMember]
        Field = 32,

        /// <summary>
        /// Identifies a custom external object type used by a trusted component.
        /// </summary>
        [EnumMember]
        Custom = 1000,
    }
}
