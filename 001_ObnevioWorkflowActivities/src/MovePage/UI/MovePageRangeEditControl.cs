/*
 * Edit-panel control for which pages to move, bound to a plain string: an empty string means all
 * pages, and any other text is a page range expression typed in a token text box. A single space,
 * BlankPageRange, marks that specific pages were chosen but no expression entered yet, so that
 * choice survives a reload. Load maps the string onto the radio buttons and box under the
 * isLoading guard. Save maps them back whenever the radio choice or the box text changes.
 */
namespace Obnevio.Workflow.Activities.MovePage.UI
{
    using Obnevio.ComponentModel;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class MovePageRangeEditControl : Obnevio.UI.EditPanel.EditPanelControlBase, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        /// <summary>
        /// Without this marker an empty expression would be stored as an empty string and reload as
        /// All pages; choosing Pages with an empty box saves " ", and Load then shows Pages with a
        /// blank box.
        /// </summary>
        private const string BlankPageRange = " ";
        private bool isLoading;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton uxAllPages;
        private System.Windows.Forms.RadioButton uxPages;
        private Obnevio.UI.AutoSizingLabel uxPageRangeDescription;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxExpressionTokenBox;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels;

        public MovePageRangeEditControl()
            : base()
        {
            this.InitializeComponent();
            // The All pages handler is attached after InitializeComponent checks that button, so
            // the enabled state is synced here once.
            this.uxExpressionTokenBox.Enabled = this.uxPages.Checked;
            this.uxPageRangeDescription.Enabled = this.uxPages.Checked;
            this.uxExpressionTokenBox.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.HandleExpressionTokenBoxValueChanged);
        }

        /// <summary>
        /// This is to intercept the serialization of the proxy and change default string value to empty string
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(string); }
        }

        public override void Load()
        {
            this.isLoading = true;
            // Relies on the bound value being a string, which ExpectedValueType declares.
            string rangeString = (string)this.Value;
            if (string.IsNullOrEmpty(rangeString))
            {
                this.uxAllPages.Checked = true;
                this.uxExpressionTokenBox.Value = string.Empty;
            }
            else
            {
                this.uxPages.Checked = true;

                if (rangeString == " ")
                {
                    this.uxExpressionTokenBox.Value = string.Empty;
                }
                else
                {
                    this.uxExpressionTokenBox.Value = rangeString;
                }
            }

            this.isLoading = false;
        }

        public override void Save()
        {
            if (!isLoading)
            {
                if (this.uxAllPages.Checked)
                {
                    this.Value = string.Empty;
                }
                else
                {
                    if (string.IsNullOrEmpty(this.uxExpressionTokenBox.Value))
                    {
                        this.Value = BlankPageRange;
                    }
                    else
                    {
                        this.Value = this.uxExpressionTokenBox.Value;
                    }
                }
            }
        }

        public override int GetHeight(int proposedWidth)
        {
            // Height is the description label's top plus the height it needs when wrapped to the
            // proposed width less its left margin; with top 40, width 300 and margin 3, the label
            // is measured at 297.
            return (this.uxPageRangeDescription.Top + this.uxPageRangeDescription.GetHeight(proposedWidth - this.uxPageRangeDescription.Margin.Left));
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            // Tokens from a previous context are cleared before the current activity proxy's
            // tokens are offered, and reparsing re-reads the existing text against them.
            this.uxExpressionTokenBox.ClearProxyTokens();
            if (this.Context != null
                && this.Context.Instance is Obnevio.Workflow.ComponentModel.IActivityProxyEx)
            {
                this.uxExpressionTokenBox.SetProxyTokens((Obnevio.Workflow.ComponentModel.IActivityProxyEx)this.Context.Instance, TokenMetaTypeUtil.NumberMetaTypes, TokenMetaTypes.Date);
            }

            this.uxExpressionTokenBox.TextBox.ReparseTokens();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            Load();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxAllPages.Enabled = !ReadOnly;
            this.uxPages.Enabled = !ReadOnly;
            this.uxExpressionTokenBox.ReadOnly = ReadOnly;
        }

        private void HandleAllPagesCheckedChanged(object sender, EventArgs e)
        {
            // Only uxAllPages is wired to this handler; the two buttons are exclusive, so
            // switching either way changes its state, and one handler updates the enabled controls
            // and saves.
            this.uxExpressionTokenBox.Enabled = this.uxPages.Checked;
            this.uxPageRangeDescription.Enabled = this.uxPages.Checked;
            this.Save();
        }

        private void HandleExpressionTokenBoxValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MovePageRangeEditControl));
            this.uxAllPages = new System.Windows.Forms.RadioButton();
            this.uxPages = new System.Windows.Forms.RadioButton();
            this.uxPageRangeDescription = new Obnevio.UI.AutoSizingLabel();
            this.uxExpressionTokenBox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxAllPages
            // 
            resources.ApplyResources(this.uxAllPages, "uxAllPages");
            this.uxAllPages.Checked = true;
            this.uxAllPages.Name = "uxAllPages";
            this.uxAllPages.TabStop = true;
            this.uxAllPages.UseVisualStyleBackColor = true;
            this.uxAllPages.CheckedChanged += new System.EventHandler(this.HandleAllPagesCheckedChanged);
            // 
            // uxPages
            // 
            resources.ApplyResources(this.uxPages, "uxPages");
            this.uxPages.Name = "uxPages";
            this.uxPages.UseVisualStyleBackColor = true;
            // 
            // uxPageRangeDescription
            // 
            resources.ApplyResources(this.uxPageRangeDescription, "uxPageRangeDescription");
            this.uxPageRangeDescription.Name = "uxPageRangeDescription";
            // 
            // uxExpressionTokenBox
            // 
            resources.ApplyResources(this.uxExpressionTokenBox, "uxExpressionTokenBox");
            this.uxExpressionTokenBox.BackColor = System.Drawing.Color.Transparent;
            this.uxExpressionTokenBox.CacheTokensForTextBox = false;
            this.uxExpressionTokenBox.Name = "uxExpressionTokenBox";
            this.uxExpressionTokenBox.RightToLeftLayout = false;
            this.uxExpressionTokenBox.ShowTokenButton = false;
            this.uxExpressionTokenBox.ShowTokenDialogItem = true;
            this.uxExpressionTokenBox.SupportsGoToDefinition = false;
            this.uxExpressionTokenBox.SupportsTokenEditor = true;
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control2 = this.uxExpressionTokenBox;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxExpressionTokenBox);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxAllPages);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxPages);
            this.uxFlowPanelWithLabels.Label1 = this.uxAllPages;
            this.uxFlowPanelWithLabels.Label2 = this.uxPages;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // MovePageRangeEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.Controls.Add(this.uxPageRangeDescription);
            this.Name = "MovePageRangeEditControl";
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
