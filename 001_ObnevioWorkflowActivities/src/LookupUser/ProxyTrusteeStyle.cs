/*
 * Trustee kinds User, Group, Both as 0, 1, 2; not flags.
 */
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.LookupUser
{
    public enum ProxyTrusteeStyle
    {
        User,
        Group,
        Both
    }
}
