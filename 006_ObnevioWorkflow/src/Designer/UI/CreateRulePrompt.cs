using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// A form to ask the user if they would like to create rules for a business process
    /// </summary>
    public partial class CreateRulePrompt : Form
    {
        private bool hasInputParams;

        /// <summary>
        /// Create a new prompt.
        /// </summary>
        public CreateRulePrompt()
        {
            InitializeComponent();

            using (Icon i = new Icon(Resources.MessageBoxQuestion, 32, 32))
            {
                uxIcon.Image = i.ToBitmap();
            }
        }

        public CreateRulePrompt(string workflowName)
            : this()
        {
            // The resource text is used as a format string, and {0} receives the workflow name.
            // Any other braces in that text must follow String.Format rules.
            uxInstructions.Text = String.Format(uxInstructions.Text, workflowName);
        }

        /// <summary>
        /// Gets or sets if the user has chosen to create a condition.
        /// </summary>
        public bool CreateCondition { get; set; }

        /// <summary>
        /// Gets or sets if the business process has any input paramters
        /// </summary>
        public bool HasInputParameters
        {
            get { return hasInputParams; }
            set { hasInputParams = value; }
        }

        /// <summary>
        /// Gets or sets if the user has chosen to create a schedule.
        /// </summary>
        public bool CreateSchedule { get; set; }

        /// <summary>
        /// Gets or sets if the prompt should be displayed in the future.
        /// </summary>
        public bool ShowAgain
        {
            // ShowAgain is the inverse of the "do not show" check box. Nothing is stored here.
            get { return !uxDoNotShow.Checked; }
            set { uxDoNotShow.Checked = !value; }
        }

        void uxCreateCondition_Click(object sender, EventArgs e)
        {
            // Both create buttons return Yes. CreateCondition or CreateSchedule says which one was
            // chosen. Neither flag is ever reset to false here.
            this.DialogResult = DialogResult.Yes;
            this.CreateCondition = true;
            this.Close();
        }

        void uxCreateSchedule_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
            this.CreateSchedule = true;
            this.Close();
        }

        void uxNo_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
            this.Close();
        }

        void uxDoNotShow_CheckedChanged(object sender, EventArgs e)
        {
            // While "do not show" is checked, only declining remains possible, so the choice to
            // stop prompting cannot be combined with creating a rule.
            uxCreateCondition.Enabled = !uxDoNotShow.Checked;
            uxCreateSchedule.Enabled = !uxDoNotShow.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // Frees the bitmap built in the constructor when disposing is true.
            if (disposing && uxIcon != null)
            {
                if (uxIcon.Image != null)
                {
                    uxIcon.Image.Dispose();
                    uxIcon.Image = null;
                }
                uxIcon.Dispose();
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
