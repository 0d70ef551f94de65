namespace Obnevio.Workflow.Activities.Escalation.UI
{
  partial class EscalationRetryEditControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.CheckBox uxEscalate;
    private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxRepeatCount;
    private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxFrequency;
    private Obnevio.UI.LfWhiteComboBox uxFrequencyUnits;
    private System.Windows.Forms.Label uxRepeatLabel2;
    private System.Windows.Forms.Label uxWaitLabel;
    private System.Windows.Forms.CheckBox uxWeekendAware;
    private Obnevio.UI.FlowPanel uxRepeatContainer;
    private System.Windows.Forms.Label uxRepeatLabel;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EscalationRetryEditControl));
      this.uxWaitLabel = new System.Windows.Forms.Label();
      this.uxEscalate = new System.Windows.Forms.CheckBox();
      this.uxRepeatCount = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
      this.uxFrequency = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
      this.uxFrequencyUnits = new Obnevio.UI.LfWhiteComboBox();
      this.uxRepeatLabel2 = new System.Windows.Forms.Label();
      this.uxWeekendAware = new System.Windows.Forms.CheckBox();
      this.uxRepeatLabel = new System.Windows.Forms.Label();
      this.uxRepeatContainer = new Obnevio.UI.FlowPanel();
      this.uxRepeatContainer.SuspendLayout();
      this.SuspendLayout();

      resources.ApplyResources(this.uxWaitLabel, "uxWaitLabel");
      this.uxWaitLabel.AutoEllipsis = true;
      this.uxWaitLabel.Name = "uxWaitLabel";

      resources.ApplyResources(this.uxEscalate, "uxEscalate");
      this.uxEscalate.AutoEllipsis = true;
      this.uxEscalate.Name = "uxEscalate";
      this.uxEscalate.UseVisualStyleBackColor = true;
      this.uxEscalate.CheckedChanged += new System.EventHandler(this.HandleEscalateCheckedChanged);

      resources.ApplyResources(this.uxRepeatCount, "uxRepeatCount");
      this.uxRepeatCount.ArrangeByTabOrder = true;
      this.uxRepeatCount.BackColor = System.Drawing.Color.Transparent;
      this.uxRepeatCount.CacheTokensForTextBox = false;
      this.uxRepeatCount.DisplayFormat = null;
      this.uxRepeatCount.IsValidationWarning = false;
      this.uxRepeatCount.LoadChildrentActivityTokens = false;
      this.uxRepeatCount.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
      this.uxRepeatCount.Name = "uxRepeatCount";
      this.uxRepeatCount.ReplaceBlankWithMinimum = false;
      this.uxRepeatCount.ReplaceNonTokenValues = true;
      this.uxRepeatCount.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Enabled | Obnevio.UI.FlowPanel.AutoResize.Last;
      this.uxRepeatCount.ShowTokenDialogItem = true;
      this.uxRepeatCount.SupportsGoToDefinition = false;
      this.uxRepeatCount.SupportsTokenEditor = true;
      this.uxRepeatCount.TokenMenuModifier = null;
      this.uxRepeatCount.ValidationError = "";
      this.uxRepeatCount.ValidationErrors = null;
      this.uxRepeatCount.WarningTokenColor = System.Drawing.Color.FromArgb(255, 100, 0);

      resources.ApplyResources(this.uxFrequency, "uxFrequency");
      this.uxFrequency.ArrangeByTabOrder = true;
      this.uxFrequency.BackColor = System.Drawing.Color.Transparent;
      this.uxFrequency.CacheTokensForTextBox = false;
      this.uxFrequency.DisplayFormat = null;
      this.uxFrequency.IsValidationWarning = false;
      this.uxFrequency.LoadChildrentActivityTokens = false;
      this.uxFrequency.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.uxFrequency.Name = "uxFrequency";
      this.uxFrequency.ReplaceBlankWithMinimum = false;
      this.uxFrequency.ReplaceNonTokenValues = true;
      this.uxFrequency.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Enabled | Obnevio.UI.FlowPanel.AutoResize.Last;
      this.uxFrequency.ShowTokenDialogItem = true;
      this.uxFrequency.SupportsGoToDefinition = false;
      this.uxFrequency.SupportsTokenEditor = true;
      this.uxFrequency.TokenMenuModifier = null;
      this.uxFrequency.ValidationError = "";
      this.uxFrequency.ValidationErrors = null;
      this.uxFrequency.WarningTokenColor = System.Drawing.Color.FromArgb(255, 100, 0);

      resources.ApplyResources(this.uxFrequencyUnits, "uxFrequencyUnits");
      this.uxFrequencyUnits.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.uxFrequencyUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.uxFrequencyUnits.FormattingEnabled = true;
      this.uxFrequencyUnits.Name = "uxFrequencyUnits";
      this.uxFrequencyUnits.SelectedIndexChanged += new System.EventHandler(this.HandleFrequencyUnitsSelectedIndexChanged);

      resources.ApplyResources(this.uxRepeatLabel2, "uxRepeatLabel2");
      this.uxRepeatLabel2.AutoEllipsis = true;
      this.uxRepeatLabel2.Name = "uxRepeatLabel2";

      resources.ApplyResources(this.uxWeekendAware, "uxWeekendAware");
      this.uxWeekendAware.AutoEllipsis = true;
      this.uxWeekendAware.Name = "uxWeekendAware";
      this.uxWeekendAware.UseVisualStyleBackColor = true;
      this.uxWeekendAware.CheckedChanged += new System.EventHandler(this.HandleWeekendAwareCheckedChanged);

      this.uxRepeatLabel.AutoEllipsis = true;
      resources.ApplyResources(this.uxRepeatLabel, "uxRepeatLabel");
      this.uxRepeatLabel.Name = "uxRepeatLabel";

      resources.ApplyResources(this.uxRepeatContainer, "uxRepeatContainer");
      this.uxRepeatContainer.AutoSizeHeight = true;
      this.uxRepeatContainer.Controls.Add(this.uxRepeatLabel);
      this.uxRepeatContainer.Controls.Add(this.uxRepeatCount);
      this.uxRepeatContainer.Controls.Add(this.uxRepeatLabel2);
      this.uxRepeatContainer.Name = "uxRepeatContainer";
      this.uxRepeatContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Enabled | Obnevio.UI.FlowPanel.AutoResize.Last;

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxWeekendAware);
      this.Controls.Add(this.uxRepeatContainer);
      this.Controls.Add(this.uxWaitLabel);
      this.Controls.Add(this.uxFrequency);
      this.Controls.Add(this.uxFrequencyUnits);
      this.Controls.Add(this.uxEscalate);
      this.Name = "EscalationRetryEditControl";
      this.uxRepeatContainer.ResumeLayout(false);
      this.uxRepeatContainer.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
