/*
 * Result of a policy check for one trustee SID and access type: whether access is authorized, plus
 * the required entry rights as an array and as a string.
 */
namespace Obnevio.Workflow.BusinessProcess.Security
{
    [System.Runtime.InteropServices.Guid("087D7E60-9977-49D5-8EAA-6D0B3963ACBB")]
    public interface ISecurityPolicyToken
    {
        SecurityPolicyAccessType PolicyAccessType { get; set; }
        string TrusteeSecurityIdentifier { get; set; }
        bool IsAuthorized { get; set; }
        string[] RequiredEntryRights { get; set; }
        string EntryRightsString { get; set; }
    }
}
