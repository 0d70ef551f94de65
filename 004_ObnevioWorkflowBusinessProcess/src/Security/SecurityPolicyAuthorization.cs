/*
 * Authorization outcomes; NotSet is 0, so a default value of this type is NotSet.
 */
namespace Obnevio.Workflow.BusinessProcess.Security
{
    public enum SecurityPolicyAuthorization
    {
        NotSet,
        Allowed,
        Denied,
        Unknown
    }
}
