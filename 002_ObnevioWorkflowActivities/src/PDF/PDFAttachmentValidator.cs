/*
 * Checks a PDF activity at design time in two stages. First it checks the attached PDF file,
 * reusing results from the validation cache where it can. It then checks the token strings in the
 * selected fields and in every group. The file check runs in order: attachment lookup, cached PDF
 * result, and only on a cache miss the file is opened with iTextSharp and the outcome is stored
 * back in the cache. A PDF that opens without full permissions is an error only for writer
 * proxies, a type that importer proxies also inherit.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Objects;
using System;
using System.IO;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Activities.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF
{
    public class PDFAttachmentValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            // If the proxy is not a PDF activity, this returns before any attachment or token
            // checks run.
            var proxy = context.Proxy as PDFFieldActivityProxyBase;
            if (proxy == null)
            {
                // Something went wrong.
                return;
            }

            // Attachment returns null when no id is set; the attachment checks are skipped then.
            if (proxy.Attachment != null)
                SetAction(context.Form, MetadataType.Attachment, proxy.Attachment.Name);

            // Check that the attachment actually exists.
            object cached = proxy.Attachment == null ? null : ValidationCacheHelper.GetAttachment(proxy.Attachment.Name, proxy.Attachment.Id, context.Proxy, context.Cache);
            // At this point cached is an error from the attachment lookup, the Attachment itself,
            // or null when no attachment is set. In the null case both branches are skipped and
            // only the token checks below run.
            if (cached is MetadataValidationError)
            {
                AddError((MetadataValidationError)cached, context);
            }
            else
            {
                var attachment = cached as Attachment;
                if (attachment != null)
                {
                    // The cached PDF result is looked up with the password cipher as well as the
                    // name and id. It can be an error, a bool telling whether the file opened with
                    // full permissions, or null when it has not been checked yet.
                    cached = ValidationCacheHelper.GetPDFResult(attachment.Name, attachment.Id, proxy.Options.PasswordCipher, context.Proxy, context.Cache);

                    if (cached is MetadataValidationError)
                    {
                        AddError((MetadataValidationError)cached, context);
                    }
                    else if (cached is bool && context.Proxy is PDFFieldWriterActivityProxy && !(bool)cached)
                    {
                        // A false result means the file opened without full permissions. Only
                        // writer proxies are refused for this, so read-only PDF activities pass.
                        AddWriteForbiddenError(attachment.Name, context);
                    }
                    else if (cached == null)
                    {
                        // On a cache miss the file is opened now. CheckValidPDF returns a bool on
                        // success or the Exception that describes the failure, and it never
                        // throws.
                        cached = CheckValidPDF(attachment, proxy.Options.PasswordBytes);
                        if (cached is bool)
                        {
                            // The bool result is cached so later validations skip opening the
                            // file, and it is then judged the same way as a cached bool.
                            ValidationCacheHelper.SetPDFResult(attachment.Name, attachment.Id, context.Proxy, cached, proxy.Options.PasswordCipher, context.Cache);
                            if (context.Proxy is PDFFieldWriterActivityProxy && !(bool)cached)
                            {
                                AddWriteForbiddenError(attachment.Name, context);
                            }
                        }
                        else
                        {
                            MetadataValidationError mvError;
                            // A bad-password failure is cached together with the password cipher,
                            // and other failures are cached without it. Both overloads return the
                            // error to report, or null.
                            if (cached is iTextSharp.text.pdf.BadPasswordException)
                            {
                                mvError = ValidationCacheHelper.SetPDFResult(attachment.Name, attachment.Id, context.Proxy, cached, proxy.Options.PasswordCipher, context.Cache);
                            }
                            else
                            {
                                mvError = ValidationCacheHelper.SetPDFResult(attachment.Name, attachment.Id, context.Proxy, cached, context.Cache);

                            }
                            if (mvError != null)
                                AddError(mvError, context);
                        }
                    }
                }
            }
            // Only selected fields whose data is a single string are token-checked; fields holding
            // other data, such as string lists, are skipped.
            foreach (var currField in proxy.Options.PDFFields)
            {
                if (currField.Selected && currField.FieldData is string)
                {
                    ValidateTokenString(context, (string)currField.FieldData, currField.Caption, null);
                }
            }
            // Every group value is checked, whether or not any field is selected.
            foreach (var currGroup in proxy.Options.PDFGroups)
            {
                ValidateTokenString(context, currGroup.Value, currGroup.Name, null);
            }
        }

        /// <summary>
        /// Builds the error used when writing needs full permissions. It names the attachment, the
        /// owner-password-required resource message, and the PdfWriteForbidden error type.
        /// </summary>
        private void AddWriteForbiddenError(string name, ValidationContext context)
        {
            MetadataValidationError writeForbiddenError = new MetadataValidationError(
                                    new Exception(Obnevio.Workflow.Resources.PDF_OwnerPasswordRequired),
                                    name,
                                    context.Proxy,
                                    ErrorLevel.Error,
                                    string.Empty,
                                    ValidationErrorType.PdfWriteForbidden,
                                    true
                                );
            AddError(writeForbiddenError, context);
        }

        /// <summary>
        /// Accepts the extension ".pdf" or "pdf" in any case, and returns an Exception for any
        /// other extension. The file is copied into memory and opened with the given password
        /// bytes. A form that has XFA but no AcroForm fields yields a dynamic-XFA exception;
        /// otherwise the result is whether the reader has full permissions.
        /// </summary>
        private object CheckValidPDF(Attachment attachment, byte[] password)
        {
            if (string.Equals(attachment.Extension, ".pdf", StringComparison.OrdinalIgnoreCase) || string.Equals(attachment.Extension, "pdf", StringComparison.OrdinalIgnoreCase))
            {
                iTextSharp.text.pdf.PdfReader reader = null;
                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (var fileStream = attachment.OpenDownloadFileStream())
                        {
                            fileStream.StreamToStream(ms);
                            // The copy leaves the stream position at its end, so it is rewound
                            // before PdfReader reads it.
                            ms.Position = 0;

                            reader = new iTextSharp.text.pdf.PdfReader(ms, password);
                            if (reader.AcroFields.Xfa.XfaPresent && reader.AcroFields.Fields.Count == 0)
                            {
                                return new Exception(WorkflowErrors.PDF_DynamicXfaNotSupported);
                            }
                            else
                            {
                                return reader.IsOpenedWithFullPermissions;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are returned instead of thrown, so the caller can cache them and turn
                    // them into validation errors.
                    return ex;
                }
                finally
                {
                    // The finally block closes the reader on every path, including the early
                    // returns inside the using blocks.
                    if (reader != null)
                        reader.Close();
                }
            }
            else
            {
                return new Exception(Obnevio.Workflow.Resources.PDFFieldActivity_AttachmentNotPDF);
            }
        }

        /// <summary>
        /// Returns false, so this validator does not require a repository profile.
        /// </summary>
        public override bool RequiresProfile()
        {
            return false;
        }
    }
}
