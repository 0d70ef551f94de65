/*
 * Combinable retrieval option bits with None hidden from property browsers; 0x2 is unassigned, so
 * values run 0x1, 0x4, 0x8, 0x10 and 0x20, and Verify with LatestVersion gives 0x5.
 */
using System;

namespace Obnevio.Workflow.Activities.Signatures
{
    [Flags]
    public enum SignatureRetrievalOptions
    {
        [System.ComponentModel.Browsable(false)]
        None = 0,
        [SRDisplayName("SignatureRetrievalOptions_Verify")]
        Verify = 0x1,
        [SRDisplayName("SignatureRetrievalOptions_LatestVersion")]
        LatestVersion = 0x4,
        [SRDisplayName("SignatureRetrievalOptions_ExcludeCountersignatures")]
        ExcludeCounterSignatures = 0x8,
        [SRDisplayName("SignatureRetrievalOptions_IgnoreKeyValidity")]
        IgnoreKeyValidity = 0x10,
        [SRDisplayName("SignatureRetrievalOptions_CheckRecursive")]
        CheckRecursive = 0x20
    }
}
