/*
 * Four signing levels with explicit values 0 to 3, DocumentOnly being the zero default, each shown
 * through a localized display-name key.
 */
namespace Obnevio.Workflow.Activities.Signatures
{
    public enum DocumentSigningLevel
    {
        [SRDisplayName("DocumentSigningLevel_Document")]
        DocumentOnly = 0,
        [SRDisplayName("DocumentSigningLevel_DocumentSignatures")]
        DocumentSignatures = 1,
        [SRDisplayName("DocumentSigningLevel_DocumentCountersignatures")]
        DocumentCountersignatures = 2,
        [SRDisplayName("DocumentSigningLevel_AllSignatures")]
        AllSignatures = 3
    }
}
