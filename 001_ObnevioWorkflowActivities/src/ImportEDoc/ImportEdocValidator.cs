/*
 * Validates the import activity at design time: after the base token checks, it inspects the
 * proxy's attachment and file path. An attachment is recorded as a metadata action and looked up
 * through the validation cache, and any MetadataValidationError that comes back is reported. A
 * file path is token-checked only when flagged as tokenized.
 */
using Obnevio.Workflow.Activities.ImportEDoc;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Runtime;
using System;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    /// <summary>
    /// Class that is used to determine if the Activity is valid by validating tokens stores on the Activity and the Server.
    /// </summary>
    public class ImportEdocValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // Proxies of any other type get only the base validation.
            ImportEdocProxy proxy = context.Proxy as ImportEdocProxy;
            if (proxy == null)
            {
                return;
            }

            WorkflowAttachmentFile attachmentFile = proxy.Attachment;
            if (attachmentFile != null)
            {
                SetAction(context.Form, MetadataType.Attachment, attachmentFile.Name);
                object attachment = ValidationCacheHelper.GetAttachment(attachmentFile.Name, attachmentFile.Id, context.Proxy, context.Cache);
                if (attachment is MetadataValidationError)
                {
                    AddError((MetadataValidationError)attachment, context);
                }
            }

            WorkflowFileData filePath = proxy.FilePath;

            // Absolute or attachment paths without the TokenizedPath flag skip the token check.
            if (filePath != null && filePath.Flags.HasFlag(WorkflowFileFlags.TokenizedPath))
            {
                ValidateTokenString(context, filePath.WorkflowPath, Resources.ImportEdoc_Filepath_Name);
            }
        }

        /// <summary>
        /// This activity's validation needs no repository profile.
        /// </summary>
        public override bool RequiresProfile()
        {
            return false;
        }
    }
}
