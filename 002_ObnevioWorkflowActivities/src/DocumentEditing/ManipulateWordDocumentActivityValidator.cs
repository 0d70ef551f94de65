/*
 * Adds checks on top of the base token validation for the Word-editing proxy. If the source is a
 * workflow attachment, it is fetched through the validation cache and loaded into Aspose.Words to
 * confirm it opens as a document, and a load failure becomes a warning. Token strings are then
 * validated in the rename file name, in the find/replace texts and in the mail-merge field values.
 */
using System;
using Aspose.Words;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using System.IO;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Validator for the <see cref="ManipulateWordDocumentActivityProxy"/>.
    /// </summary>
    public class ManipulateWordDocumentActivityValidator : TokenValidatorBase
    {
        /// <summary>
        /// Performs application-specific validation of a <see cref="LFProxyBase"/> object.
        /// </summary>
        /// <param name="context">The <see cref="ValidationContext"/> used for validation.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            ManipulateWordDocumentActivityProxy proxy = context.Proxy as ManipulateWordDocumentActivityProxy;
            // The extra checks are skipped for any proxy that is not a
            // ManipulateWordDocumentActivityProxy.
            if (proxy == null)
                return;

            WorkflowAttachmentFile att = proxy.Attachment;
            if (att != null)
            {
                SetAction(context.Form, MetadataType.ReadOnlyInput, att.Name);

                // The cache helper returns either a MetadataValidationError, which is reported as
                // is, or an Attachment, which is then opened. Any other result is ignored.
                object rtnValue = ValidationCacheHelper.GetAttachment(att.Name, att.Id, context.Proxy, context.Cache);
                if (rtnValue is MetadataValidationError)
                    AddError((MetadataValidationError)rtnValue, context);
                else if (rtnValue is Attachment)
                {
                    // A document that fails to load gives only a warning that carries the
                    // exception message, not an error.
                    Exception ex = CheckIfValidDocument((Attachment)rtnValue);
                    if (ex != null)
                        AddError(new MetadataValidationError(ex.Message, proxy, ErrorLevel.Warning, null), context);
                }
            }

            // The file name is validated only when renaming is on, since otherwise it is not used.
            if (proxy.SaveOptions.RenameFile)
                ValidateTokenString(context, proxy.SaveOptions.FileName);

            // Only find/replace items and mail-merge items carry token text, so other item types
            // pass through unchecked.
            foreach (ManipulationItem item in proxy.Manipulations.GetManipulationItems())
            {
                if (item is FindReplaceItemOption)
                {
                    FindReplaceItemOption findReplaceItem = (FindReplaceItemOption)item;
                    ValidateTokenString(context, findReplaceItem.OldValue);
                    ValidateTokenString(context, findReplaceItem.NewValue);
                }
                else if (item is MailMergeOptions)
                {
                    MailMergeOptions mailMergeItem = (MailMergeOptions)item;
                    foreach (SimpleMergeItem simpleMergeItem in mailMergeItem.SimpleMergeItems)
                    {
                        // Of a merge item, only FieldValue is validated here, although token
                        // renames also touch other fields.
                        ValidateTokenString(context, simpleMergeItem.FieldValue);
                    }
                }
            }
        }

        private Exception CheckIfValidDocument(Attachment attachment)
        {
            // A GUID file name in the temp folder keeps concurrent checks from colliding. The
            // attachment's extension is kept on the name.
            string tempFile = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid(), attachment.Extension));
            try
            {
                using (StreamWrapper s = attachment.OpenDownloadFileStream())
                {
                    s.StreamToFile(tempFile);
                    // Only whether the constructor succeeds matters, because the loaded document
                    // is never used.
                    Aspose.Words.Document doc = new Aspose.Words.Document(tempFile);
                }
                return null;
            }
            catch (Exception ex)
            {
                // Failures are returned rather than thrown, so the caller can turn them into a
                // warning.
                return ex;
            }
            finally
            {
                try
                {
                    // The temp file is deleted on every path, and an error raised during the
                    // delete is swallowed so that it cannot replace the result.
                    System.IO.File.Delete(tempFile);
                }
                catch
                {
                }
            }
        }
    }
}
