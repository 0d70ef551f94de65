/*
 * Kind of a policy item, User (0) or Group (1), with Unknown as 2.
 */
namespace Obnevio.Workflow.BusinessProcess.Security
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum SecurityPolicyItemType
    {
        User = 0,
        Group = 1,
        Unknown
    }
}
