/*
 * Holds the workflow server's fixed strings: status and trace message templates,
 * exception-handling policy names, database setting keys, connection-string formats, security rule
 * names, and formats for assembly names, folders, files and service addresses. Every member is
 * internal and is either a constant or a read-only property returning a literal, so none of these
 * values change at run time. The {n} markers are composite-format placeholders filled in argument
 * order.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security.Permissions;

namespace Obnevio.Workflow {
    internal sealed partial class SR {

        // Class scoped

        internal const string ProcessingInitialRuntimes = "Processing initial runtimes to load.";
        internal const string ProcessingInitialRuntime = "Loading runtime {0}";
        internal const string RetrievingTimers = "Retrieving Timers";
        /// <summary>
        /// Takes three arguments in order: the instance, the runtime and the expiry time.
        /// </summary>
        internal const string ProcessingTimer = "Processing timer. Instance={0} Runtime={1} ExpiredAt={2}";
        internal const string PerformingCleanup = "Performing Workflow File System Cleanup";
        internal const string ProcessDirectoryStatus = "Processing directory {0}";
        internal const string FullDeleteStatus = "Deleting directory {0} and its children.";
        internal const string FileDeleteStatus = "Deleting file {0}."; 
        internal const string EmailExecutorSending = "Sending mail from workflow {0}.";
        internal const string EmailExecutorSent = "Sent mail from workflow {0}."; 
        internal const string ZipFilesExecutorZipping = "Zipping files from workflow {0}.";
        internal const string ZipFilesExecutorZipped = "Zipped files from workflow {0}."; 
        internal const string DownloadEntryExecutorDownloading = "Downloading entry from workflow {0}.";
        internal const string DownloadEntryExecutorDownloaded = "Downloaded entry from workflow {0}."; 
        internal const string SearchExecutorSearching = "Searching entries from workflow {0}.";
        internal const string SearchExecutorSearched = "Searched entries from workflow {0}."; 

        //constants
        internal const string CreationQueueServiceName = "Obnevio.Workflow.Runtime.Services.CreationService";
        internal const string CreationQueueEndPointName = "CreationQueue";

        internal const string CreationServicePolicy = "Creation Service Policy";
        internal const string NotificationServicePolicy = "Notification Service Policy";
        internal const string EmailExceptionPolicy = "Email Exception Policy";
        internal const string PersistenceHelperPolicy = "Persistence Helper Policy";
        internal const string TrackingPolicy = "Tracking Policy";
        internal const string CommonFiles = "<COMMONFILES>";
        internal const string PublisherPolicy = "Publisher Policy";
        internal const string SearchPolicy = "Search Database Policy";
        internal const string ServerServicePolicy = "Server Service Policy";
        internal const string DbHelperPolicy = "Database Helper Policy";
        internal const string WorkflowCompilerPolicy = "Workflow Compiler Policy";
        internal const string WorkflowManagerPolicy = "Workflow Manager Policy";
        internal const string CreationRuleSubscriptionPolicy = "Creation Rule Policy";
        internal const string RuleRetrievalPolicy = "Rule Retrieval Policy";
        internal const string ManagementServicePolicy = "Management Service Policy";
        internal const string UnhandledExceptionPolicy = "Unhandled Exception Policy";
        internal const string ProductName = "Obnevio Workflow";

        //Licensing
        internal const string LicenseFile = "LF.lic";
        /// <summary>
        /// The escaped literal is \Licenses\LF.licx, which begins with a separator, unlike
        /// LicenseFile above, which is a bare file name.
        /// </summary>
        internal const string NewLicenseFile = "\\Licenses\\LF.licx";

        /// <summary>
        /// The text ends with a space after the placeholder.
        /// </summary>
        internal const string SmtpServerTrace = "Default Email Server: {0} ";

        //Database strings
        internal static string PersistenceDatabase { get { return "PersistenceDatabase"; } }
        /// <summary>
        /// Each database key property returns its own member name as text; the later Oracle keys
        /// hold the same kind of value as constants rather than as properties.
        /// </summary>
        internal static string TrackingDatabase { get { return "TrackingDatabase"; } }
        internal static string SearchDatabase { get { return "SearchDatabase"; } }
        internal static string WorkflowDatabase { get { return "WorkflowDatabase"; } }
        internal static string RulesDatabase { get { return "RulesDatabase"; } }
        internal static string SchedulesDatabase { get { return "SchedulesDatabase"; } }
        internal static string AttachmentsDatabase { get { return "AttachmentsDatabase"; } }
        internal static string SearchDatabaseOracle { get { return "SearchDatabaseOracle"; } }
        internal static string WorkflowDatabaseOracle { get { return "WorkflowDatabaseOracle"; } }
        internal const string RulesDatabaseOracle = "RulesDatabaseOracle";
        internal const string SchedulesDatabaseOracle = "SchedulesDatabaseOracle";
        internal const string AttachmentsDatabaseOracle = "AttachmentsDatabaseOracle";
        /// <summary>
        /// Fills server, database, user id and password in that order; the Oracle form below takes
        /// data source, user id and password and has no database part.
        /// </summary>
        internal const string SecureConnectionStringFormat = @"Server={0};Database={1};User ID={2};Password={3};";
        internal const string OracleSecureConnectionStringFormat = @"Data Source={0};User ID={1};Password={2};";

        //Rules
        internal const string PublishWF_Rule = "PublishWorkflowRule";
        internal const string DeleteWF_Rule = "DeleteWorkflowRule";
        internal const string UpdateWF_Rule = "UpdateWorkflowRule";
        internal const string ViewWF_Rule = "ViewWorkflowRule";
        /// <summary>
        /// The Template members hold "WorkflowType" text, and the rule and schedule members below
        /// have no "Rule" suffix, so the stored names cannot be derived from the member names.
        /// </summary>
        internal const string PublishWFTemplate_Rule = "PublishWorkflowTypeRule";
        internal const string DeleteWFTemplate_Rule = "DeleteWorkflowTypeRule";
        internal const string UpdateWFTemplate_Rule = "UpdateWorkflowTypeRule";
        internal const string ViewWFTemplate_Rule = "ViewWorkflowTypeRule";
        internal const string ChangeWFRule_Rule = "ChangeRule";
        internal const string CreateWFRule_Rule = "CreateRule";
        internal const string DeleteWFRule_Rule = "DeleteRule";
        internal const string ViewWFRule_Rule = "ViewRule";
        internal const string ChangeWFSchedule_Rule = "ChangeSchedule";
        internal const string CreateWFSchedule_Rule = "CreateSchedule";
        internal const string DeleteWFSchedule_Rule = "DeleteSchedule";
        internal const string ViewWFSchedule_Rule = "ViewSchedule";
        internal const string StartWorkflow_Rule = "StartWorkflowRule";
        internal const string SuspendWorkflow_Rule = "SuspendWorkflowRule";
        internal const string TerminateWorkflow_Rule = "TerminateWorkflowRule";
        internal const string ResumeWorkflow_Rule = "ResumeWorkflowRule";
        internal const string ViewWorkflowInfo_Rule = "ViewWorkflowInfoRule";
        internal const string SearchWF_Rule = "SearchWorkflowRule";
        internal const string Administrator_Rule = "AdministratorRule";

        internal const string AssemblyVersionFormat = "1.0.{0}.0";
        internal const string WorkflowAssemblyFullNameFormat = "{0:D10}, Version={1}, Culture=neutral, PublicKeyToken=null";
        /// <summary>
        /// No separator is inserted before Workflows, so {0} needs a trailing backslash: "C:\Data\"
        /// and 42 give C:\Data\Workflows\0000000042.tmp.
        /// </summary>
        internal const string TempWorkflowFolder = @"{0}Workflows\{1:D10}.tmp";

        /// <summary>
        /// Starts and ends with a backslash, so it sits between a base folder and a following name
        /// without adding separators.
        /// </summary>
        internal const string Obnevio_Workflow_SubPath = @"\Obnevio\Workflow\";

        internal const string WorkflowEchoServiceBaseAddressFormat = "http://{0}:{1}/WorkflowEchoService/{2}";
        internal const string WorkflowServerIdentificationGuid = "CE6E8F3D-9575-49ca-B53A-6FCC0D59656A";

        /// <summary>
        /// The registry key under which Windows ODBC lists system data sources.
        /// </summary>
        internal const string SystemDSNRegistryPath = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";

        internal const string WorkflowCompilerName = "Obnevio.Workflow.Compiler.exe";
        internal const string Localhost = "localhost";
        internal const string SubscriberTraceFolder = "SubscriberLogs";
        /// <summary>
        /// A relative path two levels below the SubscriberLogs folder named above.
        /// </summary>
        internal const string SubscriberTraceSubFolder = "SubscriberLogs\\{0}\\{1}";
        /// <summary>
        /// {0} and {1} are joined with no separator and {2} follows an underscore: "C:\Logs\",
        /// "sub" and 3 give C:\Logs\sub_3.xml.
        /// </summary>
        internal const string SubscriberTraceFile = "{0}{1}_{2}.xml";
    }
}
