/*
 * Validates a Sign Document activity against the repository through the shared validation cache.
 * It checks that the attached certificate and image attachment can still be loaded, that the
 * certificate verifies, and that the tokens in the signature comment and target signature ids are
 * valid. Problems are added to the context as errors rather than thrown.
 */
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using System;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Signatures
{
    internal class SignDocumentSignatureValidator : TokenValidatorBase
    {
        #region LFValidatorBase Implementation
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            SignDocumentActivityProxy proxy = context.Proxy as SignDocumentActivityProxy;

            // Any other proxy type gets only the base validation.
            if (proxy == null)
                return;

            if (proxy.Certificate != null)
            {
                this.SetAction(context.Form, MetadataType.Certificate, proxy.Certificate.Name);
                // The cache returns either a MetadataValidationError, which is reported as is, or
                // a loaded WFX509Certificate. Any other result adds nothing.
                object certificate = ValidationCacheHelper.GetCertificate(proxy.Certificate.Name, proxy.Certificate.Id, context.Proxy, context.Cache);
                if (certificate is MetadataValidationError)
                {
                    this.AddError((MetadataValidationError)certificate, context);
                }
                else if (certificate is WFX509Certificate)
                {

                    WFX509Certificate wfcert = (WFX509Certificate)certificate;
                    // A certificate that fails Verify adds a chain error. An exception from Verify
                    // becomes an error carrying its message and help link and is also passed to
                    // the diagnostic handler, so validation goes on.
                    try
                    {
                        if (!wfcert.Verify())
                        {
                            this.AddError(new MetadataValidationError(WER.FormatErrorMessage((int)WMillNativeMethods.RepositoryAccessCodes.EFM_E_CERT_VERIFY_CHAIN), proxy, ErrorLevel.Error, null), context);
                        }
                    }
                    catch (Exception exc)
                    {
                        this.AddError(new MetadataValidationError(exc.Message, proxy, ErrorLevel.Error, exc.HelpLink), context);
                        ExceptionHandler.DiagnosticException(exc);
                    }
                }
            }
            if (proxy.Attachment != null)
            {
                this.SetAction(context.Form, MetadataType.Attachment, proxy.Attachment.Name);
                // For the attachment only the lookup error is reported; a found attachment is not
                // checked further here.
                object attachment = ValidationCacheHelper.GetAttachment(proxy.Attachment.Name, proxy.Attachment.Id, context.Proxy, context.Cache);
                if (attachment is MetadataValidationError)
                {
                    this.AddError((MetadataValidationError)attachment, context);
                }
            }

            base.Validate(context);

            /* Validate the comment tokens */
            if (proxy.Options.Properties.IncludeComment)
            {
                // Comment tokens are checked only when the comment is included, and they are
                // reported under the certificate label.
                this.ValidateTokenString(context, proxy.Options.Properties.Comment, Resources.SignDocument_Certificate, null);
            }

            /* Validate the target tokens */
            if (proxy.Options.Target.IncludeSignatureIds && proxy.Options.Target.TargetSignatureIds != null)
            {
                // Target ids are checked whenever IncludeSignatureIds is set and the array exists,
                // whatever the signing level. Each id is checked on its own under the target
                // label.
                foreach (var s in proxy.Options.Target.TargetSignatureIds)
                {
                    this.ValidateTokenString(context, s, Resources.SignDocument_Target_Name, null);
                }
            }
        }
        #endregion
    }
}
