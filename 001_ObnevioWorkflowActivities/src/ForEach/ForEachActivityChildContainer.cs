using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Container for all ForEach activity children.
    /// </summary>
    [ProxyFor(typeof(ForEachSequence))]
    [DesignerVisible(false)]
    public class ForEachActivityChildContainer : CompositeActivityProxyEx
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForEachActivityChildContainer"/> class.
        /// Default constructor.
        /// </summary>
        public ForEachActivityChildContainer()
        {
        }

    }
}
