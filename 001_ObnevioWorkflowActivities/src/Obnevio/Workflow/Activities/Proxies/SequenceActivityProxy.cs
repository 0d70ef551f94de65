using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>A design-time sequence: its children run one after another.</summary>
    [ProxyFor(typeof(System.Workflow.Activities.SequenceActivity))]
    public class SequenceActivityProxy : CompositeActivityProxyEx
    {
    }

    /// <summary>A design-time parallel: its branches, sequences, run side by side; a new one has two.</summary>
    [ProxyFor(typeof(System.Workflow.Activities.ParallelActivity))]
    public class ParallelActivityProxy : CompositeActivityProxyEx
    {
        public ParallelActivityProxy()
        {
            AddInitialChildActivity(typeof(SequenceActivityProxy), 2);
        }

        [System.ComponentModel.Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.Parallel; }
        }
    }
}
