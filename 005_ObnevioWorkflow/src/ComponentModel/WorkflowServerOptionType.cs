/*
 * Defines the set of server, workflow and subscriber option keys as one enum, with no logic of its
 * own. Each member is one option and carries one attribute that names its value kind (bool, int,
 * double or string) and its default. An attribute may also add Min and Max bounds, an
 * IsWorkflowOption or IsSubscriberOption flag, or CacheValue. These attributes are metadata on the
 * enum fields and can be read through reflection. Values are written explicitly and grouped in
 * numbered bands with unused numbers between them.
 */
namespace Obnevio.Workflow.ComponentModel
{
    #region Namespaces

    using Obnevio.Workflow;

    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    #endregion

    #region Enumerations

    /// <summary>
    /// An enum marked DataContract is serialized by the data contract serializer only through
    /// members that carry EnumMember. With no Value set, each member goes by its own name. Every
    /// member here carries EnumMember, so renaming a member changes what that serializer writes and
    /// reads. A new member left without EnumMember could not be serialized there.
    /// </summary>
    [DataContract]
    public enum WorkflowServerOptionType
    {
        /// <summary>
        /// Values start at 1, so no member has the value 0. A zero, such as
        /// default(WorkflowServerOptionType), names no option in this list.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        UseSSL = 1,
        /// <summary>
        /// An int option with a default and no Min or Max. Members below that do declare bounds
        /// keep their default inside them.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(300)]
        LicenseActivationTimeout = 2,
        /// <summary>
        /// Only a lower bound of -1 is declared, so the default 5 has no declared ceiling and may
        /// go down as far as -1.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(5, Min = -1)]
        MaxADOConnections = 3,
        /// <summary>
        /// The default 21600 lies inside the declared 300..86400. When changing a default here,
        /// keep it between the member's own Min and Max, or the declarations contradict each other.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(21600, Min = 300, Max = 86400)]
        LicenseRevalidationTimer = 4,
        /// <summary>
        /// 2147483647 is int.MaxValue, so this Max, repeated on many members below, sets no ceiling
        /// tighter than the int type already does.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(1800, Min = 1, Max = 2147483647)]
        LicenseReportingTimer = 5,
        /// <summary>
        /// The declared bounds 1..1000 hold the default 10. The bool option that follows,
        /// LogConnectionCallData, is a separate key with its own default.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(10, Min = 1, Max = 1000)]
        LogConnectionCallDataAmount = 6,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        LogConnectionCallData = 7,
        /// <summary>
        /// Default 72 with only Min = 1 declared, so no upper bound is set in this file.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(72, Min = 1)]
        RecentWorkflowCategoryCutoffInHours = 8,
        /// <summary>
        /// DatabaseSchemaVersion
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("8.3.0.0", CacheValue = false)]
        DatabaseSchemaVersion = 9,
        /// <summary>
        /// String options written with no argument give no default in this file; any value they
        /// start with comes from the attribute's own constructor. DatabaseSchemaVersion, just
        /// above, is the only member in the enum that sets CacheValue = false.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption]
        ServiceName = 10,
        [EnumMember]
        [WorkflowServerStringOption]
        NodeId = 11,
        /// <summary>
        /// Members 12 to 15 and 16 to 19 have the same shapes in the same order: a bool cleanup
        /// switch, then time, timeout and frequency ints. They differ only in the time default and
        /// bounds (30 in 1..365 against 365 in 1..3650).
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        TrackingArchiveCleanup = 12,
        [EnumMember]
        [WorkflowServerIntOption(30, Min = 1, Max = 365)]
        TrackingArchiveTime = 13,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1, Max = 3600)]
        TrackingArchiveTimeout = 14,
        /// <summary>
        /// Min equals the default 5, so the default is the lowest value the declared bounds allow.
        /// ReportingArchiveFrequency declares the same 5..1440.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 5, Max = 1440)]
        TrackingArchiveFrequency = 15,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ReportingArchiveCleanup = 16,
        [EnumMember]
        [WorkflowServerIntOption(365, Min = 1, Max = 3650)]
        ReportingArchiveTime = 17,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1, Max = 3600)]
        ReportingArchiveTimeout = 18,
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 5, Max = 1440)]
        ReportingArchiveFrequency = 19,
        /// <summary>
        /// Default -1 with no bounds declared. DefaultDistributedProcessingServer further down has
        /// the same shape.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(-1)]
        DefaultEmailServerId = 20,
        [EnumMember]
        [WorkflowServerStringOption]
        DefaultEmailAddress = 21,
        [EnumMember]
        [WorkflowServerStringOption]
        DefaultEmailSubject = 22,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        CompressLogFiles = 23,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        DeleteOldLogFiles = 24,
        [EnumMember]
        [WorkflowServerIntOption(7, Min = 1, Max = 365)]
        LogFileKeepTime = 25,
        [EnumMember]
        [WorkflowServerIntOption(6, Min = 1, Max = 96)]
        LogFileCompressionFrequency = 26,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        MergeOverflowLogs = 27,
        [EnumMember]
        [WorkflowServerIntOption(24, Min = 1, Max = 96)]
        LogFilePurgingFrequency = 28,
        /// <summary>
        /// This is the first member to set IsWorkflowOption = true. Named attribute arguments may
        /// appear in any order, so Min, Max and IsWorkflowOption mean the same wherever they are
        /// written.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 1, Max = 600, IsWorkflowOption = true)]
        TrackingOptionRefreshFrequency = 29,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 30, Max = 3600, IsWorkflowOption = true)]
        WorkflowConnectionSystemLifetime = 30,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        TrackingRecordWorkflowStartedEvent = 31,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ProcessDoubleSlashEscapesInTokens = 32,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ProcessUriSchemeProtectionInTokens = 33,
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 1, Max = 2147483647)]
        SharepointTrusteeCacheTimeout = 34,
        [EnumMember]
        [WorkflowServerIntOption(3, Min = 1, Max = 2147483647)]
        RenameEntryActivityMaxRetries = 35,
        [EnumMember]
        [WorkflowServerStringOption]
        WorkflowWebServicesUriBase = 36,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        DatabaseMessageCacheCleanup = 37,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1, Max = 3600)]
        DatabaseMessageCacheCleanupTimeout = 38,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ReportConnectionRedirectWarnings = 39,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        UseLFSOForConnections = 40,
        [EnumMember]
        [WorkflowServerStringOption]
        WebWorkflowUriBase = 41,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        UseLFSOForConnectionsForDirectories = 42,
        /// <summary>
        /// Numbers 43 to 49 are unused; the list jumps from 42 to 50. Later bands start at 100,
        /// 150, 170, 200, 1000, 10000, 10100, 20000 and 30000. A new option needs a number not
        /// already taken, since two members with one value would be equal as enum values.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(45, Min = 1, Max = 300)]
        TaskRetryThresholdInSeconds = 50,
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 1, Max = 5000)]
        TaskRetryTimerInterval = 51,
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 1, Max = 3600)]
        TaskRetryTimerCommandTimeout = 52,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        TaskAlertSystemEnabled = 53,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        TaskErrorHandlingSystemEnabled = 54,
        /// <summary>
        /// Both the default and Min are 0, so the default is the bottom of the 0..100 range.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(0, Min = 0, Max = 100)]
        TaskErrorHandlingDepth = 55,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        TaskParallelActivityOptimization = 56,
        [EnumMember]
        [WorkflowServerIntOption(50, Min = 0, Max = 50000)]
        TaskMaxRetryLimit = 57,
        /// <summary>
        /// This is the first double option. Its default and Min are double literals (72d, 0d).
        /// DefaultImageDPIX and DefaultImageDPIY reuse 72d with no bounds.
        /// </summary>
        [EnumMember]
        [WorkflowServerDoubleOption(72d, Min = 0d)]
        TaskAlertLifetime = 58,
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 1, Max = 3600)]
        TaskAlertCheckTimer = 59,
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 1, Max = 60)]
        TaskCleanupTimer = 60,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1, Max = 3600)]
        TaskCleanupTimerTimeout = 61,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        TaskShouldWaitForCleanup = 62,
        /// <summary>
        /// The three TaskThreadSetupInfo members carry the same default string, made of two parts
        /// joined by '|'. Each is its own literal, so editing one leaves the other two unchanged.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("CPU|4")]
        TaskThreadSetupInfo_GeneralTasks = 63,
        [EnumMember]
        [WorkflowServerStringOption("CPU|4")]
        TaskThreadSetupInfo_ExternalTasks = 64,
        [EnumMember]
        [WorkflowServerStringOption("CPU|4")]
        TaskThreadSetupInfo_CustomTasks = 65,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        UseWaitConditionOptimization = 66,
        /// <summary>
        /// Default and Min are both -1, so the range -1..2147483647 starts at the default.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(-1, Min = -1, Max = 2147483647)]
        DefaultEmailServerTimeout = 67,
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1, Max = 900)]
        WaitConditionOptimizationCooldownTime = 68,
        [EnumMember]
        [WorkflowServerIntOption(0, Min = 0, Max = 2147483647)]
        TrusteeDirectorySearchTimeout = 69,
        /// <summary>
        /// Members 70 to 73 repeat one pattern for tracking and for reporting: a method int
        /// defaulting to 1 in 0..int.MaxValue, then a chunk size defaulting to 500 in
        /// 1..int.MaxValue.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 2147483647)]
        TrackingArchiveCleanupMethod = 70,
        [EnumMember]
        [WorkflowServerIntOption(500, Min = 1, Max = 2147483647)]
        TrackingArchiveChunkSize = 71,
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 2147483647)]
        ReportingArchiveCleanupMethod = 72,
        [EnumMember]
        [WorkflowServerIntOption(500, Min = 1, Max = 2147483647)]
        ReportingArchiveChunkSize = 73,
        [EnumMember]
        [WorkflowServerIntOption(300000, Min = 1, Max = 2147483647)]
        FormsFileDownloadOperationTimeout = 74,
        [EnumMember]
        [WorkflowServerIntOption(100000, Min = 1, Max = 2147483647)]
        FormsFileGeneralOperationTimeout = 75,
        [EnumMember]
        [WorkflowServerIntOption(-1)]
        DefaultDistributedProcessingServer = 76,
        /// <summary>
        /// These are the global termination-email options, numbered 77 to 80. The per-workflow ones
        /// sit at 10025 to 10033. The global instance count here has Min 1, while
        /// NumberOfInstancesPerTerminatedEmail allows -1.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(25, Min = 1, Max = 5000)]
        NumberOfInstancesPerTerminatedEmail_Global = 77,
        [EnumMember]
        [WorkflowServerStringOption]
        GlobalTerminationEmailPrefix = 78,
        [EnumMember]
        [WorkflowServerStringOption]
        GlobalAdminEmails = 79,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        GlobalSendTerminationEmailToAdmins = 80,
        /// <summary>
        /// From here through OrphanedTaskMinutesTimer, the option attribute is written before
        /// EnumMember. Attribute order on a member has no effect in C#, so these behave like the
        /// rest.
        /// </summary>
        [WorkflowServerStringOption]
        [EnumMember]
        OracleDatabaseVersion = 81,
        [WorkflowServerIntOption(15, Min = 1, Max = 1440)]
        [EnumMember]
        DriftMinutesForReplay = 82,
        [WorkflowServerBoolOption(false)]
        [EnumMember]
        ProtectAgainstReplayAttacks = 83,
        [WorkflowServerIntOption(30, Min = 1, Max = 1440)]
        [EnumMember]
        OrphanedTaskMinutesTimer = 84,
        /// <summary>
        /// File browser band 100 to 109. The allowed and forbidden list options are strings with no
        /// default given here. The bool switches default to false except FileBrowserAllowGAC, which
        /// defaults to true.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        FileBrowserEnabled = 100,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        FileBrowserAllowHidden = 101,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        FileBrowserAllowSystem = 102,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserForbiddenDirectories = 103,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserForbiddenFiles = 104,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserForbiddenExtension = 105,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserAllowedDirectories = 106,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserAllowedFiles = 107,
        [EnumMember]
        [WorkflowServerStringOption]
        FileBrowserAllowedExtensions = 108,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        FileBrowserAllowGAC = 109,
        /// <summary>
        /// Unlike the argument-less string options, this one gives an explicit empty-string
        /// default.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("", IsWorkflowOption = true)]
        StartWorkflowDirectlyDemands = 110,
        /// <summary>
        /// Min 0 and Max 2 leave exactly three declared values: 0, 1 and 2. The default is 0.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(0, IsWorkflowOption = true, Min = 0, Max = 2)]
        WorkflowIsBlockedStrategy = 111,
        /// <summary>
        /// Numbers 112 to 120 and 124 are unused. The StartWorkflowDirectly options resume at 121
        /// to 123, all flagged IsWorkflowOption.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        StartWorkflowDirectlyDemandsAuthenticated = 121,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        StartWorkflowDirectlyDemandsLFAuthenticated = 122,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        StartWorkflowDirectlyUsesLFAuthentication = 123,
        /// <summary>
        /// The default is a single string literal listing numbers separated by ';'. The attribute
        /// holds it as one string, not as separate values.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("780; 781; 784; 797; 9008; 9014; 9018; 9022; 9024;  9030; 9035; 9042; 9043; 9045; 9047; 9059; 9067; 9167;")]
        DefaultObnevioRetryCodes = 125,
        [EnumMember]
        [WorkflowServerIntOption(3, Min = 1, Max = 30)]
        ObnevioRetryTimeInMinutes = 126,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        CreationServicePerfCountersEnabled = 127,
        /// <summary>
        /// Scripting band 150 to 165. Some scripting-related keys also sit in the 30000 band, such
        /// as ScriptTimeout and ScriptSystemPublicKeyOverride.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingEnabled = 150,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingCSharpAllowed = 151,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingVBAllowed = 152,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ScriptingTerminateDisabledScripts = 153,
        [EnumMember]
        [WorkflowServerStringOption]
        ScriptingTerminateReason = 154,
        /// <summary>
        /// Declared range 1..4, with the default at the lower bound.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 1, Max = 4)]
        ScriptingDomainLevel = 155,
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 5, Max = 60)]
        ScriptingDomainTimeout = 156,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ScriptingAllowAllGACReferences = 157,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingAllowAllDotNetReferences = 158,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingAllowLfsoReferences = 159,
        /// <summary>
        /// Min 0 and Max 1 allow only two values, and the default is 1.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 1)]
        ScriptingUnhandledExceptionProcessingLevel = 160,
        [EnumMember]
        [WorkflowServerStringOption("")]
        ScriptingApplicationBase = 161,
        [EnumMember]
        [WorkflowServerIntOption(2)]
        ScriptingLoaderOptimization = 162,
        /// <summary>
        /// The default is three tokens joined by '|', held as one string literal.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("b77a5c561934e089|b03f5f7f11d50a3a|31bf3856ad364e35")]
        ScriptingFrameworkKeyTokens = 163,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ScriptingAbortsOnTerminate = 164,
        /// <summary>
        /// Default 2 in 1..300. This sits next to ScriptingDomainTimeout (5..60), which is a
        /// separate key with its own bounds.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(2, Min = 1, Max = 300)]
        ScriptDisconnectTimeout = 165,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        AllowWFSOTracking = 170,
        [EnumMember]
        [WorkflowServerIntOption(4096, Min = 1024, Max = 65536)]
        WFSOTrackingSizeLimit = 171,
        /// <summary>
        /// Default 65 with only Min = 0 declared, so the value has no declared ceiling.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(65, Min = 0)]
        DefaultWeekendDays = 175,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ShowAtRiskCountInNotificationSubject = 176,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ShowOverdueCountInNotificationSubject = 177,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        CheckForScriptConfigurationFiles = 178,
        /// <summary>
        /// Band 200 begins here. ADOReportingUser and ADOReportingPassword are plain string options
        /// with no default given.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ADOReportingEnabled = 200,
        [EnumMember]
        [WorkflowServerStringOption]
        ADOReportingUser = 201,
        [EnumMember]
        [WorkflowServerStringOption]
        ADOReportingPassword = 202,
        [EnumMember]
        [WorkflowServerDoubleOption(72d)]
        DefaultImageDPIX = 203,
        [EnumMember]
        [WorkflowServerDoubleOption(72d)]
        DefaultImageDPIY = 204,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        UseCustomServerCertificateValidation = 205,
        /// <summary>
        /// Every Run…AsTask(s) and Run…OutOf(f)Process option from 206 to 221, plus 227, defaults
        /// to true. The member names are kept exactly as written because EnumMember serializes them
        /// by name.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunDataActivitiesOutOffProcess = 206,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunDataActivitiesAsTasks = 207,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunPDFActivitiesAsTasks = 208,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunPDFActivitiesOutOffProcess = 209,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunScriptsAsTasks = 210,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunEmailActivitiesAsTasks = 211,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunDownloadActivitiesAsTasks = 212,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunDownloadActivitiesOutOfProcess = 213,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunZipActivitiesAsTasks = 214,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunZipActivitiesOutOfProcess = 215,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunLookupTrusteeActivitiesAsTasks = 216,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunMigrateActivitiesAsTask = 217,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunBriefcaseActivitiesAsTask = 218,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunFindEntriesActivityAsTask = 219,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunSearchActivityAsTask = 220,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunWaitForEntryChangedActivityAsATask = 221,
        /// <summary>
        /// The two Disable… switches, 222 and 223, default to false, unlike the Run… options around
        /// them.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        DisableInvokeActivityEntryRefresh = 222,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        DisableInvokeActivityWorkflowVerification = 223,
        /// <summary>
        /// The retry time (30, 1..86400) and the retry window below (4320, 1..10080) are separate
        /// keys with separate bounds. Nothing here ties one to the other.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(30, Min = 1, Max = 86400)]
        WorkflowCompletionRetryTimeInSeconds = 224,
        [EnumMember]
        [WorkflowServerStringOption]
        FSECatalogID = 225,
        [EnumMember]
        [WorkflowServerIntOption(4320, Min = 1, Max = 10080)]
        WorkflowCompletionMaxRetryWindowInMinutes = 226,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        RunDocumentEditingActivitiesAsTasks = 227,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        RemoveProfileConnection = 228,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        WfServerAdvertise = 229,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        NotifyPublishingOldWorkflow = 230,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        OnlyAllowCreatorToSeeWorkflow = 231,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        AllowUnknownUsersToViewWorkflows = 232,
        /// <summary>
        /// Annotation cascade band 1000 to 1003. These are int options with small declared ranges,
        /// and the jog increment allows 0.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(25, Min = 1, Max = 500)]
        AnnotationCascadeStep = 1000,
        [EnumMember]
        [WorkflowServerIntOption(1000, Min = 1, Max = 5000)]
        AnnotationCascadePasses = 1001,
        [EnumMember]
        [WorkflowServerIntOption(15, Min = 5, Max = 100)]
        AnnotationCascadeResetScaleFactor = 1002,
        [EnumMember]
        [WorkflowServerIntOption(7, Min = 0, Max = 50)]
        AnnotationCascadeStepJogIncrement = 1003,
        /// <summary>
        /// Sits alone at 1100. Default 8192, with Min 100 and no ceiling below int.MaxValue.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(8192, Min = 100, Max = 2147483647)]
        DataActivityLargeColumnThreshold = 1100,
        /// <summary>
        /// Workflow band 10000 to 10037. Every member in this band sets IsWorkflowOption = true, so
        /// a new member added here should set it too to match.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        WorkflowUnloadOnIdle = 10000,
        /// <summary>
        /// The default is int.MaxValue, and no Min or Max is declared.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(2147483647, IsWorkflowOption = true)]
        WorkflowTrackingOptions = 10001,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        WorkflowSingleInstanceExecution = 10002,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        WorkflowTasksShouldExecuteDirectly = 10003,
        [EnumMember]
        [WorkflowServerIntOption(1, IsWorkflowOption = true)]
        WorkflowFlags = 10004,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        BusinessProcessServer = 10005,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        BusinessProcessProfileId = 10006,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        BusinessProcessProfile = 10007,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        BusinessProcessRepository = 10008,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        BusinessProcessRepositoryUUID = 10009,
        [EnumMember]
        [WorkflowServerIntOption(-1, IsWorkflowOption = true)]
        BusinessProcessId = 10010,
        [EnumMember]
        [WorkflowServerStringOption("Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy, Obnevio.Workflow.Designer.Base, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda", IsWorkflowOption = true)]
        WorkflowRootProxyType = 10011,
        [EnumMember]
        [WorkflowServerStringOption("", IsWorkflowOption = true)]
        WorkflowRootProxyKey = 10012,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        UpdateBusinessProcessAverageInObnevio = 10013,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        ResolveAssociatedEntries = 10014,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        ResolveAssociatedEntryShortcuts = 10015,
        /// <summary>
        /// Min -1 and Max 1 allow three values, and the default is -1 at the lower bound.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(-1, Min = -1, Max = 1, IsWorkflowOption = true)]
        BusinessProcessIsActive = 10016,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        WorkflowDebuggingEnabled = 10017,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        PerformBusinessProcessStartingRuleCheck = 10018,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        AllowWorkflowViewersToStartDirectly = 10019,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        RecheckClientRuleSecurityFilter = 10020,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        RecheckClientRuleRequirementsFilter = 10021,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        RecheckClientRuleMetadataFilter = 10022,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        PerformStartingWorkflowChecks = 10023,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        EnableDebuggingOnWorkflowTermination = 10024,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        WorkflowAdminEmails = 10025,
        [EnumMember]
        [WorkflowServerStringOption(IsWorkflowOption = true)]
        TerminatedEmailSubjectPrefix = 10026,
        /// <summary>
        /// Unlike the global NumberOfInstancesPerTerminatedEmail_Global (25, Min 1), this
        /// per-workflow option defaults to -1 and allows it.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(-1, IsWorkflowOption = true, Min = -1, Max = 5000)]
        NumberOfInstancesPerTerminatedEmail = 10027,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        SendEmailOnTermination = 10028,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        ShowDiagnosticsInTerminationEmail = 10029,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        SendTerminationEmailToAdmins = 10030,
        /// <summary>
        /// Min 0 means zero lies within the declared bounds. The default is 25.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(25, IsWorkflowOption = true, Min = 0, Max = 5000)]
        MaxTerminationEmailsPerHour = 10031,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        SendTerminationEmailOnTimer = 10032,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        SendTerminationEmailToOnlyAdmins = 10033,
        [EnumMember]
        [WorkflowServerStringOption("", IsWorkflowOption = true)]
        BusinessProcessRuleModified = 10034,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        WorkflowPerformanceTracking = 10035,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        EnsureWorkflowHasAnInitiator = 10036,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        VerifyInitiatorIsSameAsCaller = 10037,
        /// <summary>
        /// Subscriber options are 10100 to 10109 and 10113, each marked IsSubscriberOption. The
        /// number 10104 is unused, and no member in the enum sets both IsSubscriberOption and
        /// IsWorkflowOption.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 32, IsSubscriberOption = true)]
        StartConditionThreadCount = 10100,
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 32, IsSubscriberOption = true)]
        ParentConditionThreadCount = 10101,
        /// <summary>
        /// Default 2, while the start and parent thread counts above default to 1. All three share
        /// the 0..32 range.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(2, Min = 0, Max = 32, IsSubscriberOption = true)]
        WaitConditionThreadCount = 10102,
        [EnumMember]
        [WorkflowServerStringOption(IsSubscriberOption = true)]
        RepositoryUserExclusionFilter = 10103,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsSubscriberOption = true)]
        TraceSubscriberConditions = 10105,
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 0, Max = 300, IsSubscriberOption = true)]
        SubscriberStallTimeoutInSeconds = 10106,
        /// <summary>
        /// The default 5 equals Max, so it is the top of the 1..5 range.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 1, Max = 5, IsSubscriberOption = true)]
        SubscriberNotificationWaitSeconds = 10107,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsSubscriberOption = true)]
        SubscriberCachesNotificationActivity = 10108,
        [EnumMember]
        [WorkflowServerIntOption(600, Min = 15, Max = 86400, IsSubscriberOption = true)]
        SubscriberActivityCacheExpirationTime = 10109,
        /// <summary>
        /// Members 10110 to 10112 and 10114 share the 10100 band but carry neither
        /// IsSubscriberOption nor IsWorkflowOption.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        ServerInfiniteLoopProtectionEnabled = 10110,
        /// <summary>
        /// Default 10000 with no bounds declared. Its bool switch is
        /// ServerInfiniteLoopProtectionEnabled, just above.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(10000)]
        ServerInfiniteLoopProtectionMaxIterations = 10111,
        /// <summary>
        /// Default 32 with only Min = 4 declared.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(32, Min = 4)]
        InvokeStackOverflowDepth = 10112,
        [EnumMember]
        [WorkflowServerIntOption(1, Min = 0, Max = 3, IsSubscriberOption = true)]
        ParentConditionOptLevel = 10113,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        RemoveSystemProfiles = 10114,
        /// <summary>
        /// Band 20000 holds two bool options, both defaulting to false.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        SuppressRemoteEndpointRequiredException = 20000,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ResolveTrusteesByIdThenName = 20001,
        /// <summary>
        /// Options read by the server, the runtime and the activities; numbered from 30000.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        AdvancedSkipEntryVerification = 30000,
        /// <summary>
        /// In the 30000 band, only BpTrackAverageDuration, TrackWorkflowParameters,
        /// UseDelayedTracingServiceWriting and Version set IsWorkflowOption = true. The rest are
        /// server-level.
        /// </summary>
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        AdvancedSupportNewWorkflow = 30001,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        AllowAnonymousDatabaseQueries = 30002,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        AllowDirectStartOperation = 30003,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        AllowV8ClientCompatibility = 30004,
        /// <summary>
        /// In this band, the int options (30005, 30008, 30018, 30022, 30023, 30029) each declare
        /// only Min = 1 and no Max.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(300, Min = 1)]
        BindingCacheTimeOut = 30005,
        [EnumMember]
        [WorkflowServerBoolOption(true, IsWorkflowOption = true)]
        BpTrackAverageDuration = 30006,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        DebugDatabase = 30007,
        [EnumMember]
        [WorkflowServerIntOption(30, Min = 1)]
        DebugRuntime = 30008,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        DisableActivitiesDirectExecution = 30009,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        EnableLongRunningTasks = 30010,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ExternalWorkerProcess = 30011,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        IncludeLFSOLibraryScripting = 30012,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        IncludeMicrosfotSystemAssembliesScripting = 30013,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        IncludeObnevioGenericAssembliesScripting = 30014,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        OptionDisableLfsoV9 = 30015,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        SAPerformanceHighThroughput = 30016,
        /// <summary>
        /// Gives an explicit empty-string default, like ScriptingApplicationBase.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("")]
        ScriptSystemPublicKeyOverride = 30017,
        [EnumMember]
        [WorkflowServerIntOption(60, Min = 1)]
        ScriptTimeout = 30018,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ServerSystemMaintenance_ConsiderTaskLongRunning = 30019,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ServiceIgnoresActivityAuthentication = 30020,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        ShowAuthenticationProviderInformation = 30021,
        /// <summary>
        /// The two sticky-note factors share the default 15 with AnnotationCascadeResetScaleFactor.
        /// They declare only Min 1, while that option declares 5..100.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(15, Min = 1)]
        StickyNoteCascadeHeightFactor = 30022,
        [EnumMember]
        [WorkflowServerIntOption(15, Min = 1)]
        StickyNoteCascadeWidthFactor = 30023,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        TrackWorkflowParameters = 30024,
        [EnumMember]
        [WorkflowServerBoolOption(false)]
        UnrestrictedFileProcessing = 30025,
        [EnumMember]
        [WorkflowServerBoolOption(false, IsWorkflowOption = true)]
        UseDelayedTracingServiceWriting = 30026,
        [EnumMember]
        [WorkflowServerBoolOption(true)]
        UseQueues = 30027,
        /// <summary>
        /// A string workflow option with an empty default. It is distinct from the version text
        /// used in DatabaseSchemaVersion and WorkflowRootProxyType.
        /// </summary>
        [EnumMember]
        [WorkflowServerStringOption("", IsWorkflowOption = true)]
        Version = 30028,
        /// <summary>
        /// This is the highest value in the enum. The trailing comma is legal, so a new member can
        /// follow it directly with a number above 30029.
        /// </summary>
        [EnumMember]
        [WorkflowServerIntOption(5, Min = 1)]
        WorkflowDbConnectTimeout = 30029,
    }
    #endregion
}
