/*
 * Draws the repeating activity in the designer on top of the shared looping layout. It reserves
 * space below the children and, in vertical layout, marks with a diamond the point where the loop
 * joins back.
 */
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Condition
{
    [PrintableActivityUI(typeof(PrintableWhileLoopActivityUI))]
    public class WhileLoopActivityUI : LoopingActivityUI
    {
        public WhileLoopActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        { }

        protected override void UpdateConstants()
        {
            base.UpdateConstants();
            // At zoom 1.25 this reserves 30 pixels and at 0.5 it reserves 12. Compact layout
            // always uses 6, whatever the zoom.
            LayoutConstants["SpaceBelowChildren"] = this.UseCompactLayout ? 6 : (int)(24 * this.ZoomLevel);
        }

        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            base.DrawConnectingLines(g, scale, origin);

            if (Orientation == Orientation.Vertical && IsExpanded && !IsAncestorCollapsed)
            {
                if (this.UseCompactLayout && Children.Count == 0)
                {
                    return;
                }

                var scaling = scale == 1.0M;
                var drawCondition = Activity.Enabled && !IsAncestorDisabled;
                var drawJoin = !this.UseCompactLayout && scaling && this.ZoomLevel >= 0.5M;
                var connectorBelowChildrenTop = this.Top + ComponentBounds["Contents"].Bottom;
                // Centred in the reserved gap: a Contents bottom of 200 with a 24-pixel gap gives
                // 200 - 12 - 1 = 187.
                var connectorBelowChildrenCenter = connectorBelowChildrenTop - (int)(Math.Ceiling(LayoutConstants["SpaceBelowChildren"] / 2.0)) - 1;
                var connectorBelowChildrenLeft = this.Left + (int)Math.Ceiling(Width / 2.0) - 1;
                // The diamond appears only at unscaled output, outside compact layout, at zoom 0.5
                // or more. At zoom 0.5 it is 5 pixels square.
                if (drawJoin)
                {
                    var diamondSize = (int)(10 * this.ZoomLevel);
                    DrawingUtil.DrawDiamond(g, CompositeActivityUI.ConnectingLineBrush, connectorBelowChildrenLeft, connectorBelowChildrenCenter, diamondSize, diamondSize);
                }
            }
        }
    }
}
