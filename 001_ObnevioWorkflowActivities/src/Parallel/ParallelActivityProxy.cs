/*
 * Subclasses the shared parallel proxy only to attach the Parallel help topic and the flow-control
 * category; all behaviour is inherited.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Parallel
{
    [HelpTopic("Parallel")]
    [CommonWorkflowCategory("CategoryFlowControl")]
    public class ParallelActivityProxy : Obnevio.Workflow.Activities.Proxies.ParallelActivityProxy
    {
        public ParallelActivityProxy()
          : base()
        {
            // Nothing more.
        }
    }
}
