using Obnevio.ComponentModel;
using Obnevio.Workflow;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.Sequence
{
    /// <summary>
    /// SequenceActivityProxy class.
    /// </summary>
    [HelpTopic("Sequence")]
    [CommonWorkflowCategory(CommonCategories.FlowControl)]
    public sealed class SequenceActivityProxy : Obnevio.Workflow.Activities.Proxies.SequenceActivityProxy
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SequenceActivityProxy()
        {
        }
    }
}
