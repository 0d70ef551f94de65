/*
 * Deletes an attachment in two steps: it removes the stored external object, then marks each file
 * on disk that belongs to it for deletion. Initialize must run first, because Execute reads the id
 * that Initialize validated and stored.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Operations.Attachments
{
    internal sealed class DeleteAttachmentOperation : WcfOperationBase
    {
        /// <summary>
        /// Set only by Initialize. Execute reads .Value, so it relies on Initialize having rejected
        /// a missing id.
        /// </summary>
        private int? id;

        protected override KnownOperation Operation => KnownOperation.DeleteAttachment;

        public override void Initialize(WcfOperationContext context)
        {
            id = context.Parameters.GetIdParameter<int>();
            if (!id.HasValue)
            {
                throw WER.NewArgumentNullException("Id");
            }
            // The permission check comes after the id check, so a request with no id fails on the
            // argument before permissions are looked at.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.EditWorkflowServerSettings);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The external object is deleted before its files are marked. Files are marked with
            // MarkForDeletionSafe rather than deleted directly.
            ServerApplication.GetOptions().DeleteExternalObject(id.Value);
            foreach (ComponentModel.IO.WFFileInfo attachmentFile in Runtime.WorkflowFileSystem.GetAttachmentFiles(id.Value))
            {
                attachmentFile.MarkForDeletionSafe();
            }
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
