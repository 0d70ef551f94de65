using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// A view of a workflow as a tree of its activities, and where the property selections made on
    /// it go.
    /// </summary>
    public class TreeUIBase
    {
        public TreeUIBase(IWorkflow workflow)
        {
            this.Workflow = workflow;
        }

        public IWorkflow Workflow { get; private set; }

        /// <summary>Where property selections of this tree go (the properties pane); none here.</summary>
        public virtual IPropertySelector PropertySelector
        {
            get { return null; }
        }
    }
}
