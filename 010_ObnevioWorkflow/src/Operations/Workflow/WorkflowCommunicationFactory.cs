/*
 * Maps transfer and operation kinds to handlers for workflow-related downloads and server
 * operations. The two Can methods list the supported kinds. CreateOperation returns a new
 * operation object for each command. CreateDownload reads the shared parameters from ItemData once
 * and then branches on the item type. Audit results and log files become binary downloads,
 * parameters and workflow information become in-memory lists, and XML goes through DownloadHelper.
 * Workflow data is gated by PermissionChecker view checks: missing input throws, while denied
 * access mostly yields an empty download.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Parser;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations.Report;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Utilities;
using Parameter = Obnevio.Workflow.ComponentModel.Parser.Parameter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal class WorkflowCommunicationFactory : CommunicationServiceFactory
    {
        /// <summary>
        /// Workflow, Template, DefinitionXml, TemplateXml and Version have no case of their own in
        /// CreateDownload; they reach its default branch. The other three kinds have explicit
        /// cases.
        /// </summary>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            switch (transferType)
            {
                case KnownTransfer.Workflow:
                case KnownTransfer.Template:
                case KnownTransfer.DefinitionXml:
                case KnownTransfer.TemplateXml:
                case KnownTransfer.Version:
                case KnownTransfer.AuditConfiguration:
                case KnownTransfer.LogFile:
                case KnownTransfer.WorkflowParameters:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Every kind that returns true here has a matching case in CreateOperation.
        /// </summary>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            switch (operation)
            {
                case KnownOperation.PublishDefinition:
                case KnownOperation.DeleteXml:
                case KnownOperation.DeleteDb:
                case KnownOperation.DeleteDbXml:
                case KnownOperation.ExecuteWorkflow:
                case KnownOperation.MigrateWfi:
                case KnownOperation.MigrateWfx:
                case KnownOperation.MigrateRule:
                case KnownOperation.StartWorkflowDirectly:
                case KnownOperation.FormatWorkflow:
                case KnownOperation.GenerateInstanceReport:
                case KnownOperation.GenerateToolbox:
                case KnownOperation.WorkflowReportOperation:
                case KnownOperation.SearchWorkflowDefinitions:
                case KnownOperation.SetWorkflowOptions:
                case KnownOperation.SaveStartingRule:
                    return true;
            }
            return false;
        }

        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            WcfOperationBase retVal = null;

            // The three delete kinds share one operation class. A kind not listed leaves retVal
            // null.
            switch (data.Operation)
            {
                case KnownOperation.PublishDefinition: retVal = new PublishWorkflowOperation(); break;
                case KnownOperation.DeleteXml:
                case KnownOperation.DeleteDb:
                case KnownOperation.DeleteDbXml: retVal = new DeleteWorkflowOperation(); break;
                case KnownOperation.ExecuteWorkflow: retVal = new ExecuteWorkflowOperation(); break;
                case KnownOperation.MigrateWfi: retVal = new MigrateWfiOperation(); break;
                case KnownOperation.MigrateWfx: retVal = new MigrateWfxOperation(); break;
                case KnownOperation.MigrateRule: retVal = new MigrateRuleOperation(); break;
                case KnownOperation.StartWorkflowDirectly: retVal = new StartWorkflowDirectlyOperation(); break;
                case KnownOperation.FormatWorkflow: retVal = new FormatWorkflowOperation(); break;
                case KnownOperation.GenerateToolbox: retVal = new GenerateToolboxOperation(); break;
                case KnownOperation.GenerateInstanceReport: retVal = new GenerateInstanceReportOperation(); break;
                case KnownOperation.SearchWorkflowDefinitions: retVal = new SearchWorkflowDefinitionsOperation(); break;
                case KnownOperation.WorkflowReportOperation: retVal = new WorkflowReportOperation(); break;
                case KnownOperation.SetWorkflowOptions: retVal = new SetWorkflowOptionsOperation(); break;
                case KnownOperation.SaveStartingRule: retVal = new SaveStartingRuleOperation(); break;
            }

            return retVal;
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            ItemDownloadBase retVal = null;

            // Absent flags default to false. An absent version stays null, and the helpers that
            // pass it to GetWorkflowCode turn null into -1.
            int? idValue = data.GetIdParameter<int>();
            int? version = data.GetNullableParameter<int>("Version");
            bool forSecurity = data.GetNullableParameter<bool>("Flag") ?? false;
            bool bypassSecurity = data.GetNullableParameter<bool>("BypassSecurity") ?? false;

            string nameValue;

            switch (data.ItemType)
            {
                case KnownTransfer.AuditConfiguration:
                    {
                        var filter = data.GetParameter<AuditSearchFilter>("Value");
                        // The filter and its AuditedObjects are both required. A missing one of
                        // either is reported as the "Value" argument.
                        if (filter is null || filter.AuditedObjects is null)
                        {
                            throw WER.NewArgumentNullException("Value");
                        }

                        IEnumerable<ComponentModel.DataContracts.AuditEventData> results = AuditHelper.RunAuditSearch(filter);

                        var download = new BinaryFileDownload();
                        download.SerializeItems(results);

                        retVal = download;
                        break;
                    }
                case KnownTransfer.LogFile:
                    {
                        nameValue = data.GetNameParameter();
                        if (string.IsNullOrEmpty(nameValue))
                        {
                            throw WER.NewArgumentNullException("Name");
                        }

                        // The name is appended under the MigrationLogs prefix. The download is
                        // built from the Windows path while the file reference is open, and the
                        // reference is disposed right after.
                        WFFileInfo file = new WFFileInfo(string.Format("MigrationLogs:\\{0}", nameValue));
                        using (WindowsFileRef fileRef = file.GetWindowsFileReference())
                        {
                            retVal = new BinaryFileDownload(new FileInfo(fileRef.WindowsPath));
                        }
                        break;
                    }
                case KnownTransfer.WorkflowParameters:
                    {
                        if (!idValue.HasValue)
                        {
                            throw WER.NewArgumentNullException("Id");
                        }

                        var returnValues = new List<WorkflowParameterData>();
                        // This case returns at once instead of breaking, and a missing version is
                        // passed as -1.
                        GetWorkflowParameters(idValue.Value, version ?? -1, returnValues, data);
                        return new MemoryDownload<WorkflowParameterData>(returnValues);
                    }
                default:
                    {
                        // Example: TemplateXml is both template and XML. DefinitionXml is XML but
                        // not a template. Template is neither XML nor Version, so it falls through
                        // to the information download with isTemplate true. Workflow reaches the
                        // same path with isTemplate false.
                        bool isTemplate = data.ItemType == KnownTransfer.TemplateXml ||
                                          data.ItemType == KnownTransfer.Template;

                        bool isXmlDownload = data.ItemType == KnownTransfer.DefinitionXml ||
                                             data.ItemType == KnownTransfer.TemplateXml;

                        nameValue = data.GetNameParameter();

                        if (isXmlDownload)
                        {
                            retVal = CreateXmlDownload(data, isTemplate, idValue, nameValue, version);
                        }
                        else if (data.ItemType == KnownTransfer.Version)
                        {
                            retVal = CreateVersionsDownload(data, idValue, nameValue, version);
                        }
                        else
                        {
                            retVal = CreateInformationDownload(data, isTemplate, idValue, forSecurity, nameValue, bypassSecurity);
                        }
                        break;
                    }
            }

            return retVal;
        }

        private static void GetWorkflowParameters(int workflowId, int version, List<WorkflowParameterData> returnValues, ItemData itemData)
        {
            // A caller who may not view the workflow gets an empty list, not an error. Each parsed
            // parameter is copied into a data contract, with TokenTags turned into a string.
            if (PermissionChecker.IsAuthorizedToViewWorkflow(workflowId, itemData))
            {
                WfxParser parser = WfxParser.CreateFromSource(WorkflowDbHelper.Instance.GetWorkflowCode(workflowId, version));
                foreach (Parameter parameter in parser.GetParameters())
                {
                    var paramData = new WorkflowParameterData();
                    paramData.DefaultValues = parameter.GetValues().ToArray();
                    paramData.IsMultivalued = parameter.IsMultivalued;
                    paramData.SourceNames = parameter.GetSourceNames().ToArray();
                    paramData.Style = parameter.Style;
                    paramData.TokenName = parameter.TokenName;
                    paramData.TokenTags = parameter.TokenTags.ToString();
                    returnValues.Add(paramData);
                }
            }
        }

        private ItemDownloadBase CreateXmlDownload(ItemData data, bool isTemplate, int? idValue, string nameValue, int? version)
        {
            // Either an id or a name is required. A name is used only to look up the id when no id
            // was given.
            if (!idValue.HasValue && string.IsNullOrEmpty(nameValue))
            {
                throw WER.NewArgumentNullException("Id");
            }

            string xml = null;

            if (!idValue.HasValue)
            {
                idValue = WorkflowDbHelper.Instance.GetWorkflowIdFromName(nameValue);
            }

            if (idValue.HasValue)
            {
                // Template XML is read without a view-permission check. Workflow XML needs one.
                if (isTemplate)
                {
                    xml = WorkflowDbHelper.Instance.GetWorkflowTemplateCode(idValue.Value);
                }
                else
                {
                    if (PermissionChecker.IsAuthorizedToViewWorkflow(idValue.Value, data))
                    {
                        xml = WorkflowDbHelper.Instance.GetWorkflowCode(idValue.Value, version ?? -1);
                    }
                }
            }

            // A name that does not resolve, a denied view and missing code all lead to the same
            // not-found error. The reported type depends only on isTemplate.
            if (!idValue.HasValue || xml == null)
            {
                throw WER.NewObjectNotFound("Name", nameValue, "Type", isTemplate ? KnownTransfer.Template : KnownTransfer.Workflow);
            }

            return DownloadHelper.CreateXmlDownload(xml);
        }

        private ItemDownloadBase CreateVersionsDownload(ItemData data, int? idParam, string nameValue, int? versionParam)
        {
            // An id is required here. The name is accepted but not used to resolve one.
            if (!idParam.HasValue)
            {
                throw WER.NewArgumentNullException("Id");
            }

            var download = new MemoryDownload<WorkflowInformation>();

            if (PermissionChecker.IsAuthorizedToViewWorkflow(idParam.Value, data))
            {
                var versions = WorkflowDbHelper.Instance.GetWorkflowVersions(idParam.Value);
                foreach (WorkflowInformation workflow in versions)
                {
                    // With no version given, every version is added. With a version, only the
                    // first matching entry is added and the loop stops. Example: versionParam 3
                    // yields at most one item.
                    if (!versionParam.HasValue || versionParam.Value == workflow.Version)
                    {
                        download.AddItem(workflow);

                        if (versionParam.HasValue)
                        {
                            break;
                        }
                    }
                }
            }

            return download;
        }

        private ItemDownloadBase CreateInformationDownload(
            ItemData itemData,
            bool isTemplate,
            int? idValue,
            bool forSecurity,
            string nameValue,
            bool bypassSecurity)
        {
            var download = new MemoryDownload<WorkflowInformation>();

            IEnumerable workflowEnumeration = null;

            // Templates are enumerated in full. Filtering by id happens in the loop below.
            if (isTemplate)
            {
                workflowEnumeration = WorkflowDbHelper.Instance.GetWorkflowTemplatesEnumeration();
            }
            else
            {
                // Here a name is resolved to an id through ServerApplication, while the XML path
                // uses WorkflowDbHelper.
                if (!idValue.HasValue && !string.IsNullOrEmpty(nameValue))
                {
                    idValue = ServerApplication.Instance.GetWorkflowId(nameValue);
                }

                if (idValue.HasValue)
                {
                    bool isAuthorized = PermissionChecker.IsAuthorizedToViewWorkflow(idValue.Value, itemData);

                    // bypassSecurity overrides the view check. Otherwise the SecurityView right
                    // grants access only when forSecurity is set. A denied caller or a missing
                    // info record returns the empty download.
                    if (bypassSecurity)
                    {
                        isAuthorized = true;
                    }
                    else if (!isAuthorized && forSecurity && PermissionChecker.IsAuthorized(WorkflowServerActionTypes.SecurityView))
                    {
                        isAuthorized = true;
                    }

                    if (!isAuthorized)
                    {
                        return download;
                    }

                    var info = WorkflowDbHelper.Instance.GetWorkflowInformation(idValue.Value);
                    if (!(info is null))
                    {
                        workflowEnumeration = new List<WorkflowInformation>() { info };
                    }
                    else
                    {
                        return download;
                    }
                }

                // This branch runs only when no id was given or resolved. In that case all
                // workflows are enumerated and narrowed by name in the loop, if a name was given.
                if (workflowEnumeration == null)
                {
                    workflowEnumeration = WorkflowDbHelper.Instance.GetWorkflows();
                }
            }

            if (workflowEnumeration != null)
            {
                // Both principals are fetched once and reused for every item's check.
                var currentPrincipal = System.Threading.Thread.CurrentPrincipal;
                var wcfPrincipal = PermissionChecker.GetPrincipalFromItemData(itemData);

                foreach (WorkflowInformation data in workflowEnumeration)
                {
                    // Even a single workflow already authorized above is checked again here,
                    // against the thread and WCF principals.
                    var canSee = bypassSecurity || // bypass security specified by flag
                                 isTemplate || // templates don't need permission to see
                                 PermissionChecker.IsAuthorizedToViewWorkflow(data.WorkflowId, currentPrincipal, wcfPrincipal);

                    // if the activity that's requesting this data doesn't get it (security problem, etc), then
                    // maybe look to see if the user can still view workflow information, be returned to them
                    if (!canSee &&
                        forSecurity && // excessive privileges only for security operations
                        PermissionChecker.IsAuthorized(WorkflowServerActionTypes.SecurityView, null, currentPrincipal))
                    {
                        canSee = true;
                    }

                    // This defaults to true, so it filters only the two cases below. A template
                    // request with an id and no name matches by WorkflowId. A name without an id
                    // matches when the standardized or raw names agree, ignoring case. An id
                    // resolved from a name leaves idValue set, so no name filter applies.
                    bool byNameOrIdReference = true;

                    if (isTemplate && idValue.HasValue && string.IsNullOrEmpty(nameValue))
                    {
                        byNameOrIdReference = data.WorkflowId == idValue.Value;
                    }
                    // everything else should return name if that's what's requested
                    else if (!string.IsNullOrEmpty(nameValue) && !idValue.HasValue)
                    {
                        string standardDestName = WorkflowUtil.StandardizeWorkflowName(nameValue);
                        string standardSourceName = WorkflowUtil.StandardizeWorkflowName(data.Name);
                        byNameOrIdReference = string.Equals(standardDestName, standardSourceName, StringComparison.OrdinalIgnoreCase) ||
                                                            string.Equals(nameValue, data.Name, StringComparison.OrdinalIgnoreCase);
                    }

                    // An item is added only when it is both visible and a match.
                    if (canSee && byNameOrIdReference)
                    {
                        download.AddItem(data);
                    }
                }
            }

            return download;
        }
    }
}
