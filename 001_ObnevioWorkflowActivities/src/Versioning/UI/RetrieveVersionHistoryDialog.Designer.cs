namespace Obnevio.Workflow.Activities.Versioning.UI
{
  partial class RetrieveVersionHistoryDialog
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetrieveVersionHistoryDialog));
      this.uxFlowPanel = new Obnevio.UI.FlowPanel();
      this.uxDescriptiveVersionsLabel = new System.Windows.Forms.Label();
      this.uxVersionsToGet = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
      this.uxOnlyRetrieveCheckbox = new System.Windows.Forms.CheckBox();
      this.uxColumnsLabel = new System.Windows.Forms.Label();
      this.uxItems = new System.Windows.Forms.CheckedListBox();
      this.uxCheckAll = new System.Windows.Forms.CheckBox();
      this.uxHelp = new System.Windows.Forms.Button();
      this.uxOK = new System.Windows.Forms.Button();
      this.uxCancel = new System.Windows.Forms.Button();
      this.uxClearItems = new Obnevio.UI.LfLinkLabel();
      this.uxFlowPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxFlowPanel
      // 
      resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
      this.uxFlowPanel.ArrangeByTabOrder = true;
      this.uxFlowPanel.Controls.Add(this.uxDescriptiveVersionsLabel);
      this.uxFlowPanel.Controls.Add(this.uxVersionsToGet);
      this.uxFlowPanel.Controls.Add(this.uxOnlyRetrieveCheckbox);
      this.uxFlowPanel.Name = "uxFlowPanel";
      this.uxFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.SpaceEvenly;
      // 
      // uxDescriptiveVersionsLabel
      // 
      resources.ApplyResources(this.uxDescriptiveVersionsLabel, "uxDescriptiveVersionsLabel");
      this.uxDescriptiveVersionsLabel.Name = "uxDescriptiveVersionsLabel";
      // 
      // uxVersionsToGet
      // 
      resources.ApplyResources(this.uxVersionsToGet, "uxVersionsToGet");
      ((Obnevio.UI.FlowPanel)(this.uxVersionsToGet)).ArrangeByTabOrder = true;
      this.uxVersionsToGet.BackColor = System.Drawing.Color.Transparent;
      this.uxVersionsToGet.DisplayFormat = null;
      this.uxVersionsToGet.IsValidationWarning = false;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxVersionsToGet)).LoadChildrentActivityTokens = false;
      this.uxVersionsToGet.Name = "uxVersionsToGet";
      this.uxVersionsToGet.ReplaceBlankWithMinimum = false;
      this.uxVersionsToGet.ReplaceNonTokenValues = true;
      ((Obnevio.UI.FlowPanel)(this.uxVersionsToGet)).ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Width | Obnevio.UI.FlowPanel.AutoResize.SpaceEvenly)));
      this.uxVersionsToGet.ShowTokenDialogItem = true;
      this.uxVersionsToGet.SupportsGoToDefinition = false;
      this.uxVersionsToGet.SupportsTokenEditor = true;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxVersionsToGet)).TokenMenuModifier = null;
      this.uxVersionsToGet.ValidationError = "";
      this.uxVersionsToGet.ValidationErrors = null;
      this.uxVersionsToGet.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
      // 
      // uxOnlyRetrieveCheckbox
      // 
      resources.ApplyResources(this.uxOnlyRetrieveCheckbox, "uxOnlyRetrieveCheckbox");
      this.uxOnlyRetrieveCheckbox.Checked = true;
      this.uxOnlyRetrieveCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.uxOnlyRetrieveCheckbox.Name = "uxOnlyRetrieveCheckbox";
      this.uxOnlyRetrieveCheckbox.UseVisualStyleBackColor = true;
      this.uxOnlyRetrieveCheckbox.CheckedChanged += new System.EventHandler(this.uxOnlyRetrieveCheckbox_CheckedChanged);
      // 
      // uxColumnsLabel
      // 
      resources.ApplyResources(this.uxColumnsLabel, "uxColumnsLabel");
      this.uxColumnsLabel.Name = "uxColumnsLabel";
      // 
      // uxItems
      // 
      resources.ApplyResources(this.uxItems, "uxItems");
      this.uxItems.CheckOnClick = true;
      this.uxItems.FormattingEnabled = true;
      this.uxItems.Name = "uxItems";
      this.uxItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.uxItems_ItemCheck);
      // 
      // uxCheckAll
      // 
      resources.ApplyResources(this.uxCheckAll, "uxCheckAll");
      this.uxCheckAll.Name = "uxCheckAll";
      this.uxCheckAll.UseVisualStyleBackColor = true;
      this.uxCheckAll.CheckedChanged += new System.EventHandler(this.uxCheckAll_CheckedChanged);
      // 
      // uxHelp
      // 
      resources.ApplyResources(this.uxHelp, "uxHelp");
      this.uxHelp.Name = "uxHelp";
      this.uxHelp.UseVisualStyleBackColor = true;
      // 
      // uxOK
      // 
      resources.ApplyResources(this.uxOK, "uxOK");
      this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.uxOK.Name = "uxOK";
      this.uxOK.UseVisualStyleBackColor = true;
      // 
      // uxCancel
      // 
      resources.ApplyResources(this.uxCancel, "uxCancel");
      this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.uxCancel.Name = "uxCancel";
      this.uxCancel.UseVisualStyleBackColor = true;
      // 
      // uxClearItems
      // 
      resources.ApplyResources(this.uxClearItems, "uxClearItems");
      this.uxClearItems.Cursor = System.Windows.Forms.Cursors.Hand;
      this.uxClearItems.LookStupidLikeStandardLinkLabel = true;
      this.uxClearItems.Name = "uxClearItems";
      this.uxClearItems.TabStop = true;
      this.uxClearItems.UseSystemPainting = true;
      this.uxClearItems.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleClearItemsLinkClicked);
      // 
      // RetrieveVersionHistoryDialog
      // 
      this.AcceptButton = this.uxOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.uxCancel;
      this.Controls.Add(this.uxHelp);
      this.Controls.Add(this.uxOK);
      this.Controls.Add(this.uxCancel);
      this.Controls.Add(this.uxClearItems);
      this.Controls.Add(this.uxCheckAll);
      this.Controls.Add(this.uxItems);
      this.Controls.Add(this.uxColumnsLabel);
      this.Controls.Add(this.uxFlowPanel);
      this.HelpButton = this.uxHelp;
      this.HelpTopic = "Resources/Activities/RetrieveVersionHistory";
      this.Name = "RetrieveVersionHistoryDialog";
      this.uxFlowPanel.ResumeLayout(false);
      this.uxFlowPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Obnevio.UI.FlowPanel uxFlowPanel;
    private System.Windows.Forms.Label uxDescriptiveVersionsLabel;
    private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxVersionsToGet;
    private System.Windows.Forms.CheckBox uxOnlyRetrieveCheckbox;
    private System.Windows.Forms.Label uxColumnsLabel;
    private System.Windows.Forms.CheckedListBox uxItems;
    private System.Windows.Forms.CheckBox uxCheckAll;
    private System.Windows.Forms.Button uxHelp;
    private System.Windows.Forms.Button uxOK;
    private System.Windows.Forms.Button uxCancel;
    private Obnevio.UI.LfLinkLabel uxClearItems;
  }
}
