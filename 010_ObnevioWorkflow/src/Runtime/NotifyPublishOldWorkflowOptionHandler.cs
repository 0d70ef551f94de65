/*
 * Maps the NotifyPublishingOldWorkflow server option onto a static connection setting: true sets
 * it to true and false clears it to null, while other option types and non-boolean values change
 * nothing.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Options;

namespace Obnevio.Workflow.Runtime
{
    internal class NotifyPublishOldWorkflowOptionHandler : IOptionHandler
    {
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.NotifyPublishingOldWorkflow && newValue is bool notifyOldWorkflowOptionEnabled)
            {
                if(notifyOldWorkflowOptionEnabled)
                {
                    ConnectionManager.NotifyPublishOldWorkflow = true;
                }
                else
                {
                    ConnectionManager.NotifyPublishOldWorkflow = null;
                }
            }
        }
    }
}
