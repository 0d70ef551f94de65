/*
 * Gathers the Workflow product's shared values: version strings, strong-name public key tokens,
 * assembly-qualified names, field length limits, and min, default and max bounds for service
 * settings, plus a few parsed Version objects. Most Workflow assembly-qualified names are built by
 * joining WorkflowAssemblyVersionString and a public-key-token constant, so changing either
 * constant changes every name built from it. Const values are copied into each assembly that reads
 * them when that assembly is compiled, so callers must be rebuilt to see a change. The static
 * Version fields, by contrast, are created at run time when the class is initialized. The bounds
 * here are only numbers; nothing in this class checks a value against them.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Net;
using System.Configuration;

namespace Obnevio.Workflow
{
  /// <summary>
  /// Constants pertaining to Workflow Engine Datamodel
  /// </summary>
  public static class CommonConstants
  {
    /// <summary>
    /// The version of the files installed by Workflow.
    /// </summary>
    public const string WorkflowFileVersionString = "10.4.2.246";

    /// <summary>
    /// The version of the assemblies installed by Workflow.
    /// </summary>
    public const string WorkflowAssemblyVersionString = "8.3.0.0";

    /// <summary>
    /// The version of the database schema installed by Workflow.
    /// </summary>
    public const string WorkflowDatabaseVersionString = "10.4.2.1";

    /// <summary>
    /// The buffer size for a small buffer (4K).
    /// </summary>
    public const int StandardSmallBuffer = 4 * 1024;

    /// <summary>
    /// The literal ends in a '$' character, so any comparison against it must include that
    /// character.
    /// </summary>
    public const string WFUser = "WFUser$";

    /// <summary>
    /// This prefix and ActiveDirectoryPrefix are two-letter strings with different letters, so a
    /// value can start with at most one of them.
    /// </summary>
    public const string ObnevioDirectoryPrefix = "LF";

    public const string ActiveDirectoryPrefix = "AD";

    /// <summary>
    /// Kept as a braced string rather than a Guid, so code that needs a Guid must parse it, and
    /// text comparisons are sensitive to the braces and letter case.
    /// </summary>
    public const string BackgroundLfsoInstanceId = "{CD440D0A-C966-4B7B-9743-EAFF788CC900}";

    #region Strong names

    /// <summary>
    /// Each ...Simple constant is a 16-hex-digit string, the 8-byte public key token form that
    /// follows PublicKeyToken= in the names below; the Workflow assemblies take this one.
    /// </summary>
    public const string WorkflowPublicKeySimple = "d8428ff9263e6cda";

    /// <summary>
    /// Token added to the Obnevio.Base, Obnevio.Project and Interop.LFSO names below.
    /// </summary>
    public const string ObnevioComponentPublicKeySimple = "607dd73ee2bd1c00";

    /// <summary>
    /// Token used by the Obnevio.RepositoryAccess and Obnevio.DocumentServices names, but not by
    /// the Workflow.RepositoryAccess names, which use WorkflowPublicKeySimple.
    /// </summary>
    public const string RepositoryAccessPublicKeySimple = "3f98b3eaee6c16a6";

    /// <summary>
    /// Token added to the mscorlib, System, System.Core, System.Data and System.Xml names in the
    /// Common Assemblies region.
    /// </summary>
    public const string SystemPublicKeySimple = "b77a5c561934e089";

    #endregion

    #region Common Constants

    /// <summary>
    /// The length of the tracking message associated with each tracking event.
    /// </summary>
    public const int TrackingMessageLength = 3700;

    /// <summary>
    /// At 512 this is far below the 3700 of TrackingMessageLength, so text within this limit also
    /// fits a tracking message.
    /// </summary>
    public const int OracleMaxErrorMessageLength = 512;

    public const int TrackingMessageExtensionLength = 256;

    public const int TrackingMessageKeyLength = 64;

    /// <summary>
    /// 3900 is 200 more than the 3700 used by TrackingMessageLength,
    /// BusinessProcessStepInstructionLength and MaxStringOptionLength, so this limit cannot be
    /// swapped for those.
    /// </summary>
    public const int ObnevioAnnotationTextLength = 3900;

    /// <summary>
    /// 128KB
    /// </summary>
    public const int DigitalSignatureMaximumImageFileSize = 128 * 1024;

    /// <summary>
    /// 60 * 1024 = 61440, which is below the 131072 of DigitalSignatureMaximumImageFileSize, so a
    /// size between the two is under the hard maximum but over this threshold.
    /// </summary>
    public const int DigitalSignaturePixelResizeThreshold = 60 * 1024;

    /// <summary>
    /// Width 192 and height 96 give a 2:1 ratio; for example, a 384 x 192 image scaled by one
    /// factor to meet both limits lands exactly on 192 x 96.
    /// </summary>
    public const int DigitalSignatureMaxImageWidth = 192;

    public const int DigitalSignatureMaxImageHeight = 96;

    public const int DigitalSignatureCommentLengthLimit = 800;

    public const string SuppressConnectionProfilePrompt = "{F207C146-15D2-4DCB-8A44-A47D34EF847E}";

    #region Unique Class Name Keys

    /// <summary>
    /// The two obsolete names hold the same values, 0 and 1, as SearchDocument_InputParameter and
    /// SearchDocument_OutputParameter, so moving a caller to the newer names keeps its behavior;
    /// using the old ones raises a compiler warning through ObsoleteAttribute.
    /// </summary>
    [Obsolete("Use SearchDocument_InputParameter")]
    public const int ParameterDirection_Input = 0;

    [Obsolete("Use SearchDocument_OutputParameter")]
    public const int ParameterDirection_Output = 1;

    public const int SearchDocument_InputParameter = 0;

    public const int SearchDocument_OutputParameter = 1;

    /// <summary>
    /// 2 follows the two parameter values, so the three SearchDocument_ constants stay distinct.
    /// </summary>
    public const int SearchDocument_ActivityDocument = 2;

    #region GUIDS

    public const string Guid1 = @"<KEY_PART_1_PLACEHOLDER>";

    public const string Guid2 = @"<KEY_PART_2_PLACEHOLDER>";

    public const string Guid3 = @"<KEY_PART_3_PLACEHOLDER>";

    public const string Guid4 = @"<KEY_PART_4_PLACEHOLDER>";

    public const string Guid5 = @"<KEY_PART_5_PLACEHOLDER>";

    #endregion

    /// <summary>
    /// The store name contains a space and must be passed whole.
    /// </summary>
    public const string WorkflowCertificateStore = @"Workflow Store";

    #endregion

    #region Workflow Versioning

    /// <summary>
    /// 0 is below NewWorkflowVersionNumber (1), so any version number of 1 or more can be told
    /// apart from the unknown marker.
    /// </summary>
    public const int UnknownWorkflowVersionNumber = 0;

    public const int NewWorkflowVersionNumber = 1;

    #endregion

    #region Assmeblies

    public const string ObnevioWorkflowRAAssemblyQualifiedName = "Obnevio.Workflow.RA, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;
    
    public const string ActivitiesAssemblyQualifiedName = "Obnevio.Workflow.Activities.83, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ExternalActivitiesAssemblyQualifiedName = "Obnevio.Workflow.Activities.83.External, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioBaseAssemblyQualifiedName = "Obnevio.Base, Version=8.3.1.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string ObnevioBase831AssemblyQualifiedName = "Obnevio.Base, Version=8.3.1.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string ObnevioBase90AssemblyQualifiedName = "Obnevio.Base, Version=9.0.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    /// <summary>
    /// Follows the same pattern as the Obnevio.Base names: the plain and 831 names are equal, and
    /// the 90 name uses 9.0.0.0.
    /// </summary>
    public const string ObnevioProjectAssemblyQualifiedName = "Obnevio.Project, Version=8.3.1.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string ObnevioProject831AssemblyQualifiedName = "Obnevio.Project, Version=8.3.1.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string ObnevioProject90AssemblyQualifiedName = "Obnevio.Project, Version=9.0.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string ActivityBaseAssemblyQualifiedName = "Obnevio.Workflow.Activity.Base, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string DesignerBaseAssemblyQualifiedName = "Obnevio.Workflow.Designer.Base, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string LegacyDesignerBaseAssemblyQualifiedName = "Obnevio.Workflow.Designer.Base, Version=8.3.0.0, Culture=neutral, PublicKeyToken=c6ac3db76bd08676";

    public const string LegacyWorkflowAssemblyQualifiedName = "Obnevio.Workflow, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ActivitiesMigrationAssemblyQualifiedName = "Obnevio.Workflow.Migration.Activities, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string LFSO80AssemblyQualifiedName = "Interop.LFSO80Lib, Version=8.0.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string LFSO81AssemblyQualifiedName = "Interop.LFSO81Lib, Version=8.1.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string LFSO82AssemblyQualifiedName = "Interop.LFSO82Lib, Version=8.2.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string LFSO83AssemblyQualifiedName = "Interop.LFSO83Lib, Version=8.3.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string LFSO90AssemblyQualifiedName = "Interop.LFSO90Lib, Version=9.0.0.0, Culture=neutral, PublicKeyToken=" + ObnevioComponentPublicKeySimple;

    public const string RepositoryAccessQualifiedName = "Obnevio.RepositoryAccess, Version=8.2.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess91QualifiedName = "Obnevio.RepositoryAccess, Version=9.1.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess92QualifiedName = "Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess100QualifiedName = "Obnevio.RepositoryAccess, Version=10.0.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess102QualifiedName = "Obnevio.RepositoryAccess, Version=10.2.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess104QualifiedName = "Obnevio.RepositoryAccess, Version=10.4.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string RepositoryAccess83QualifiedName = "Obnevio.RepositoryAccess83, Version=8.3.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    /// <summary>
    /// These share RepositoryAccessPublicKeySimple and follow the same suffix-to-version pattern,
    /// from 92 to 104.
    /// </summary>
    public const string DocumentServices92QualifiedName = "Obnevio.DocumentServices, Version=9.2.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string DocumentServices100QualifiedName = "Obnevio.DocumentServices, Version=10.0.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string DocumentServices102QualifiedName = "Obnevio.DocumentServices, Version=10.2.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string DocumentServices104QualifiedName = "Obnevio.DocumentServices, Version=10.4.0.0, Culture=neutral, PublicKeyToken=" + RepositoryAccessPublicKeySimple;

    public const string WorkflowRepositoryAccess83QualifiedName = "Obnevio.Workflow.RepositoryAccess.83, Version=8.3.0.0, Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string WorkflowRepositoryAccess84QualifiedName = "Obnevio.Workflow.RepositoryAccess.84, Version=8.4.0.0, Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioActivitiesAssemblyQualifiedName = "Obnevio.Workflow.Activities.Custom, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string WorkflowLfsoAssemblyQualifiedName = "Obnevio.Workflow.Lfso, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ConditionAssemblyQualifiedName = "Obnevio.Workflow.Conditions, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ConditionUIAssemblyQualifiedName = "Obnevio.Workflow.Conditions.UI, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioWorkflowServerAssemblyQualifiedName = "Obnevio.Workflow.Server, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioWorkflowRuntimeAssemblyQualifiedName = "Obnevio.Workflow.Runtime, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string WFSOUIAssemblyQualifiedName = "Obnevio.Workflow.ServerObjectsUI, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioWorkflowCommonAssemblyQualifiedName = "Obnevio.Workflow.Common, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    /// <summary>
    /// Holds the fully qualified name of the scripting activity proxy type.
    /// </summary>
    public const string ScriptingActivityQualifiedTypeName = "Obnevio.Workflow.Activities.Scripting.ScriptingActivityProxy, Obnevio.Workflow.Activities.83, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    /// <summary>
    /// Holds the fully qualified name of the SDK Scripting activity proxy type.
    /// </summary>
    public const string SDKScriptingActivityQualifiedTypeName = "Obnevio.Workflow.Activities.Scripting.SDKScriptingActivityProxy, Obnevio.Workflow.Activities.83, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    /// <summary>
    /// A type-qualified name: the type's full name, a comma, then the same assembly text as
    /// ActivitiesMigrationAssemblyQualifiedName, so both stay in step when the version or token
    /// changes.
    /// </summary>
    public const string WorkflowCreationRuleMigratorQualifiedTypeName = @"Obnevio.Workflow.Migration.StartingRules.WorkflowCreationRuleXmlMigrator, Obnevio.Workflow.Migration.Activities, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string MiteNixAssemblyQuailifiedName = "MiteNix, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    public const string ObnevioWorkflowConnectionAQN = "Obnevio.Workflow.Connection, Version=" + WorkflowAssemblyVersionString + ", Culture=neutral, PublicKeyToken=" + WorkflowPublicKeySimple;

    #endregion

    #region Common Assemblies

    public const string MSCorLibAssemblyName = @"mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=" + SystemPublicKeySimple;

    public const string MSVisualBasicPK = @"Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

    public const string SystemAssemblyName = @"System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=" + SystemPublicKeySimple;

    public const string SystemCoreAssemblyName = @"System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=" + SystemPublicKeySimple;

    public const string SystemDataAssemblyName = @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=" + SystemPublicKeySimple;

    public const string SystemXmlAssemblyName = @"System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=" + SystemPublicKeySimple;

    #endregion

    #region Scripting Constants

    /// <summary>
    /// The three levels are 1, 2 and 4, each a single distinct bit, so any bitwise OR of them still
    /// shows which levels are present.
    /// </summary>
    public const int ScriptDomainLevel_Isolated = 1;

    public const int ScriptDomainLevel_Shared = 2;

    public const int ScriptDomainLevel_Single = 4;

    public const int ScriptingUnhandledExceptionProcessingLevel_AsError = 0;

    public const int ScriptingUnhandledExceptionProcessingLevel_AsWarning = 1;

    #endregion

    #region ServerObjects

    // This 5000 value for Max Cookie Capacity should also be used within LFCO's CookieContainer class
    public const int MaxCookieCapacity = 5000;

    // This 500 value for Max Cookies Per Domain should also be used within LFCO's CookieContainer class
    public const int MaxCookiesPerDomain = 500;

    #endregion

    #region Business Processes

    /// <summary>
    /// 64 matches TrackingMessageKeyLength and BusinessProcessStatusLength, and the 255 below
    /// matches BusinessProcessInstanceNameLength.
    /// </summary>
    public const int BusinessProcessStepReportingId_MaxLength = 64;

    public const int BusinessProcessStepReportingStepName_MaxLength = 255;

    public const int BusinessProcessStepInstructionLength = 3700;

    #endregion

    #region Database Cleanup Constants

    /// <summary>
    /// The default equals the minimum (5) and the maximum is 60, so the default sits at the bottom
    /// of the range.
    /// </summary>
    public const int ScriptDomainTimeout_Default = 5;

    public const int ScriptDomainTimeout_Max = 60;

    public const int ScriptDomainTimeout_Min = 5;

    /// <summary>
    /// Range 1 to 600; the default of 60 lies inside it.
    /// </summary>
    public const int WorkflowTrackingRefresh_Min = 1;

    public const int WorkflowTrackingRefresh_Max = 600;

    public const int WorkflowTrackingRefresh_Default = 60;

    /// <summary>
    /// The entry and trustee limits are both 8; the file limit is 20.
    /// </summary>
    public const int MaxMultipleEntryLimit = 8;

    public const int MaxMultipleTrusteeLimit = 8;

    public const int MaxMultipleFilesLimit = 20;

    /// <summary>
    /// The reporting archive range of 1 to 3650, default 365, has ten times the tracking archive
    /// maximum of 365, whose default is 30.
    /// </summary>
    public const int ReportingArchiveKeepTime_Min = 1;

    public const int ReportingArchiveKeepTime_Max = 3650;

    public const int ReportingArchiveKeepTime_Default = 365;

    public const int TrackingArchiveKeepTime_Min = 1;

    public const int TrackingArchiveKeepTime_Max = 365;

    public const int TrackingArchiveKeepTime_Default = 30;

    /// <summary>
    /// Range 1 to 3600; the four defaults, 60, 300, 600 and 900, all lie inside it, e.g.
    /// Default15Minutes is 15 * 60 = 900.
    /// </summary>
    public const int LongTermDatabaseQueryTimeout_Min = 1;

    public const int LongTermDatabaseQueryTimeout_Max = 3600;

    public const int LongTermDatabaseQueryTimeout_Default15Minutes = 15 * 60;

    public const int LongTermDatabaseQueryTimeout_Default1Minute = 1 * 60;

    public const int LongTermDatabaseQueryTimeout_Default5Minute = 5 * 60;

    public const int LongTermDatabaseQueryTimeout_Default10Minute = 10 * 60;

    public const int TaskCleanupTimerMin = 1;

    public const int OneHourInMinutes = 60;

    #endregion

    #region Server Service Constants

    /// <summary>
    /// Range 1 to 365, with a default of 7.
    /// </summary>
    public const int LogFileKeepTime_Min = 1;

    public const int LogFileKeepTime_Max = 365;

    public const int LogFileKeepTime_Default = 7;

    /// <summary>
    /// The default equals the minimum (5); the maximum of 1440 is 24 * 60.
    /// </summary>
    public const int MediumTermCooldown_Min = 5;

    public const int MediumTermCooldown_Max = 1440;

    public const int MediumTermTermCooldown_Default = 5;

    /// <summary>
    /// LongTermCooldown has a range of 1 to 96 but no default constant here.
    /// </summary>
    public const int LongTermCooldown_Min = 1;

    public const int LongTermCooldown_Max = 96;

    public const int LogFileCompressionFrequency = 6;

    public const int LogFileDeletionFrequency = 24;

    /// <summary>
    /// 3700, the same value as TrackingMessageLength.
    /// </summary>
    public const int MaxStringOptionLength = 3700;

    /// <summary>
    /// Each value is the same text as its member name, so the strings serve as fixed keys, and
    /// renaming a member leaves its value unchanged.
    /// </summary>
    public class NotificationTimer
    {
      public const string OnBehalfOf = "OnBehalfOf";
      public const string AdminEmails = "AdminEmails";
      public const string SubjectLine = "SubjectLine";
      public const string DiagnosticMode = "DiagnosticMode";
      public const string EmailServerName = "EmailServerName";
      public const string FromAddress = "FromAddress";
      public const string IgnoreList = "IgnoreList";
    }

    #endregion

    #region Workflow Subscriber Service Configuration

    /// <summary>
    /// The three thread-count defaults, 1, 1 and 2, lie within SubscriberThreadCount_Min to Max, 0
    /// to 32.
    /// </summary>
    public const int SubscriberStartConditionThreadCount_Default = 1;

    public const int SubscriberParentConditionThreadCount_Default = 1;

    public const int SubscriberWaitConditionThreadCount_Default = 2;

    public const int SubscriberThreadCount_Min = 0;

    public const int SubscriberThreadCount_Max = 32;

    /// <summary>
    /// The default of 60 lies within 0 to 300.
    /// </summary>
    public const int SubscriberStallTimeout_Default = 1 * 60;

    public const int SubscriberStallTimeout_Min = 0;

    public const int SubscriberStallTimeout_Max = 5 * 60;

    /// <summary>
    /// The default of 600 lies within 15 to 86400, where 86400 is 24 * 60 * 60.
    /// </summary>
    public const int SubscriberActivityCacheExpirationTime_Default = 10 * 60;

    public const int SubscriberActivityCacheExpirationTime_Min = 15;

    public const int SubscriberActivityCacheExpirationTime_Max = 24 * 60 * 60;

    /// <summary>
    /// The default equals the maximum (5) in the range 1 to 5.
    /// </summary>
    public const int SubscriberNotificationWaitSeconds_Default = 5;

    public const int SubscriberNotificationWaitSeconds_Min = 1;

    public const int SubscriberNotificationWaitSeconds_Max = 5;

    /// <summary>
    /// The default of 1 lies within 0 to 3.
    /// </summary>
    public const int SubscriberParentConditionOptLevel_Default = 1;

    public const int SubscriberParentConditionOptLevel_Min = 0;

    public const int SubscriberParentConditionOptLevel_Max = 3;

    #endregion

    #region Workflow Connection Constants

    /// <summary>
    /// The default of 5 * 60 = 300 lies within 30 to 3600.
    /// </summary>
    public const int WorkflowConnectionSystemLifetime_Default = 5 * 60;

    public const int WorkflowConnectionSystemLifetime_Min = 30;

    public const int WorkflowConnectionSystemLifetime_Max = 60 * 60;

    #endregion

    #region Workflow Server Constants

    public const int BusinessProcessInstanceNameLength = 255;

    public const int BusinessProcessStatusLength = 64;

    #endregion

    #endregion

    #region Version Fields

    /// <summary>
    /// Parsed from the string constant when the class initializes; a malformed string makes the
    /// Version constructor throw, and a static-initializer failure surfaces as a
    /// TypeInitializationException when the class is used.
    /// </summary>
    public static Version WorkflowFileVersion = new Version(WorkflowFileVersionString);

    /// <summary>
    /// Built from literal numbers, not from WorkflowDatabaseVersionString, so both must be changed
    /// together to stay equal.
    /// </summary>
    public static Version WorkflowDatabaseVersion = new Version(10, 4, 2, 1);

    public static Version WorkflowAssemblyVersion = new Version(WorkflowAssemblyVersionString);

    /// <summary>
    /// Only this field sets a non-zero third part; the others below set major and minor, except
    /// Version1041.
    /// </summary>
    public static Version Version902 = new Version(9, 0, 2, 0);

    public static Version Version91 = new Version(9, 1, 0, 0);

    public static Version Version92 = new Version(9, 2, 0, 0);

    public static Version Version100 = new Version(10, 0, 0, 0);

    public static Version Version102 = new Version(10, 2, 0, 0);

    public static Version Version104 = new Version(10, 4, 0, 0);

    public static Version Version1041 = new Version(10, 4, 1, 0);

    public static Version Vesion1042 = new Version(10, 4, 2, 0);

    #endregion

  }
}
