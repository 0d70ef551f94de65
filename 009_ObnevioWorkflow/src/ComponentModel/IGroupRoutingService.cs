/*
 * Declares one method that takes a subscription id and a group user and returns a WorkflowUser.
 */
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.ComponentModel
{
    public interface IGroupRoutingService
    {
        WorkflowUser RequestNextUser(string subscriptionId, WorkflowUser group);
    }
}
