/*
 * Edit-panel control for where moved pages go: three radio buttons choose before the first page,
 * after the last page or after a given page, and a token-aware spin box holds the page number.
 * Load copies the bound MovePageLocationOptions into the controls, and Save builds a new options
 * object from them and assigns it to Value. Radio and spin changes call Save, while the isLoading
 * flag keeps the control updates made by Load from saving back. The page box is enabled only for
 * the after-a-page choice, and its token list follows the edited activity.
 */
namespace Obnevio.Workflow.Activities.MovePage.UI
{
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class MovePageLocationEditControl : Obnevio.UI.EditPanel.EditPanelControlBase
    {
        /// <summary>
        /// Set while Load runs so the change events it triggers do not call Save on a half-updated
        /// set of controls.
        /// </summary>
        private bool isLoading;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton uxBeforeFirstPage;
        private System.Windows.Forms.RadioButton uxAfterLastPage;
        private System.Windows.Forms.RadioButton uxAfterCertainPage;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxPageNumber;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels;

        public MovePageLocationEditControl()
            : base()
        {
            this.InitializeComponent();
            this.uxPageNumber.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.HandlePageNumberValueChanged);
        }

        public override void Load()
        {
            base.Load();
            this.isLoading = true;
            // Any location other than Prepend or Append, such as Insert, selects the
            // after-a-certain-page button.
            switch (((MovePageLocationOptions)this.Value).PageLocation)
            {
                case MovePageLocation.Prepend:
                    {
                        this.uxBeforeFirstPage.Checked = true;
                        break;
                    }

                case MovePageLocation.Append:
                    {
                        this.uxAfterLastPage.Checked = true;
                        break;
                    }

                default:
                    {
                        this.uxAfterCertainPage.Checked = true;
                        break;
                    }
            }

            // The index is loaded whichever button is chosen, and Save always writes it back, so
            // it survives switching away from and back to the insert option.
            this.uxPageNumber.Value = ((MovePageLocationOptions)this.Value).PageInsertIndex;
            this.isLoading = false;
        }

        public override void Save()
        {
            base.Save();
            if (!isLoading)
            {
                // A fresh options object is built on each save rather than editing the bound one;
                // the radio buttons are exclusive, so at most one of the three branches sets
                // PageLocation.
                var options = new MovePageLocationOptions();
                if (this.uxBeforeFirstPage.Checked)
                {
                    options.PageLocation = MovePageLocation.Prepend;
                }

                if (this.uxAfterLastPage.Checked)
                {
                    options.PageLocation = MovePageLocation.Append;
                }

                if (this.uxAfterCertainPage.Checked)
                {
                    options.PageLocation = MovePageLocation.Insert;
                }

                options.PageInsertIndex = this.uxPageNumber.Value;
                this.Value = options;
            }
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxBeforeFirstPage.Enabled = !this.ReadOnly;
            this.uxAfterLastPage.Enabled = !this.ReadOnly;
            this.uxAfterCertainPage.Enabled = !this.ReadOnly;
            this.uxPageNumber.ReadOnly = this.ReadOnly;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            this.uxPageNumber.ClearProxyTokens();
            // Old tokens are cleared first; new ones are offered only when the context instance is
            // an activity proxy, and reparsing makes the box re-read its text against the current
            // list.
            if (this.Context != null
                && this.Context.Instance is Obnevio.Workflow.ComponentModel.IActivityProxyEx)
            {
                this.uxPageNumber.SetProxyTokens((Obnevio.Workflow.ComponentModel.IActivityProxyEx)this.Context.Instance, TokenMetaTypeUtil.NumberMetaTypes, TokenMetaTypes.Date);
            }

            this.uxPageNumber.TextBox.ReparseTokens();
        }

