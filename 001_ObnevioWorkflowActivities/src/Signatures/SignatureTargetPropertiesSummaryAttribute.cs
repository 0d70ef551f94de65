/*
 * Builds the designer summary text for a signature target. In ID mode this is a heading followed
 * by one bullet per configured signature ID; in filter mode it is a single line naming the filter
 * level and whether only the latest version is affected. The same attribute serves deleting and
 * countersigning, and a constructor flag picks which set of wording strings is used.
 */
using System.Text;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    public class SignatureTargetPropertiesSummaryAttribute : SummaryGenerationAttribute
    {
        public SignatureTargetPropertiesSummaryAttribute()
        {
            UseDeleteInsteadOfCountersign = false;
        }

        public SignatureTargetPropertiesSummaryAttribute(bool useDeleteInsteadOfCountersign)
        {
            UseDeleteInsteadOfCountersign = useDeleteInsteadOfCountersign;
        }

        /// <summary>
        /// Set only through the constructors or by subclasses; the delete proxy passes true, and
        /// the parameterless constructor selects countersign wording.
        /// </summary>
        public bool UseDeleteInsteadOfCountersign { get; protected set; }

        public override string  GetSummary(ActivitySummaryContext context)
        {
            // Any value that is not a SignatureTargetProperties, null included, gives an empty
            // summary.
            if (context.Value is SignatureTargetProperties)
            {
                bool useDeleteInsteadOfCountersign = this.UseDeleteInsteadOfCountersign;

                SignatureTargetProperties target = (SignatureTargetProperties)context.Value;
                StringBuilder summaryBuilder = new StringBuilder();

                // In ID mode, a missing or empty ID list produces an empty summary, not a heading
                // with no bullets.
                if (target.IncludeSignatureIds)
                {
                    // Use IDs
                    if (target.TargetSignatureIds != null && target.TargetSignatureIds.Length > 0)
                    {
                        summaryBuilder.Append(useDeleteInsteadOfCountersign ? Summaries.SignatureLevelDelete : Summaries.SignatureLevelCountersign);
                        foreach (var id in target.TargetSignatureIds)
                        {
                            // IDs are listed as written, so unresolved token text appears
                            // unchanged in the summary.
                            summaryBuilder.AppendBulletLine(id, false);
                        }
                    }
                }
                else
                {
                    // Each of the three filter levels has a plain string and a latest-version-only
                    // string in both wordings, twelve in all; any other level, such as
                    // DocumentOnly, adds nothing and the summary is empty.
                    if (target.SigningLevel == DocumentSigningLevel.DocumentSignatures)
                    {
                        if (target.LatestVersionOnly)
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentSignaturesLatest : Summaries.CountersignDocumentSignaturesLatest, false);
                        }
                        else
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentSignatures : Summaries.CountersignDocumentSignatures, false);
                        }
                    }
                    else if (target.SigningLevel == DocumentSigningLevel.DocumentCountersignatures)
                    {
                        // For example, countersignatures with LatestVersionOnly set under delete
                        // wording give Summaries.DeleteDocumentCountersignaturesLatest.
                        if (target.LatestVersionOnly)
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentCountersignaturesLatest : Summaries.CountersignDocumentCountersignaturesLatest, false);
                        }
                        else
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentCountersignatures : Summaries.CountersignDocumentCountersignatures, false);
                        }
                    }
                    else if (target.SigningLevel == DocumentSigningLevel.AllSignatures)
                    {
                        if (target.LatestVersionOnly)
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentAllSignaturesLatest : Summaries.CountersignDocumentAllSignaturesLatest, false);
                        }
                        else
                        {
                            summaryBuilder.AppendSummaryLine(useDeleteInsteadOfCountersign ? Summaries.DeleteDocumentAllSignatures : Summaries.CountersignDocumentAllSignatures, false);
                        }
                    }
                }

                return summaryBuilder.ToString();
            }
            return string.Empty;
        }
    }
}
