using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    /// <summary>
    /// The reason of a hold: a token box, and a button beside it that lists the holds of the
    /// activity's repository (<see cref="HoldSelectionDialog"/>) and puts the one chosen into the box.
    /// </summary>
    public class HoldReasonPicker : FlowPanel
    {
        private readonly TokenTextboxWithMenu uxReason = new TokenTextboxWithMenu();
        private readonly Button uxBrowse = new Button();
        private Dictionary<string, string> holds = new Dictionary<string, string>();

        public HoldReasonPicker()
        {
            this.uxReason.Margin = new Padding(0);
            this.uxReason.ValueChanged += (s, e) => this.ValueChanged?.Invoke(this, EventArgs.Empty);
            this.uxBrowse.Text = "...";
            this.uxBrowse.Size = new System.Drawing.Size(24, 20);
            this.uxBrowse.Margin = new Padding(2, 0, 0, 0);
            this.uxBrowse.Click += this.Browse_Click;
            this.Controls.Add(this.uxReason);
            this.Controls.Add(this.uxBrowse);
            this.ResizeControlsToFitHorizontally = AutoResize.First;
        }

        /// <summary>Raised when the reason changes.</summary>
        public event EventHandler ValueChanged;

        /// <summary>The box that holds the reason (text and tokens).</summary>
        [Browsable(false)]
        public TokenTextboxWithMenu HoldReasonTextBox
        {
            get { return this.uxReason; }
        }

        [Browsable(false)]
        public string Reason
        {
            get { return this.uxReason.Value; }
            set { this.uxReason.Value = value; }
        }

        /// <summary>The repository's holds as the last listing gave them: reason and expected end date (a short date).</summary>
        [Browsable(false)]
        public Dictionary<string, string> Holds
        {
            get { return this.holds; }
        }

        /// <summary>The context of the property edited; its instance (an activity with a connection profile) names the repository.</summary>
        [Browsable(false)]
        public ITypeDescriptorContext Context { get; set; }

        private void Browse_Click(object sender, EventArgs e)
        {
            IConnectionProfile profile = this.Context == null ? null : this.Context.Instance as IConnectionProfile;
            if (profile == null || profile.ConnectionProfile == null)
                return;
            try
            {
                using (HoldSelectionDialog dialog = new HoldSelectionDialog(profile, this.Reason))
                {
                    DialogResult result = dialog.ShowDialog(this.FindForm());
                    this.holds = dialog.Holds;
                    if (result == DialogResult.OK)
                        this.Reason = dialog.SelectedItem.Key;
                }
            }
            catch (Exception ex)
            {
                Project.BaseProject.ShowErrorMessage(ex, false);
            }
        }
    }
}
