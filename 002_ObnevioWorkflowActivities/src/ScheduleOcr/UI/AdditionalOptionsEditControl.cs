/*
 * Edits an AdditionalOcrOptions value inside a rich-text control. The control shows a bold blue
 * header and a regular black summary of the options, and opens a modal dialog to change them.
 * InitializeWriter registers the color and font keys, which WriteValueText later looks up by name.
 * The summary text comes from SummaryGenerationUtil, using the activity proxy taken from the
 * designer context. ShowEditor stores a new value only when the dialog returns OK and the options
 * differ.
 */
using System;
using System.Windows.Forms;
using System.Workflow.ComponentModel;


using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Drawing;
using static Obnevio.Workflow.Summaries;

namespace Obnevio.Workflow.Activities.ScheduleOcr.UI
{
    public partial class AdditionalOptionsEditControl : Obnevio.Workflow.UI.RichTextBoxEditControl
    {
        /// <summary>
        /// InitializeWriter registers fonts and colors under these keys, and WriteValueText must
        /// use the same strings to look them up.
        /// </summary>
        private const string HeaderFontKey = "HeaderFontKey";
        private const string ItemFontKey = "ItemFontKey";
        private const string ListNameColorKey = "ListName";
        private const string NormalColorKey = "ItemColor";

        public AdditionalOptionsEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when there is no context or its instance is not an IActivityProxyEx, and
        /// that null is passed on to the summary helper and the dialog.
        /// </summary>
        private IActivityProxyEx ContextActivity
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                {
                    return this.Context.Instance as IActivityProxyEx;
                }
                return null;
            }
        }

        protected override void InitializeWriter(Obnevio.RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetColor(AdditionalOptionsEditControl.ListNameColorKey, Color.Blue);
            writer.SetColor(AdditionalOptionsEditControl.NormalColorKey, Color.Black);
            writer.SetFont(AdditionalOptionsEditControl.HeaderFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
            writer.SetFont(AdditionalOptionsEditControl.ItemFontKey, new Font(this.TextBox.Font, FontStyle.Regular));
        }
        
        /// <summary>
        /// Sets showBlankValueMessage to false after the base call, so the blank-value message is
        /// never shown, even if the summary is empty.
        /// </summary>
        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);

            AdditionalOcrOptions options = (AdditionalOcrOptions) this.Value;

            writer.Add(Summaries.Ocr_ImageCleanupOptionsSummary, AdditionalOptionsEditControl.ListNameColorKey, AdditionalOptionsEditControl.HeaderFontKey);

            writer.AddLineBreak().AddLineBreak();
            string imageCleanupRuleSummary = SummaryGenerationUtil.GetSummary(ContextActivity, "AdditionalOcrOptions");
            writer.Add(imageCleanupRuleSummary, AdditionalOptionsEditControl.NormalColorKey, AdditionalOptionsEditControl.ItemFontKey);

            showBlankValueMessage = false;
        }

        protected override void ShowEditor()
        {
            // Shows a wait cursor while the dialog is built and filled.
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();
            try
            {
                using (AdditionalOcrOptionsDialog dialog = new AdditionalOcrOptionsDialog(this.ContextActivity))
                {
                    AdditionalOcrOptions options = (AdditionalOcrOptions) this.Value;

                    dialog.SetOptions(options);
                    
                    dialog.ReadOnly = this.ReadOnly;

                    if (Obnevio.WindowsFormsExtensions.ShowDialogRtl(dialog, this) == DialogResult.OK)
                    {
                        AdditionalOcrOptions modifiedOptions = dialog.GetOptions();

                        // Value is assigned only when Equals reports a difference, so pressing OK
                        // without changes keeps the existing value object.
                        if (!modifiedOptions.Equals(options))
                        {
                            this.Value = modifiedOptions;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, filling or showing the dialog appears in a short
                // error dialog instead of propagating.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }
                           
        protected override void OnContextChanged()
        {
            // Refreshes after the base handler, because ContextActivity reads Context each time
            // and should reflect the new context.
            base.OnContextChanged();
            this.RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
        }
    }
}