        private void HandlePageNumberValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            this.Save();
        }

        private void uxBeforeFirstPage_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.uxBeforeFirstPage.Checked)
            {
                this.Save();
            }
        }

        private void uxAfterLastPage_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.uxAfterLastPage.Checked)
            {
                this.Save();
            }
        }

        private void uxAfterCertainPage_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.uxAfterCertainPage.Checked)
            {
                this.Save();
            }

            // Runs on both check and uncheck, so the page box is enabled exactly while the insert
            // option is selected; only the newly checked button saves, which avoids a second save
            // from the button being cleared.
            this.uxPageNumber.Enabled = this.uxAfterCertainPage.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; uxBeforeFirstPage is checked before its handler is attached, so no save
        /// happens during construction.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MovePageLocationEditControl));
            this.uxBeforeFirstPage = new System.Windows.Forms.RadioButton();
            this.uxAfterLastPage = new System.Windows.Forms.RadioButton();
            this.uxAfterCertainPage = new System.Windows.Forms.RadioButton();
            this.uxPageNumber = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxBeforeFirstPage
            // 
            resources.ApplyResources(this.uxBeforeFirstPage, "uxBeforeFirstPage");
            this.uxBeforeFirstPage.Checked = true;
            this.uxBeforeFirstPage.Name = "uxBeforeFirstPage";
            this.uxBeforeFirstPage.TabStop = true;
            this.uxBeforeFirstPage.UseVisualStyleBackColor = true;
            this.uxBeforeFirstPage.CheckedChanged += new System.EventHandler(this.uxBeforeFirstPage_CheckedChanged);
            // 
            // uxAfterLastPage
            // 
            resources.ApplyResources(this.uxAfterLastPage, "uxAfterLastPage");
            this.uxAfterLastPage.Name = "uxAfterLastPage";
            this.uxAfterLastPage.UseVisualStyleBackColor = true;
            this.uxAfterLastPage.CheckedChanged += new System.EventHandler(this.uxAfterLastPage_CheckedChanged);
            // 
            // uxAfterCertainPage
            // 
            resources.ApplyResources(this.uxAfterCertainPage, "uxAfterCertainPage");
            this.uxAfterCertainPage.Name = "uxAfterCertainPage";
            this.uxAfterCertainPage.UseVisualStyleBackColor = true;
            this.uxAfterCertainPage.CheckedChanged += new System.EventHandler(this.uxAfterCertainPage_CheckedChanged);
            // 
            // uxPageNumber
            // 
            resources.ApplyResources(this.uxPageNumber, "uxPageNumber");
            this.uxPageNumber.ArrangeByTabOrder = true;
            this.uxPageNumber.BackColor = System.Drawing.Color.Transparent;
            this.uxPageNumber.DisplayFormat = null;
            this.uxPageNumber.IsValidationWarning = false;
            this.uxPageNumber.LoadChildrentActivityTokens = false;
            this.uxPageNumber.Name = "uxPageNumber";
            this.uxPageNumber.ReplaceBlankWithMinimum = false;
            this.uxPageNumber.ReplaceNonTokenValues = true;
            this.uxPageNumber.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ResizeAll;
            this.uxPageNumber.ShowTokenButton = false;
            this.uxPageNumber.ShowTokenDialogItem = true;
            this.uxPageNumber.SupportsGoToDefinition = false;
            this.uxPageNumber.SupportsTokenEditor = true;
            this.uxPageNumber.TokenMenuModifier = null;
            this.uxPageNumber.ValidationError = "";
            this.uxPageNumber.ValidationErrors = null;
            this.uxPageNumber.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control3 = this.uxPageNumber;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxPageNumber);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxBeforeFirstPage);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxAfterLastPage);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxAfterCertainPage);
            this.uxFlowPanelWithLabels.Label1 = this.uxBeforeFirstPage;
            this.uxFlowPanelWithLabels.Label2 = this.uxAfterLastPage;
            this.uxFlowPanelWithLabels.Label3 = this.uxAfterCertainPage;
            this.uxFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // MovePageLocationEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.Name = "MovePageLocationEditControl";
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
