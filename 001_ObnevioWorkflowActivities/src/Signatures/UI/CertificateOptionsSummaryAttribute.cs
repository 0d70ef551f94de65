/*
 * Builds the summary text for a CertificateOptions property by resolving its stored ids against
 * the root activity's attached certificates and attachments. Entries are appended in a fixed
 * order: certificate, then image, then comment.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using System.Text;

namespace Obnevio.Workflow.Activities.Signatures.UI
{
    public class CertificateOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets the activity properties summary.
        /// </summary>
        /// <param name="context">The activity proxy context.</param>
        /// <returns>The activity properties summary.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Any value that is not a CertificateOptions, including null, yields an empty summary.
            CertificateOptions certificateOptions = context.Value as CertificateOptions;
            if (certificateOptions != null)
            {
                StringBuilder builder = new StringBuilder();
                // Lookups are skipped when neither id is set or when the root is not an
                // attached-property container.
                if (!string.IsNullOrEmpty(certificateOptions.CertificateId) || !string.IsNullOrEmpty(certificateOptions.SignatureImage))
                {
                    IAttachedPropertyContainer root = context.Activity.RootActivity as IAttachedPropertyContainer;
                    if (root != null)
                    {
                        X509CertificateReferenceCollection certs = AttachedPropertyUtils.GetCertificates(root, false);
                        // The certificate entry appears only when its id resolves; an id no longer
                        // in the collection adds nothing.
                        if (certs != null && !string.IsNullOrEmpty(certificateOptions.CertificateId))
                        {
                            X509CertificateReference cert = certs.GetProperty(certificateOptions.CertificateId);
                            if (cert != null)
                            {
                                builder.AppendPropertySummary(Summaries.Certificate, cert.ToString(), ActivitySummaryFormatFlags.None);
                            }
                        }

                        // The image entry appears only when IncludeImage is set and the id
                        // resolves. For example, IncludeImage false with an image id stored shows
                        // no image entry.
                        if (certificateOptions.IncludeImage)
                        {
                            var attachments = AttachedPropertyUtils.GetAttachments(root, false);
                            if (attachments != null && !string.IsNullOrEmpty(certificateOptions.SignatureImage))
                            {
                                var attachmentRef = attachments.GetProperty(certificateOptions.SignatureImage);
                                if (attachmentRef != null)
                                {
                                    builder.AppendPropertySummary(Summaries.SignatureImage, attachmentRef.Name, ActivitySummaryFormatFlags.None);    
                                }
                            }
                        }
                    }
                }

                // The comment is appended whenever IncludeComment is set, even if its text is
                // empty, and does not depend on the root.
                if (certificateOptions.IncludeComment)
                {
                    builder.AppendPropertySummary(Summaries.SignatureComment, certificateOptions.SignatureComment, ActivitySummaryFormatFlags.None);
                }

                // Example: with a resolved certificate and IncludeComment true, the result is the
                // certificate entry followed by the comment entry.
                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
