/*
 * Supplies the tree-view UI for a sequential workflow canvas, passing construction straight to the
 * tree base class and adding only a fixed property selector.
 */
using System.Windows.Forms;

using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Provides the graphical user interface for a <see cref="SequentialWorkflow"/>.
    /// </summary>
    public class SequentialWorkflowTreeUI : TreeUIBase
    {
        public SequentialWorkflowTreeUI(SequentialWorkflowCanvas canvas)
            : base(canvas)
        {
            
        }

        /// <summary>
        /// Always returns the shared properties viewer, without checking full-screen mode.
        /// </summary>
        public override IPropertySelector PropertySelector
        {
            get
            {
                return DUIManager.Instance.PropertiesViewer;
            }
        }
    }
}
