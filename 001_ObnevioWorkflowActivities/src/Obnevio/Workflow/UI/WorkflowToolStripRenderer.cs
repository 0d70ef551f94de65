/*
 * Draws tool strips flat. The color table returns the single background for every tool, menu and
 * status strip gradient stop, fixed greys for selected and pressed buttons and menu items, and
 * white for the image margin. Strips other than drop-downs are filled with the background here,
 * and their border is drawn only when RoundedEdges is set. Drop-downs keep the professional
 * renderer's background and border. Default creates one shared instance with a light grey
 * background the first time it is read.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The designer's flat tool strip look: a plain background in one colour, light grey
    /// highlights and, unless RoundedEdges is cleared, the professional renderer's rounded corners.
    /// </summary>
    public class WorkflowToolStripRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Null until Default is first read.
        /// </summary>
        private static WorkflowToolStripRenderer defaultRenderer;
        /// <summary>
        /// The same colour is also given to the color table, so the strip fill and the table's
        /// gradient entries match.
        /// </summary>
        private readonly Color background;

        /// <summary>
        /// Opaque light grey (240, 240, 240).
        /// </summary>
        public WorkflowToolStripRenderer() : this(Color.FromArgb(255, 240, 240, 240)) { }

        public WorkflowToolStripRenderer(Color background) : base(new WorkflowColorTable(background))
        {
            this.background = background;
        }

        /// <summary>The renderer shared by the designer's menus, tool bars and status bar.</summary>
        public static WorkflowToolStripRenderer Default
        {
            get { return defaultRenderer ?? (defaultRenderer = new WorkflowToolStripRenderer()); }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Menus that open as drop-downs keep the base drawing, which reads the color table,
            // including its white image margin.
            if (e.ToolStrip is ToolStripDropDown)
            {
                base.OnRenderToolStripBackground(e);
                return;
            }
            // Fills only the affected bounds with one solid colour, with no gradient; the brush is
            // disposed right after the fill.
            using (Brush b = new SolidBrush(background)) e.Graphics.FillRectangle(b, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // RoundedEdges is the professional renderer's own property; when it is false, strips
            // other than drop-downs get no border at all.
            if (e.ToolStrip is ToolStripDropDown || RoundedEdges)
                base.OnRenderToolStripBorder(e);
        }

        private class WorkflowColorTable : ProfessionalColorTable
        {
            private readonly Color background;

            public WorkflowColorTable(Color background)
            {
                this.background = background;
                // Properties not overridden below then come from the professional palette rather
                // than the system colours.
                this.UseSystemColors = false;
            }

            /// <summary>
            /// All three gradient stops are the same colour, so the gradients paint as a flat fill.
            /// </summary>
            public override Color ToolStripGradientBegin { get { return background; } }
            public override Color ToolStripGradientMiddle { get { return background; } }
            public override Color ToolStripGradientEnd { get { return background; } }
            public override Color MenuStripGradientBegin { get { return background; } }
            public override Color MenuStripGradientEnd { get { return background; } }
            public override Color StatusStripGradientBegin { get { return background; } }
            public override Color StatusStripGradientEnd { get { return background; } }
            /// <summary>
            /// Hover and selection use a light grey (220); pressed buttons use a darker grey (200).
            /// </summary>
            public override Color ButtonSelectedHighlight { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color ButtonSelectedGradientBegin { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color ButtonSelectedGradientMiddle { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color ButtonSelectedGradientEnd { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color ButtonPressedGradientBegin { get { return Color.FromArgb(255, 200, 200, 200); } }
            public override Color ButtonPressedGradientMiddle { get { return Color.FromArgb(255, 200, 200, 200); } }
            public override Color ButtonPressedGradientEnd { get { return Color.FromArgb(255, 200, 200, 200); } }
            public override Color MenuItemSelected { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color MenuItemSelectedGradientBegin { get { return Color.FromArgb(255, 220, 220, 220); } }
            public override Color MenuItemSelectedGradientEnd { get { return Color.FromArgb(255, 220, 220, 220); } }
            /// <summary>
            /// The menu item border is a darker grey (160), so the selected item is outlined.
            /// </summary>
            public override Color MenuItemBorder { get { return Color.FromArgb(255, 160, 160, 160); } }
            /// <summary>
            /// The image margin of drop-down menus is plain white.
            /// </summary>
            public override Color ImageMarginGradientBegin { get { return Color.White; } }
            public override Color ImageMarginGradientMiddle { get { return Color.White; } }
            public override Color ImageMarginGradientEnd { get { return Color.White; } }
        }
    }
}
