/*
 * Lets the user edit three canvas settings held in WFSettings.Current: the default description
 * width, the full screen properties pane and grouping properties by category. OnCancelChanges
 * copies the settings into the controls and OnApplyChanges writes them back. Every control change
 * goes through Changed, which marks the page dirty except while the controls are being filled.
 * OnBeforeShow refills them only when no edits are pending.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.Options
{
    /// <summary>
    /// The options page of the workflow canvas (the full screen view's F10 opens it): the canvas
    /// settings that no other page edits. No file holds the page; its settings are those WFSettings
    /// has for the canvas and its properties pane.
    /// </summary>
    public class CanvasOptions : OptionsPageBase
    {
        /// <summary>
        /// The Maximum of int.MaxValue keeps the value within the int cast in OnApplyChanges; the
        /// width steps by 50.
        /// </summary>
        private readonly NumericUpDown uxDescriptionWidth = new NumericUpDown { Minimum = 50, Maximum = int.MaxValue, Increment = 50 };
        private readonly CheckBox uxShowPropertiesInFullScreen = new CheckBox { Text = "Show the properties pane in full screen", AutoSize = true };
        private readonly CheckBox uxCategorizeProperties = new CheckBox { Text = "Show the properties by category", AutoSize = true };

        public CanvasOptions()
        {
            this.Text = "Canvas";
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.Add(new Label { Text = "Default description width:", AutoSize = true });
            panel.Controls.AddRange(new Control[] { this.uxDescriptionWidth, this.uxShowPropertiesInFullScreen, this.uxCategorizeProperties });
            this.Controls.Add(panel);
            this.uxDescriptionWidth.ValueChanged += (s, e) => this.Changed();
            this.uxShowPropertiesInFullScreen.CheckedChanged += (s, e) => this.Changed();
            this.uxCategorizeProperties.CheckedChanged += (s, e) => this.Changed();
        }

        protected override void OnBeforeShow()
        {
            // Pending edits survive hiding and showing the page again; otherwise the controls are
            // refilled to show the current settings.
            if (!this.IsDirty)
                this.OnCancelChanges();
            base.OnBeforeShow();
        }

        /// <summary>Whether the controls are being filled from the settings (which changes nothing).</summary>
        private bool loading;

        private void Changed()
        {
            if (!this.loading)
                this.SetDirty();
        }

        protected override void OnCancelChanges()
        {
            // Setting Value and Checked can raise the change events, and without this flag they
            // would mark the page dirty.
            this.loading = true;
            // NumericUpDown throws on a Value below its Minimum, so a smaller stored width is
            // raised to 50; a stored 0 shows as 50 and is saved as 50 on apply.
            this.uxDescriptionWidth.Value = Math.Max(this.uxDescriptionWidth.Minimum, WFSettings.Current.DefaultMaxDescriptionSummaryWidth);
            this.uxShowPropertiesInFullScreen.Checked = WFSettings.Current.ShowPropertiesInFullScreen;
            this.uxCategorizeProperties.Checked = WFSettings.Current.CategorizePropertiesInPropertiesPane;
            this.loading = false;
            base.OnCancelChanges();
        }

        protected override void OnApplyChanges()
        {
            WFSettings.Current.DefaultMaxDescriptionSummaryWidth = (int)this.uxDescriptionWidth.Value;
            WFSettings.Current.ShowPropertiesInFullScreen = this.uxShowPropertiesInFullScreen.Checked;
            WFSettings.Current.CategorizePropertiesInPropertiesPane = this.uxCategorizeProperties.Checked;
            base.OnApplyChanges();
        }
    }
}
