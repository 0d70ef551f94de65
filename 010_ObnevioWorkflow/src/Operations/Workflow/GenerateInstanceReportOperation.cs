/*
 * Builds a downloadable XML report for one workflow instance. Initialize reads and validates the
 * instance id and the report options. Execute then loads the instance, checks view permission and
 * fills an InstanceReportDocument. When the instance's flag 2L is set, that includes
 * business-process data. GenerateInstanceReport adds activity details, parameters, invoked child
 * instances and the average running time. The finished document is saved as XML and queued on the
 * context as a pending download, and the client receives its transfer id. The private helpers run
 * in a fixed order and share one WorkflowInstanceContext, whose name and proxy maps are filled by
 * the activity-detail pass and then reused while resolving data items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow
{
  internal sealed class GenerateInstanceReportOperation : WorkflowCanvasOperation
  {
    /// <summary>
    ///   Do not load more than 1000 (BP Step/Participant/Event) into memory when constructing the report
    /// </summary>
    private const int TrimCap = 1000;
    /// <summary>
    /// Set by Initialize and read by Execute, so Initialize must run first; a null value is
    /// rejected there.
    /// </summary>
    private InstanceReportOptionData formatOptions;
    private Guid instanceId;

    protected override KnownOperation Operation
    {
      get { return KnownOperation.GenerateInstanceReport; }
    }

    public override void Initialize(WcfOperationContext context)
    {
      // A missing id parameter becomes Guid.Empty, so a missing id and an explicit empty id both
      // end in the same argument exception.
      instanceId = context.Parameters.GetIdParameter<Guid>() ?? Guid.Empty;
      if (instanceId == Guid.Empty)
      {
        throw WER.NewArgumentNullException("Id");
      }

      formatOptions = context.Parameters.GetParameter<InstanceReportOptionData>("Value");
      if (formatOptions == null)
      {
        throw WER.NewArgumentNullException("Value");
      }

      // The base initializer runs only after both parameters have passed validation.
      base.Initialize(context);
    }

    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      // Each SearchQuery is disposed as soon as its query returns; a null result means no such
      // instance and becomes an object-not-found error.
      WorkflowInstanceData data = RetrieveWorkflowInstance(instanceId);
      if (data == null)
      {
        throw WER.NewObjectNotFound(instanceId);
      }

      // Must have permission to view workflow of this type to see report
      PermissionChecker.CheckPermissionToViewWorkflow(data.WorkflowId, context);

      var document = new InstanceReportDocument();
      document.OptionFlags = formatOptions.OptionFlags;
      // Writes the requested id onto the retrieved data, because every later query in
      // GenerateInstanceReport keys on data.InstanceId.
      data.InstanceId = instanceId;
      document.AddInstanceDataToDocument(data);

      IWorkflow canvas = null;
      // Business-process data is read only when flag 2L is set on the instance, all keyed by its
      // TrackingId.
      if (data.HasFlag(2L))
      {
        using (var bpDb = new BusinessProcessDBHelper())
        {
          document.BusinessProcessInstance = bpDb.GetInstance(data.TrackingId, false);
          if (document.BusinessProcessInstance != null)
          {
            // Events, participants, steps and links are loaded only when the process instance
            // itself exists; mapping and trimming must follow all four loads.
            document.BusinessProcessEvents = bpDb.GetInstanceEvents(data.TrackingId, false);
            document.BusinessProcessParticipants = bpDb.GetInstanceParticipants(data.TrackingId, false);
            document.BusinessProcessSteps = bpDb.GetInstanceSteps(data.TrackingId, false);
            document.BusinessProcessLinks = bpDb.GetInstanceLinks(data.TrackingId, false);

            document.MapParticipantsAndSteps();                     //Map Participants and Steps to BP Activities
            document.TrimBPData(TrimCap);                   //Trim the BP Report for XML Document Size Limits

          }
          else
          {
            // When no process instance is found, the flag is cleared on data so the later report
            // steps no longer treat it as a business-process instance.
            data.SetFlag(2L, false);
          }
        }
      }

      // The canvas is requested for the instance's exact workflow version; GenerateInstanceReport
      // tolerates a null canvas by leaving the proxy list unset.
      canvas = CreateWorkflowCanvas(data.WorkflowId, data.Version, false);

      GenerateInstanceReport(document, data, canvas, formatOptions);

      // The XML is wrapped as a binary download, stored on the context, and only its transfer id
      // is returned to the caller.
      var download = new BinaryFileDownload(document.SaveXml());

      context.PendingDownload = download;
      return WcfOperationResult.Create(download.TransferId);
    }

    /// <summary>
    ///   Gets a <see cref="WorkflowInstanceData"/> from an instance id.
    /// </summary>
    /// <param name="instanceId">The instanceId associated with this instance data.</param>
    private WorkflowInstanceData RetrieveWorkflowInstance(Guid instanceId)
    {
      using (SearchQuery query = new SearchQuery())
      {
        return query.RetrieveInstanceData(instanceId);
      }
    }

    /// <summary>
    ///   Generates the instance report.
    /// </summary>
    private static void GenerateInstanceReport(InstanceReportDocument document, WorkflowInstanceData data, IWorkflow canvas, InstanceReportOptionData instanceReportOptionData)
    {
      // One context is shared by the activity-detail pass and the data-item pass, which rely on
      // its proxy list and name maps.
      var context = new WorkflowInstanceContext();
      if (canvas != null)
      {
        context.AllActivityProxies = canvas.GetAllActivities();
      }

      var optionFlags = instanceReportOptionData.OptionFlags;
      //If we are to generate activity details, include future activity details, include SQL activity query results,
      //or generate activity exception details, we need to retrieve the activity information from the database.
      bool generateActivityDetails = optionFlags.HasFlag(InstanceReportOptionFlagsData.IncludeActivityDetails);
      // This is true whenever generateActivityDetails is true, so the test below holds exactly
      // when this flag does. For example, asking only for SQL query results still triggers the
      // details query, but not the activity-detail pass.
      bool retrieveFutureActivityDetails = generateActivityDetails || optionFlags.HasFlag(InstanceReportOptionFlagsData.IncludeFutureActivityDetails) ||
                                           optionFlags.HasFlag(InstanceReportOptionFlagsData.GenerateActivityExceptionDetails) || optionFlags.HasFlag(InstanceReportOptionFlagsData.IncludeSqlActivityQuery) ||
                                           optionFlags.HasFlag(InstanceReportOptionFlagsData.IncludeErrorLineNumbers);

      WorkflowDetails details = null;
      if (generateActivityDetails || retrieveFutureActivityDetails)
      {
        using (SearchQuery query = new SearchQuery())
        {
          // The details query may return null; both booleans tell it which parts to fetch.
          details = query.TryRetrieveWorkflowDetails(data.InstanceId, generateActivityDetails, retrieveFutureActivityDetails);
          if (data.ParentInstanceId.HasValue)
          {
            // Parent instance data is loaded only inside this block, so a report with none of
            // these option flags never shows a parent, even for a child instance.
            document.ParentInstanceData = query.RetrieveInstanceData(data.ParentInstanceId.Value);
          }
        }
      }
      // Activity details need both the option and a non-null details result.
      if (generateActivityDetails && details != null)
      {
        GenerateActivityDetails(context, document, details, data, canvas, instanceReportOptionData);
      }

      // Parameters, child instances and the average time are added regardless of the option flags.
      GenerateParameterDetails(document, data, instanceReportOptionData); //Generate the report based on the settings for included information.
      GenerateChildrenInstanceDetails(document, data, instanceReportOptionData);

      GetAverageRunningTimeOfWorkflow(document, data, instanceReportOptionData);
    }

    private static void GenerateChildrenInstanceDetails(InstanceReportDocument document, WorkflowInstanceData data, InstanceReportOptionData instanceReportOptionData)
    {
      using (SearchQuery query = new SearchQuery())
      {
        // Each child of this instance is appended in the order the query returns it.
        document.InvokedWorkflows.AddRange(query.RetrieveShortChildrenInstanceData(data.InstanceId));
      }
    }

    private static void GetAverageRunningTimeOfWorkflow(InstanceReportDocument document, WorkflowInstanceData data, InstanceReportOptionData instanceReportOptionData)
    {
      // The average is filtered by workflow name and version, not by the instance.
      FilterOptions filter = new FilterOptions
                               {
                                 WorkflowName = data.WorkflowName,
                                 WorkflowVersion = data.Version
                               };

      //Get the average running time for the workflow data for all running instances
      using (var query = new ActivityReportQuery())
      {
        // Invariant culture and UTC are set on the query before it runs.
        query.LocalCulture = System.Globalization.CultureInfo.InvariantCulture;
        query.TimeZone = TimeZoneInfo.Utc;

        var data2 = query.GetAllRunningActivities(filter, false);
        // The average is stored only when exactly one row comes back; with zero or several rows
        // AverageWorkflowTimeMS keeps its default.
        if (data2.Count == 1)
        {
          document.AverageWorkflowTimeMS = data2[0].AverageTime.TotalMilliseconds;
        }
      }
    }

    /// <summary>
    ///   Generates the parameter details.
    /// </summary>
    private static void GenerateParameterDetails(InstanceReportDocument document, WorkflowInstanceData data, InstanceReportOptionData instanceReportOptionData)
    {
      using (SearchQuery query = new SearchQuery())
      {
        // Any status other than Finished or Terminated counts as running and is passed through to
        // the parameter query.
        var running = data.InstanceStatus != WorkflowStatusProxy.Finished &&
                      data.InstanceStatus != WorkflowStatusProxy.Terminated;
        // Input parameters are added first, then output parameters, both through the same open
        // query.
        GetInstanceParameters(data, document, query, true, running);
        GetInstanceParameters(data, document, query, false, running);
      }
    }

    /// <summary>
    ///   Gets the instance parameters from the passed in parameters, and adds them to the Workflow InstanceReport document.
    /// </summary>
    private static void GetInstanceParameters(WorkflowInstanceData data, InstanceReportDocument document, SearchQuery query, bool inputParameters, bool running)
    {
      int max;
      string parameterDoc = query.GetInstanceParameters(data.InstanceId, inputParameters, running, out max);
      // A null or empty parameter document adds nothing to the report.
      if (!string.IsNullOrEmpty(parameterDoc))
      {
        var parameters = new List<ServerDataItem>();
        WorkflowUserParameters.ParseXmlDocumentForDownload(parameterDoc, parameters);
        foreach (var parameter in parameters)
        {
          // The first argument says whether the parameter is an input or an output; a type of
          // "Multivalued" in any letter case marks the parameter as multivalued.
          document.AddParameter(
            inputParameters,
            parameter.Key,
            parameter.Value,
            string.Equals(parameter.Type, "Multivalued", StringComparison.OrdinalIgnoreCase));
        }
      }
    }

    /// <summary>
    ///   Generates the activity details for the document.
    /// </summary>
    /// <remarks>
    ///   This function is long, perhaps again suggesting that the way we store the activity/dataitem information needs
    ///   restructuring.
    /// </remarks>
    private static void GenerateActivityDetails(WorkflowInstanceContext context, InstanceReportDocument document, WorkflowDetails details, WorkflowInstanceData data,
      IWorkflow canvas, InstanceReportOptionData options)
    {
      // The maps are replaced on every call, so no entries survive from an earlier report built
      // with the same context.
      context.ActivityMap = new Dictionary<string, IActivityProxyEx>();
      context.ActivityNameMap = new Dictionary<string, string>();
      context.ActivitiesLogInformation = new Dictionary<long, WorkflowInstanceActivityContext>();
      context.ActivityStepIdMap = new Dictionary<string, long>();
      context.StepIdToActivityMap = new Dictionary<long, string>();

      // Holds detail names that took the dynamic branch. The check below compares a proxy's
      // SafeName against it, so once a name such as "Loop1" has been handled as dynamic, a later
      // detail whose canvas proxy has SafeName "Loop1" is also handled as dynamic.
      HashSet<string> seenDynamicActivities = new HashSet<string>();

      #region First go through all the activity details to figure out what they refer to

      foreach (var activityDetail in details.ActivityDetails)
      {
        IActivityProxyEx activity = context.GetActivityProxy(activityDetail.Name);
        bool isRoot = false;
        string reportName = activityDetail.Name;
        bool isDynamic = false;
        string originalTypeName = string.Empty;
        string safeName = string.Empty;
        string resourceFile = string.Empty;
        WorkflowInstanceActivityContext activityLogContext = new WorkflowInstanceActivityContext(activityDetail);
        // Keyed by ActivityId, so a later detail with the same id replaces the earlier log
        // context.
        context.ActivitiesLogInformation[activityDetail.ActivityId] = activityLogContext; //Save off the log information for future processing

        // The root proxy is reported under its DisplayName and marked as root through the returned
        // detail. It is not added to ActivityMap or ActivityNameMap.
        if (activity != null && activity.RootActivity == activity) //If this is the root activity, the type is MultiIdActivity, use the workflow name instead.
        {
          Type t = activity.GetType();
          originalTypeName = AttributeHelper.GetDisplayName(t, t.Name);
          activityLogContext.Type = originalTypeName;
          isRoot = true;
          reportName = activity.DisplayName;
          BitmapAttribute bitmapAttribute = AttributeHelper.GetAttribute<BitmapAttribute>(activity);
          if (bitmapAttribute != null)
          {
            resourceFile = bitmapAttribute.GetResourceFile();
          }

          document.SetActivityDetail(activityDetail, isRoot, isDynamic, originalTypeName, safeName, reportName, resourceFile).IsRootActivity = true;
        }
        else
        {
          if (activity != null && !seenDynamicActivities.Contains(activity.SafeName))
          {
            Type t = activity.GetType();
            originalTypeName = AttributeHelper.GetDisplayName(t, t.Name);
            activityLogContext.Type = originalTypeName;
            isDynamic = false;
            // A non-root canvas activity is still reported as root when its ExecutionStyle is
            // nonzero; the cast requires the proxy to implement ISupportReachability.
            isRoot = ((ISupportReachability)activity).ExecutionStyle != 0;
            reportName = activity.DisplayName;
            BitmapAttribute bitmapAttribute = AttributeHelper.GetAttribute<BitmapAttribute>(activity);
            if (bitmapAttribute != null)
            {
              resourceFile = bitmapAttribute.GetResourceFile();
            }
            context.ActivityNameMap[activityDetail.Name] = reportName;
            context.ActivityMap[activityDetail.Name] = activity;
          }
          else // Dynamically compiled activities do not exist in a workflow canvas, so we check to see if it is a valid dynamic activity name.
          {
            // Reached for details with no canvas proxy, and for names already seen as dynamic. The
            // name is recorded whether or not a dynamic proxy is found.
            activity = context.GetActivityForDynamicActivity(activityDetail.Name);
            isDynamic = true;
            seenDynamicActivities.Add(activityDetail.Name);
            if (activity != null)
            {
              Type t = activity.GetType();
              originalTypeName = AttributeHelper.GetDisplayName(t, t.Name);
              activityLogContext.Type = originalTypeName;
              // A name ending in "_Children" is reported as root even when the proxy's
              // ExecutionStyle is zero.
              isRoot = activityDetail.Name.EndsWith("_Children") || ((ISupportReachability)activity).ExecutionStyle != 0;
              safeName = activity.SafeName;
              // The suffix after the activity's base name identifies this dynamic copy. With
              // SafeName "Loop1" and detail name "Loop1_3", the suffix is "_3". Otherwise the
              // length of the safe name derived from DisplayName is cut off instead.
              string appendedDynamicAppendedInformation = activityDetail.Name.StartsWith(activity.SafeName)
                ? activityDetail.Name.Substring(activity.SafeName.Length)
                : activityDetail.Name.Substring(((INameValidationService)activity).GetSafeName(activity.DisplayName).Length);

              // The report name is the DisplayName, a line break, then the suffix in parentheses,
              // giving "Loop" followed by "(_3)" on the next line.
              StringBuilder builder = new StringBuilder(activity.DisplayName);
              builder.AppendLine();
              builder.AppendFormat("({0})", appendedDynamicAppendedInformation);
              reportName = builder.ToString();
              context.ActivityNameMap[activityDetail.Name] = reportName;
              context.ActivityMap[activityDetail.Name] = activity;
              BitmapAttribute bitmapAttribute = AttributeHelper.GetAttribute<BitmapAttribute>(activity);
              if (bitmapAttribute != null)
              {
                resourceFile = bitmapAttribute.GetResourceFile();
              }
            }
            else
            {
              // An unresolved name keeps its raw text in the report. Its type, safe name and
              // resource file stay empty strings, and it gets no ActivityMap entry.
              isRoot = activityDetail.Name.EndsWith("_Children");
              context.ActivityNameMap[activityDetail.Name] = activityDetail.Name;
            }
          }

          document.SetActivityDetail(activityDetail, isRoot, isDynamic, originalTypeName, safeName, reportName, resourceFile);
        }
      }

      #endregion First go through all the activity details to figure out what they refer to

      #region Go through all the data items and extract the activity information

      // The second pass attaches each logged data item to its activity, resolving activities not
      // met in the first pass on demand.
      foreach (DataItem data2 in details.DataItems)
      {
        IActivityProxyEx activity = GetActivityProxy(context, data2);

        // Zero is only a placeholder; every path through the switch either assigns a status or
        // skips the item.
        InstanceReportDocument.MessageStatus messageStatus = 0;
        object additionalInformationObj = null;

        // Names are compared exactly. Names "{10}" and "{23}" are skipped entirely, and any name
        // not listed becomes custom activity information.
        switch (data2.Name)
        {
          case "{20}":
          case "{20000000-0000-0000-0000-000000000000}":
            messageStatus = InstanceReportDocument.MessageStatus.Terminated;
            break;

          case "{30000000-0000-0000-0000-000000000000}":
          case "{21}":
            messageStatus = InstanceReportDocument.MessageStatus.Error;
            break;

          case "{22}":
            messageStatus = InstanceReportDocument.MessageStatus.Fault;
            break;

          case "{33}":
            messageStatus = InstanceReportDocument.MessageStatus.DynamicStart;
            break;

          case "{30}":
            messageStatus = InstanceReportDocument.MessageStatus.DynamicFinished;
            break;

          case "{11}":
            messageStatus = InstanceReportDocument.MessageStatus.EntryGuid;
            break;

          case "{12}":
            messageStatus = InstanceReportDocument.MessageStatus.EntryId;
            break;

          case "{24}":
            messageStatus = InstanceReportDocument.MessageStatus.ActivityDescription;
            break;

          case "{31}":
            messageStatus = InstanceReportDocument.MessageStatus.UserActionName;
            break;

          case "{32}":
            messageStatus = InstanceReportDocument.MessageStatus.CompletionActionText;
            break;

          case "{10}":
            continue;

          case "{23}":
            continue;

          default:
            messageStatus = InstanceReportDocument.MessageStatus.CustomActivityInformation;
            break;
        }

        // HasFlag tests bits, so this matches EntryGuid and any status whose value contains its
        // bits.
        if (messageStatus.HasFlag(InstanceReportDocument.MessageStatus.EntryGuid))
        {
          //Process Entry for extra information in report
          EntryInformation82 entryInformation82 = EntryInformation82.DeserializeFromXml(data2.Value);
          additionalInformationObj = new InstanceReportDocument.ActivityEntryInfo
                                       {
                                         EntryGUID = entryInformation82.Guid.ToString(),
                                         EntryID = entryInformation82.Id,
                                         Path = entryInformation82.Path,
                                         Name = entryInformation82.Name,
                                         EntryRepository = entryInformation82.Repository,
                                         EntryServer = entryInformation82.Server
                                       };
        }

        // Items whose activity could not be resolved are recorded with an empty safe name.
        document.SetActivityMessage(data2, activity != null ? activity.SafeName : string.Empty, messageStatus, additionalInformationObj);
      }

      #endregion Go through all the data items and extract the activity information
    }

    /// <summary>
    /// Resolves a data item's activity name in a fixed order: first the ActivityMap cache, then the
    /// canvas proxy, then a dynamic activity. Canvas and dynamic hits are cached in both maps. An
    /// unresolved name is recorded in ActivityNameMap only, so each lookup for it repeats the full
    /// search and returns null.
    /// </summary>
    private static IActivityProxyEx GetActivityProxy(WorkflowInstanceContext context, DataItem item)
    {
      IActivityProxyEx activityProxy;
      if (!context.ActivityMap.TryGetValue(item.Activity, out activityProxy))
      {
        //Given the activity name, we have to retrieve the activity name, so it is in the correct format
        activityProxy = context.GetActivityProxy(item.Activity);
        if (activityProxy == null)
        {
          activityProxy = context.GetActivityForDynamicActivity(item.Activity);
          if (activityProxy != null)
          {
            // Builds the same suffixed two-line report name as the first pass, so data items and
            // activity details agree on naming.
            string appendedDynamicAppendedInformation = item.Activity.StartsWith(activityProxy.SafeName)
              ? item.Activity.Substring(activityProxy.SafeName.Length)
              : item.Activity.Substring(((INameValidationService)activityProxy).GetSafeName(activityProxy.DisplayName).Length);
            var builder = new StringBuilder(activityProxy.DisplayName);
            builder.AppendLine();
            builder.AppendFormat("({0})", appendedDynamicAppendedInformation);
            context.ActivityNameMap[item.Activity] = builder.ToString();
            context.ActivityMap[item.Activity] = activityProxy;
          }
          else
          {
            context.ActivityNameMap[item.Activity] = item.Activity;
          }
        }
        else if (activityProxy != activityProxy.RootActivity) //Do not load workflow name from root activity twice, it has been loaded with the activity details earlier.
        {
          context.ActivityNameMap[item.Activity] = activityProxy.DisplayName;
          context.ActivityMap[item.Activity] = activityProxy;
        }
      }
      return activityProxy;
    }
  }
}
