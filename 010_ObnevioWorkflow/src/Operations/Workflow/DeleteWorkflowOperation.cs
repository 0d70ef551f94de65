/*
 * Deletes either a workflow or a workflow template as an audited server operation. Initialize
 * finds the target id, either directly from the id parameter or by looking up the supplied name.
 * It also records the template flag and the optional version for the audit, and runs the
 * permission checks before base initialization. AuditedExecute then either runs a deleter obtained
 * from a WorkflowDeletionContext, for workflows, or calls WorkflowDbHelper to delete the template.
 * Afterwards the server's rule and schedule update timestamps are refreshed.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using MiteNix;

namespace Obnevio.Workflow.Operations.Workflow
{
    [OperationAudit(AuditObjectType.Workflow, AuditEventType.DeleteWorkflow)]
    internal sealed class DeleteWorkflowOperation : AuditedOperation
    {
        /// <summary>
        /// Set in Initialize and read by the ObjectType getter and by AuditedExecute, where it
        /// picks the template path or the workflow path.
        /// </summary>
        private bool isTemplate;
        /// <summary>
        /// Null when the caller sent no Version. It is passed as is to WorkflowDeletionContext.
        /// </summary>
        private int? workflowVersion;
        protected override KnownOperation Operation
        {
            get { return KnownOperation.DeleteWorkflow; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            // handle user providing workflow id or workflow name
            int? workflowIdRequest = context.Parameters.GetIdParameter<int>();
            string workflowNameRequest = context.Parameters.GetNameParameter();
            // The caller must send an id or a non-empty name. The error names "Id" even when both
            // are missing.
            if (!workflowIdRequest.HasValue && String.IsNullOrEmpty(workflowNameRequest))
            {
                throw WER.NewArgumentNullException("Id");
            }

            // The name is stored even when an id is given, and it may be null here. AuditedExecute
            // fills it in later for workflows.
            this.ObjectName = workflowNameRequest;
            // When only a name is given, the id is looked up by name. A name with no match throws
            // the same argument error as supplying nothing.
            if (!workflowIdRequest.HasValue)
            {
                // ID is null if user provides the name
                this.ObjectId = (WorkflowDbHelper.Instance.GetWorkflowIdFromName(workflowNameRequest) ?? throw WER.NewArgumentNullException("Id"));
            }
            else
            {
                this.ObjectId = workflowIdRequest.Value;
            }

            // A missing IsTemplate parameter counts as false, so the request deletes a workflow.
            isTemplate = context.Parameters.GetNullableParameter<bool>("IsTemplate") ?? false;
            this.ObjectType = isTemplate ? AuditObjectType.Template : AuditObjectType.Workflow;
            workflowVersion = context.Parameters.GetNullableParameter<int>("Version");
            if (workflowVersion.HasValue)
            {
                this.Version = workflowVersion.Value;
            }
            // ManageItems is required on both paths. Edit permission on the specific workflow is
            // checked only when the target is not a template.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageItems);

            if (!isTemplate)
            {
                PermissionChecker.CheckPermissionToEditWorkflow(this.ObjectId);
            }

            // Base initialization runs only after every lookup and permission check has passed.
            base.Initialize(context);
        }

        /// <summary>
        /// The getter ignores the stored base value and derives the type from isTemplate. The
        /// setter only forwards the value to the base class.
        /// </summary>
        protected override AuditObjectType ObjectType
        {
            get
            {
                if (isTemplate)
                {
                    return AuditObjectType.Template;
                }

                return AuditObjectType.Workflow;
            }

            set
            {
                base.ObjectType = value;
            }
        }

        protected override WcfOperationResult AuditedExecute(WcfOperationContext context)
        {
            if (!isTemplate)
            {
                using (WorkflowDeletionContext action = new WorkflowDeletionContext(ObjectId, workflowVersion))
                {
                    action.OperationContext = context;
                    using (DefaultWorkflowDeleter deleter = action.CreateDeleter())
                    {
                        // When the caller supplied only an id, the audit name is taken from the
                        // deletion context.
                        if (String.IsNullOrEmpty(this.ObjectName))
                        {
                            this.ObjectName = action.WorkflowName;
                        }
                        deleter.Execute();
                    }
                }
            }
            else
            {
                WorkflowDbHelper.Instance.DeleteWorkflowTemplate(ObjectId);
            }

            return WcfOperationResult.DefaultSuccess;
        }

        protected override void OnAfterExecute(bool success, WcfOperationContext context)
        {
            // Both timestamps are set whether the deletion succeeded or failed.
            ServerApplication.Instance.RulesLastUpdated = DateTime.UtcNow;
            ServerApplication.Instance.SchedulesLastUpdated = DateTime.UtcNow;
            base.OnAfterExecute(success, context);
        }
    }
}
