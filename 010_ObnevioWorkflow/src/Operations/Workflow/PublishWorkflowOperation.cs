/*
 * Publishes a new workflow or template, or updates an existing one, as an audited operation.
 * Initialize reads the id (a missing id becomes -1), the template flag, the inline source, the
 * name, the description and the publisher data. It registers a "Source" upload when no inline
 * source was sent, checks permissions, and sets the audit event and object types. The upload
 * handler stores both the source text and the source file path. AuditedExecute sends templates to
 * PublishTemplate, which uses the text, and workflows to PublishWorkflow, which uses the path and
 * the data, then copies the resulting id and name, plus the version for workflows, into the audit
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using MiteNix;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal sealed class PublishWorkflowOperation : AuditedOperation
    {
        private bool isTemplate;
        private string description;
        private string source;
        private string sourcePath;
        /// <summary>
        /// Publisher options passed to both the publish and the update calls for workflows. The
        /// template path does not read them.
        /// </summary>
        private WorkflowPublisherData data; 

        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        public string SourcePath
        {
            get { return sourcePath; }
            set { sourcePath = value; }
        }

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.Publish;
            }
        }

        /// <summary>
        /// WorkflowId and WorkflowName alias the base ObjectId and ObjectName, so values assigned
        /// after publishing show up in the audit record.
        /// </summary>
        private int WorkflowId
        {
            get
            {
                return this.ObjectId;
            }
            set
            {
                this.ObjectId = value;
            }
        }

        private string WorkflowName
        {
            get
            {
                return this.ObjectName;
            }
            set
            {
                this.ObjectName = value;
            }
        }

        private bool IsTemplate
        {
            get { return this.isTemplate; }
        }

        /// <summary>
        /// An id greater than 0 means update. The default of -1, or 0, publishes a new item.
        /// </summary>
        private bool IsUpdatePublish
        {
            get { return (this.WorkflowId > 0); }
        }

        protected override WcfOperationResult AuditedExecute(WcfOperationContext context)
        {   
            if (this.IsTemplate)
            {
                CompileResult result = PublishTemplate(this, context);
                this.WorkflowId = result.WorkflowId;
                this.WorkflowName = result.Name;
            }
            else
            {
                CompileResult result = PublishWorkflow(this, context);
                this.WorkflowId = result.WorkflowId;
                this.Version = result.Version;
                this.WorkflowName = result.Name;
            }

            // The result carries the final id and an empty list.
            return WcfOperationResult.Create(new WorkflowPublishResults(this.WorkflowId, new List<string>())); 

        }

        public override void Initialize(WcfOperationContext context)
        {
            // A missing id becomes -1, which IsUpdatePublish treats as a new publish.
            this.WorkflowId = context.Parameters.GetIdParameter<int>() ?? -1; 
            this.isTemplate = context.Parameters.GetNullableParameter<bool>("IsTemplate") ?? false;
            this.source = context.Parameters.GetParameter<string>("Source");
            this.WorkflowName = context.Parameters.GetNameParameter();
            this.description = context.Parameters.GetParameter<string>("Description");
            this.data = context.Parameters.GetParameter<WorkflowPublisherData>("Parameters");

            // An inline source skips the upload. Otherwise "Source" must arrive through
            // ProcessUploadedParameter.
            if (string.IsNullOrEmpty(source))
            {
                MissingParameterData data = new MissingParameterData();
                data.ParameterName = "Source";
                context.PendingUploads.Add(data);
            }

            CheckPermission(WorkflowId, isTemplate);
            // Ids of 0 or more audit as edits, and -1 audits as an add.
            this.EventType = WorkflowId > -1 ? AuditEventType.EditWorkflow : AuditEventType.AddWorkflow;
            this.ObjectType = isTemplate ? AuditObjectType.Template : AuditObjectType.Workflow;

            base.Initialize(context);
        }

        public override bool IsReadyForExecute(WcfOperationContext context)
        {
            // Ready only when no uploads are pending and the source text is non-empty. For
            // example, an uploaded empty file leaves the operation not ready.
            return context.PendingUploads.Count == 0 && !string.IsNullOrEmpty(source);
        }

        protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            if (string.Equals(data.ParameterName, "Source", StringComparison.OrdinalIgnoreCase))
            {
                // Both the path and the text are kept, because the workflow path reads the file
                // path and the template path reads the text.
                this.sourcePath = data.UploadData.GetUploadFilePath();
                this.source = data.UploadData.GetUploadFileText(true);
            }

            base.ProcessUploadedParameter(context, data);
        }

        /// <summary>
        /// True only when every bit of flag is set in flags. For example, flags 101 with flag 100
        /// gives true, but with flag 110 it gives false.
        /// </summary>
        private static bool HasFlag(WorkflowPublisherFlags flags, WorkflowPublisherFlags flag)
        {
            return (flags & flag) == flag;
        }


        private static CompileResult PublishTemplate(PublishWorkflowOperation operation, WcfOperationContext context)
        {
            CompileResult result = new CompileResult();
            // For an update, this result keeps the id and is filled by UpdateWorkflowTemplate. For
            // a new template, it is replaced by the returned result.
            result.WorkflowId = operation.WorkflowId;
            if (operation.IsUpdatePublish)
            {
                WorkflowDbHelper.Instance.UpdateWorkflowTemplate(result.WorkflowId, operation.Source, result);
            }
            else
            {
                result = WorkflowDbHelper.Instance.PublishWorkflowTemplate(operation.Source);
            }
            return result;
        }

        private static CompileResult PublishWorkflow(PublishWorkflowOperation operation, WcfOperationContext context)
        {
            int id = operation.WorkflowId;
            CompileResult result = null;
            if (operation.IsUpdatePublish)
            {
                result = WorkflowDbHelper.Instance.UpdateWorkflow81(id, operation.SourcePath, null, context, operation.data);
            }
            else
            {
                result = WorkflowDbHelper.Instance.PublishWorkflow81(operation.SourcePath, null, context, operation.data);
            }

            // Warnings are tagged with a category and logged without raising an event.
            foreach (Exception ex in result.Warnings)
            {
                ex.Data["Category"] = "PublishWarning";
                WfLog.HandleExceptionNoEvent(ex);
            }

            // On failure, every exception is logged first. A single exception is rethrown with its
            // stack trace saved in Data, because rethrowing replaces the trace. Several exceptions
            // are wrapped with a count and the first message. A failure with no exceptions returns
            // the result without throwing.
            if (!result.Success && result.Exceptions.Count > 0)
            {
                foreach (Exception ex in result.Exceptions)
                {
                    WfLog.HandleException(ex);
                }

                if (result.Exceptions.Count == 1)
                {
                    result.Exceptions[0].Data["ActualTrace"] = result.Exceptions[0].StackTrace;
                    throw result.Exceptions[0];
                }
                else
                {
                    throw WER.NewInvalidOperationException(WFErr.MultiplePublishingErrors,
                        result.Exceptions[0],
                        result.Exceptions.Count, result.Exceptions[0].Message);
                }
            }

            // A success message is logged only on success, and its wording differs between update
            // and new publish.
            if (result.Success)
            {
                if (operation.IsUpdatePublish)
                {
                    WfLog.Log(string.Format("Successfully updated Workflow '{0}' to version {1}. Workflow ID = {2}.",
                        result.Name, result.Version.ToString(), result.WorkflowId));
                }
                else
                {
                    WfLog.Log(string.Format("Successfully published Workflow '{0}'. Workflow ID = {1}.",
                        result.Name, result.WorkflowId));
                }
            }

            return result;
        }

        /// <summary>
        /// Templates and new workflows need ManageSystemActions. An existing workflow needs edit
        /// permission on that id.
        /// </summary>
        private static void CheckPermission(int workflowId, bool isTemplate)
        {
            if (isTemplate)
            {
                PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageSystemActions);
            }
            else if (workflowId > 0)
            {
                PermissionChecker.CheckPermissionToEditWorkflow(workflowId);
            }
            else
            {
                PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageSystemActions);
            }
        }
    }
}
