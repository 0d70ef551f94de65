/*
 * Workflow flowchart canvas built on FlowchartCanvasUIBase. It sends selections to the full-screen
 * dialog's properties viewer or the normal one depending on DUIManager's mode, and it scales
 * padding with zoom. Layout runs at the user-specified size. It plugs in its own mouse and command
 * managers through the base factory methods. Each manager adds one behaviour: when the base leaves
 * a left double-click on the focused activity, or a Return key, unhandled, it records the command
 * for feedback and asks DUIManager to edit the default property.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Workflow.ComponentModel;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Flowchart.UI;

namespace Obnevio.Workflow.UI
{
    public class FlowchartWorkflowCanvasUI : FlowchartCanvasUIBase
    {
        #region Constructors

        public FlowchartWorkflowCanvasUI(FlowchartWorkflowCanvas canvas)
            : base(canvas)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Evaluated on every access, so entering or leaving full-screen mode redirects selections
        /// without re-creating the canvas.
        /// </summary>
        public override Obnevio.ComponentModel.IPropertySelector PropertySelector
        {
            get
            {
                if (DUIManager.Instance.IsInFullScreenMode)
                    return DUIManager.Instance.FullScreenDialog.PropertiesViewer;
                else
                    return DUIManager.Instance.PropertiesViewer;
            }
        }

        #endregion Properties

        #region Interaction

        protected override void UpdatePadding()
        {
            base.UpdatePadding();

            // Replaces whatever padding the base set with 20 units scaled by zoom and truncated;
            // ZoomLevel 1.5 gives 30 on each side, 0.33 gives 6 (from 6.6).
            this.Padding = new Padding((int)(20 * this.ZoomLevel));
        }

        #endregion Interaction

        #region Layout

        protected override void UpdateLayout(bool useVScrollBar)
        {
            // With layout suspended or no Container yet, the request is recorded in
            // UpdateOnResumeLayout and nothing is computed now.
            if ((this.IsLayoutSuspended) || (this.Container == null))
            {
                this.UpdateOnResumeLayout = true;
                return;
            }

            // All three steps use UserSpecifiedSize rather than a size measured from the contents;
            // adornments and drop zones are updated before ApplyLayoutUpdate with the same width
            // and height.
            Size userSpecifiedSize = this.UserSpecifiedSize;
            UpdateAdornments(userSpecifiedSize.Width, userSpecifiedSize.Height, null);
            UpdateDropZones(userSpecifiedSize.Width, userSpecifiedSize.Height, null);
            this.ApplyLayoutUpdate(userSpecifiedSize.Width, userSpecifiedSize.Height, null);
        }

        protected override void ApplyLayoutUpdate(int width, int height, object data)
        {
            base.ApplyLayoutUpdate(width, height, data);
        }

        #endregion Layout

        #region Factory Methods

        protected override FlowchartCanvasMouseEventManager CreateMouseEventHandler()
        {
            // Called by the base class; returning these nested types is what routes the
            // double-click and Return handling below.
            return new MouseEventManager(this);
        }

        protected override FlowchartCanvasCommandManager CreateCommandManager()
        {
            return new CommandManager(this);
        }

        #endregion Factory Methods

        #region Inner Classes

        protected class MouseEventManager : FlowchartCanvasMouseEventManager
        {
            #region Constructors

            public MouseEventManager(FlowchartWorkflowCanvasUI canvas)
                : base(canvas)
            {
            }

            #endregion Constructors

            #region IMouseEventHandler Interface

            public override bool OnMouseDoubleClick(Point location, MouseButtons button)
            {
                // The base takes precedence; the default edit happens only when the base reports
                // the double-click as unhandled.
                bool handled = base.OnMouseDoubleClick(location, button);
                if (!handled)
                {
                    if (button == MouseButtons.Left)
                    {
                        IActivityUI hitActivity = this.Canvas.GetActivityAtPoint(location);
                        // All three must hold: an activity was hit, it is the selection focus, and
                        // the point also passes its own bounds test.
                        if ((hitActivity != null) && (hitActivity.IsSelectionFocus) && (hitActivity.IsPointWithinBounds(location)))
                        {
                            // Recorded before the edit runs, under the same command id as the
                            // Return path but with a different source label.
                            Project.Feedback.CommandTracker.RecordCommand("Canvas.Activity.EditDefault", "DoubleClick");
                            DUIManager.Instance.EditDefaultProperty();
                            handled = true;
                        }
                    }
                }

                return handled;
            }

            #endregion IMouseEventHandler Interface
        }

        protected class CommandManager : FlowchartCanvasCommandManager
        {
            #region Constructors

            public CommandManager(FlowchartWorkflowCanvasUI canvas)
                : base(canvas)
            {
            }

            #endregion Constructors

            #region ICommandHandler Overrides

            public override bool HandleDialogKeyPress(Keys key)
            {
                bool handled = base.HandleDialogKeyPress(key);
                if (!handled)
                {
                    // Unlike the double-click path, there is no hit test or focus check before the
                    // edit here.
                    if (key == Keys.Return)
                    {
                        Project.Feedback.CommandTracker.RecordCommand("Canvas.Activity.EditDefault", "CommandKey");
                        DUIManager.Instance.EditDefaultProperty();
                        return true; // handled
                    }
                }

                return handled;
            }

            #endregion ICommandHandler Overrides
        }

        #endregion Inner Classes
    }
}
