using System.Drawing;
using System.Linq;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Flowchart.UI
{
    /// <summary>
    /// A workflow drawn as a flowchart: the same workflow of a root activity and the same
    /// notifications of its changes as a sequential one, shown on a flowchart canvas.
    /// </summary>
    public class FlowchartWorkflowCanvas : SequentialWorkflowCanvas
    {
        public FlowchartWorkflowCanvas(ICompositeActivityProxyEx root)
            : base(root)
        {
        }
    }

    /// <summary>
    /// The canvas of a flowchart: laid out at the size the user gives it (the visible area of the
    /// window showing it) instead of a size taken from its contents, with its own mouse and key
    /// handling.
    /// </summary>
    public class FlowchartCanvasUIBase : CanvasUIBase
    {
        public FlowchartCanvasUIBase(FlowchartWorkflowCanvas canvas)
            : base(canvas)
        {
        }

        /// <summary>The size the flowchart is laid out at: the visible area of the control showing it.</summary>
        public Size UserSpecifiedSize
        {
            get { return this.Container == null ? Size.Empty : this.Container.MinimumCanvasSize; }
        }

        /// <summary>
        /// The whole area inside the padding holds the activities, which stay where they are; the drop
        /// zones lie between them in their order from the top.
        /// </summary>
        protected override void UpdateDropZones(int width, int height, object additionalData)
        {
            this.ComponentBounds["Contents"] = new Rectangle(this.Padding.Left, this.Padding.Top, width - this.Padding.Horizontal, height - this.Padding.Vertical);
            base.UpdateDropZones(width, height, additionalData ?? this.Children.Select(child => new Point(child.Bounds.Left - this.Left, child.Bounds.Top - this.Top)).ToArray());
        }

        internal override CanvasMouseEventManager NewMouseEventManager()
        {
            return this.CreateMouseEventHandler();
        }

        internal override CanvasCommandManager NewCommandManager()
        {
            return this.CreateCommandManager();
        }

        protected new virtual FlowchartCanvasMouseEventManager CreateMouseEventHandler()
        {
            return new FlowchartCanvasMouseEventManager(this);
        }

        protected new virtual FlowchartCanvasCommandManager CreateCommandManager()
        {
            return new FlowchartCanvasCommandManager(this);
        }
    }

    /// <summary>What a flowchart canvas does with the mouse.</summary>
    public class FlowchartCanvasMouseEventManager : CanvasMouseEventManager
    {
        public FlowchartCanvasMouseEventManager(FlowchartCanvasUIBase canvas)
            : base(canvas)
        {
        }
    }

    /// <summary>What a flowchart canvas does with keys.</summary>
    public class FlowchartCanvasCommandManager : CanvasCommandManager
    {
        public FlowchartCanvasCommandManager(FlowchartCanvasUIBase canvas)
            : base(canvas)
        {
        }
    }
}
