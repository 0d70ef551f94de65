namespace Obnevio.Workflow.Activities.ForEach.UI
{
  partial class ForEachValueEditControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForEachValueEditControl));
      this.uxTokens = new Obnevio.Workflow.UI.MultivaluedTokenControl();
      this.SuspendLayout();
      // 
      // uxTokens
      // 
      this.uxTokens.Activity = null;
      this.uxTokens.AdditionalExcludeFilters = TokenMetaTypes.Binary | TokenMetaTypes.Object;
      this.uxTokens.AllowReordering = true;
      this.uxTokens.AlwaysIncludeFilter = TokenMetaTypes.None;
      resources.ApplyResources(this.uxTokens, "uxTokens");
      this.uxTokens.AutomaticallyAddNewRow = true;
      this.uxTokens.AutoSizeHeight = true;
      this.uxTokens.DisableFeatures = false;
      this.uxTokens.HasControlLeftMargin = true;
      this.uxTokens.IncludeActivityTokens = false;
      this.uxTokens.LeaveSpaceForHiddenDeleteButton = false;
      this.uxTokens.Name = "uxTokens";
      this.uxTokens.ReadOnly = false;
      this.uxTokens.RightToLeftLayout = false;
      this.uxTokens.ShowTokenButton = true;
      this.uxTokens.ShowTokenDialogItem = true;
      this.uxTokens.WrapEnterKeyNavigation = false;
      // 
      // ForEachValueEditControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxTokens);
      this.Name = "ForEachValueEditControl";
      this.ResumeLayout(false);

    }

    #endregion

    private Obnevio.Workflow.UI.MultivaluedTokenControl uxTokens;
  }
}
