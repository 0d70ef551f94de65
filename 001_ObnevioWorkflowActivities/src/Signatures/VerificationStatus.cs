/*
 * Five verification outcomes with explicit values 0 to 4, Unknown being the default.
 */
namespace Obnevio.Workflow.Activities.Signatures
{
    public enum VerificationStatus
    {
        Unknown = 0,
        Verified = 1,
        Modified = 2,
        Expired = 3,
        Unverified = 4
    }
}
