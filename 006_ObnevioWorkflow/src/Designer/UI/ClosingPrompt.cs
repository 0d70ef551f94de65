/*
 * A closing prompt offers to publish, save or discard a workflow document, or to cancel the close.
 * Each assignment of Document re-enables or disables Publish and rewrites the message, and each
 * change in the message's height resizes the dialog to fit. Publish and Save both end with
 * DialogResult.Yes, so callers read ShouldPublish to tell them apart; Discard gives No and Cancel
 * gives Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.Designer.UI
{
    public partial class ClosingPrompt : Form
    {
        bool shouldPublish;
        IWorkflowUIDocument document;

        public ClosingPrompt()
        {
            InitializeComponent();

            // Hooked before the second constructor assigns Document, so the first message text
            // already resizes the dialog.
            uxMessage.HeightChanged += uxMessage_HeightChanged;
            // The Icon is disposed at once; the bitmap made from it stays on uxIcon until Dispose.
            using (Icon i = new Icon(Resources.Warning, 32, 32))
            {
                uxIcon.Image = i.ToBitmap();
            }
        }

        /// <summary>
        /// Instantiate a prompt dialog using the document name.
        /// </summary>
        /// <param name="document">The document that is being chosen to save, ignore, or cancel.</param>
        public ClosingPrompt(IWorkflowUIDocument document)
            : this()
        {
            this.Document = document;
        }

        public IWorkflowUIDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
                // Keeps the Publish button and the message in step with whichever document was
                // last assigned.
                this.UpdateButtons();
            }
        }

        public bool ShouldPublish
        {
            get { return shouldPublish; }
            set { shouldPublish = value; }
        }

        void uxMessage_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // Lowest content edge, e.g. icon 40+3=43 and message 70+3=73 gives 73; adding the
            // strip from uxSave.Top to the bottom (150-110=40) plus margin 3 gives 116.
            int height = Math.Max(uxIcon.Bottom + uxIcon.Margin.Bottom, uxMessage.Bottom + uxMessage.Margin.Bottom);
            height += (this.ClientSize.Height - uxSave.Top) + uxSave.Margin.Top;
            this.ClientSize = new Size(this.ClientSize.Width, height);
        }

        void uxPublish_Click(object sender, EventArgs e)
        {
            this.ShouldPublish = true;
            // Same result as Save; only ShouldPublish differs.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Set the dialog result so that the designer knows to save the document,
        /// </summary>
        void uxSave_Click(object sender, EventArgs e)
        {
            this.ShouldPublish = false;
            // Reset explicitly so a value set by a caller beforehand does not turn this into a
            // publish.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Set the dialog result so that the designer knows to not save the document.
        /// </summary>
        void uxIgnore_Click(object sender, EventArgs e)
        {
            // ShouldPublish is left as it was.
            this.DialogResult = DialogResult.No;
            this.Close();
        }

        /// <summary>
        /// Set the dialog result so that the designer knows to cancel the closing event.
        /// </summary>
        void uxCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void UpdateButtons()
        {
            // Short-circuiting stops CanPublish from being reached when the document or its
            // workflow is null.
            uxPublish.Enabled = this.Document != null && this.Document.Workflow != null && this.Document.Workflow.CanPublish();

            if (this.Document != null && this.Document.Workflow != null)
            {
                String name = this.Document.Workflow.RootActivity.DisplayName;
                // Checked in this order, so an unsaved, never-published document gets the New text
                // even if Recovered is also true.
                if (this.Document.FilePath == null && !this.Document.HasBeenPublished)
                {
                    uxMessage.Text = String.Format(Resources.ClosingPrompt_New, name);
                }
                else if (this.Document.Recovered)
                {
                    uxMessage.Text = String.Format(Resources.ClosingPrompt_Recovered, name);
                }
                else
                {
                    uxMessage.Text = String.Format(Resources.ClosingPrompt_Changed, name);
                }
            }
            else
            {
                this.uxMessage.Text = String.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Frees the bitmap made in the constructor and clears it before the PictureBox itself
            // is disposed.
            if (uxIcon != null)
            {
                if (uxIcon.Image != null)
                {
                    uxIcon.Image.Dispose();
                    uxIcon.Image = null;
                }
                uxIcon.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
