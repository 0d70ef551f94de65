/*
 * Starts a workflow instance directly from `WorkflowCreationDetails`, optionally after receiving
 * named file attachments. `Initialize` validates and resolves the workflow id and checks the
 * server option, then runs a chain of start checks. A failure in that chain is stored in
 * `pendingError` rather than thrown, so `Execute` can report it as a result code. Each upload is
 * moved into the instance's folder by `ProcessUploadedParameter` and added as a workflow
 * parameter. `IsReadyForExecute` waits until all attachments are in. `Execute` then either starts
 * the instance or turns the stored or caught error into an `ErrorCode` on
 * `StartWorkflowResultData`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations.Workflow.OperationHelpers;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal class StartWorkflowDirectlyOperation : WcfOperationBase
    {
        /// <summary>
        /// Key in `Exception.Data` that carries a result code. When it is present, `Initialize`
        /// skips logging the exception and `Execute` uses the value as `ErrorCode`.
        /// </summary>
        internal const string ResultTypeKey = "ResultTypeKey";

        protected override KnownOperation Operation
        {
            get { return KnownOperation.StartWorkflowDirectly; }
        }

        private WorkflowCreationDetails details;
        private Guid workflowInstanceId;
        /// <summary>
        /// Holds the exception from the start-check chain. When it is set, `Execute` reports it and
        /// never starts an instance.
        /// </summary>
        private Exception pendingError;

        internal WorkflowCreationDetails CreationDetails
        {
            get { return details; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            details = context.Parameters.GetParameter<WorkflowCreationDetails>("CreationDetails");
            if (details == null)
            {
                throw WER.NewArgumentNullException("CreationDetails");
            }

            // Falls back to `Guid.Empty` when the caller supplies no id.
            workflowInstanceId = context.Parameters.GetIdParameter<Guid>() ?? Guid.Empty;

            string[] attachmentNames = context.Parameters.GetParameter<string[]>("AttachmentNames");
            if (attachmentNames != null)
            {
                var missingData = new List<MissingParameterData>();
                foreach (string attachmentName in attachmentNames)
                {
                    // Each name later becomes part of a file path, so empty names, names with
                    // invalid file-name characters, "." and ".." are rejected. One bad name fails
                    // the whole request.
                    if (String.IsNullOrEmpty(attachmentName)
                        || attachmentName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                        || attachmentName == "."
                        || attachmentName == "..")
                    {
                        throw new ArgumentException("Attachment names must be plain file names.", "AttachmentNames");
                    }

                    this.pendingAttachments.Add(attachmentName);
                    MissingParameterData data = new MissingParameterData();
                    data.ParameterName = attachmentName;
                    missingData.Add(data);
                }
                // Replaces the context's pending uploads with one entry per attachment name.
                context.PendingUploads = missingData;

                // The instance id must be known before the upload arrives, because attachments are
                // stored under a path built from it. The same id is then passed to
                // `StartWorkflowInstance`.
                if (this.workflowInstanceId == Guid.Empty)
                {
                    this.workflowInstanceId = Guid.NewGuid();
                }
            }

            ServerApplication.ThrowIfNotLicensed(false);

            // Determine the workflow id, taking a performance hit if the caller did not supply it
            if (details.WorkflowId <= 0)
            {
                // A missing or non-positive id can only be resolved by name, so a blank name is an
                // error.
                if (String.IsNullOrWhiteSpace(details.WorkflowName))
                {
                    throw WER.NewArgumentNullException("WorkflowName");
                }

                details.WorkflowId = ServerApplication.Instance.GetWorkflowId(details.WorkflowName);
            }

            // The name lookup can also come back with no valid id; any result of zero or below is
            // treated as "workflow not found".
            if (details.WorkflowId <= 0)
            {
                throw WER.NewInvalidOperationException((int)LFErrorCodes.WorkflowNotFound, details.WorkflowName);
            }

            OptionsSystem systemOption = ServerApplication.GetOptions();

            // Stores the current UTC time as a round-trip ("o") string parameter. This happens
            // before the option and security checks below.
            details.Parameters["$Perf_DirectStartTime"] = DateTime.UtcNow.ToString("o");

            // When direct start is disabled in the server options, the request is rejected.
            if (!(bool)systemOption.GetServerOption(WorkflowServerOptionType.AllowDirectStartOperation))
            {
                // The access-denied error carries an empty user name here.
                throw WER.NewAccessDeniedException(string.Empty, (int)LFErrorCodes.NoAccessToWorkflowCreation);
            }
            else
            {
                // Security
                StartWorkflowDirectlyContext startContext = new StartWorkflowDirectlyContext(context, this.CreationDetails);
                startContext.Initialize(systemOption);

                // The checks run in list order: the hard security check, authorization context
                // setup, the forms initiator check, then the initiator check.
                List<IStartWorkflowOperation> startOperations = new List<IStartWorkflowOperation>()
                {
                    new StartWorkflowHardSecurityCheck(),
                    new InitializeAuthorizationContextOperation(),
                    new FormsInitiatorCheck(),
                    new InitiatorCheck()
                };

                // Rule checks are appended only when starting rules are enforced. The requirements
                // check is added on top only if at least one recheck flag is set.
                if (startContext.EnforceStartingRules)
                {
                    // Entitlement
                    startOperations.Add(new StartWorkflowRuleActiveCheck());
                    if (startContext.RecheckClientRuleMetadataFilter || startContext.RecheckClientRuleRequirementsFilter || startContext.RecheckClientRuleSecurityFilter)
                    {
                        startOperations.Add(new ClientRuleRequirementsCheck());
                    }
                }

                try
                {
                    // Each check is initialized and run in turn. The first exception ends the
                    // loop, so later checks are skipped.
                    foreach (IStartWorkflowOperation operation in startOperations)
                    {
                        operation.Initialize(startContext);
                        operation.Run();
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions that already carry a result code are not logged. All others are
                    // logged under "Communication" before being stored.
                    if (!exception.Data.Contains(ResultTypeKey))
                    {
                        WfLog.HandleException(exception, "Communication");
                    }

                    this.pendingError = exception;
                }

                // Without enforced starting rules, access depends on the viewer role when
                // `AllowWorkflowViewers` is set and on the editor role otherwise. This denial is
                // thrown at once rather than deferred, and it runs even if `pendingError` was set
                // above.
                if (!startContext.EnforceStartingRules)
                {
                    bool authorized = (startContext.AllowWorkflowViewers ? startContext.SecurityContext.IsWorkflowViewer : startContext.SecurityContext.IsWorkflowEditor);
                    if (!authorized)
                    {
                        throw WER.NewAccessDeniedException(
                            startContext.InitiatingPrincipal != null && startContext.InitiatingPrincipal.Identity != null ? startContext.InitiatingPrincipal.Identity.Name : string.Empty,
                            (int)LFErrorCodes.NoAccessToWorkflowCreation);
                    }
                }

                ValidateInputs(startContext);
            }
        }

        private void ValidateInputs(StartWorkflowDirectlyContext startContext)
        {
            // Rule names longer than 255 characters are cut to their first 255; for example, a
            // 300-character name keeps 255. A null name is left unchanged.
            if (startContext.CreationDetails.RuleName != null && startContext.CreationDetails.RuleName.Length > 255)
            {
                startContext.CreationDetails.RuleName = startContext.CreationDetails.RuleName.Substring(0, 255);
            }
        }

        protected override void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            // `Remove` succeeds only for a name that is still pending, so each attachment is
            // stored once. Any other parameter goes straight to the base class.
            if (this.pendingAttachments.Remove(data.ParameterName))
            {
                int workflowId = this.details.WorkflowId;
                // A zero id is resolved from the workflow name and saved back into the details.
                if (workflowId == 0)
                {
                    workflowId = ServerApplication.Instance.GetWorkflowId(this.details.WorkflowName);
                    this.details.WorkflowId = workflowId;
                }

                BinaryFileUpload binaryFile = data.UploadData;
                // The stored file name is the parameter name plus the uploaded file's extension,
                // placed under the workflow and instance ids. For example, "Invoice" with an
                // upload named "scan.pdf" becomes "Invoice.pdf".
                string path = WFPath.CreateAbsolutePath(workflowId, workflowInstanceId, data.ParameterName + Path.GetExtension(binaryFile.FileName));
                using (var fileRef = ((WFFileSystemInfo)new WFFileInfo(path)).GetWindowsFileReference())
                {
                    binaryFile.MoveToFile(fileRef.WindowsPath);
                    WorkflowFileData wfData = new WorkflowFileData(path, WorkflowFileFlags.IsLFSO);
                    // The attachment is passed to the workflow as a file parameter under its
                    // attachment name, replacing any earlier value with that key.
                    this.details.Parameters[data.ParameterName] = wfData;
                }
            }
            
            base.ProcessUploadedParameter(context, data);
        }

        public override bool IsReadyForExecute(WcfOperationContext context)
        {
            // Readiness depends only on the attachment set, not on `context.PendingUploads`.
            return this.pendingAttachments.Count == 0;
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            var result = new StartWorkflowResultData();
            try
            {
                // A deferred check failure defaults to code 1. If the exception carries
                // `ResultTypeKey`, that value is used instead, cast directly to `int`.
                if (this.pendingError != null)
                {
                    result.ErrorCode = 1;
                    result.ErrorMessage = this.pendingError.Message;

                    if (this.pendingError.Data.Contains(ResultTypeKey))
                    {
                        result.ErrorCode = (int)this.pendingError.Data[ResultTypeKey];
                    }
                }
                else
                {
                    // Uses the id fixed in `Initialize`. This is `Guid.Empty` only when the caller
                    // gave none and sent no attachments.
                    WorkflowInstance instance = WorkflowManager.StartWorkflowInstance(details, this.workflowInstanceId, true, false);

                    result.InstanceId = instance.InstanceId;
                    result.ErrorCode = 0;
                }
            }
            catch (ExternalException lfso)
            {
                WfLog.HandleException(lfso, "Communication");
                // `ExternalException`s are split into two codes: 3 with the detailed code from
                // `LFSOException`, or 100 with the raw `ErrorCode`.
                if (LFSOException.IsLFSOException(lfso))
                {
                    LFSOException e = new LFSOException(lfso);
                    result.ErrorCode = 3;
                    result.DetailedErrorCode = e.ErrorCode;
                    result.ErrorMessage = e.Message;
                }
                else
                {
                    result.ErrorCode = 100;
                    result.DetailedErrorCode = lfso.ErrorCode;
                    result.ErrorMessage = lfso.Message;
                }
            }
            catch (Exception exception)
            {
                WfLog.HandleException(exception, "Communication");
                result.ErrorMessage = exception.Message;
                int errorCode = 100;
                // Any other exception gets code 100 unless its data carries a non-null
                // `ResultTypeKey` value. That value goes through `Convert.ToInt32`, which also
                // accepts non-`int` types.
                if (exception.Data.Contains(ResultTypeKey))
                {
                    object dataValue = exception.Data[ResultTypeKey];
                    if (dataValue != null)
                    {
                        errorCode = Convert.ToInt32(dataValue);
                    }
                }

                result.ErrorCode = errorCode;
            }

            return WcfOperationResult.Create(result);
        }

        private Dictionary<string, WFFileInfo> attachments = new Dictionary<string, WFFileInfo>();
        private HashSet<string> pendingAttachments = new HashSet<string>();
    }
}
