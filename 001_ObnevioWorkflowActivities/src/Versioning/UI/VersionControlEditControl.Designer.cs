namespace Obnevio.Workflow.Activities.Versioning.UI
{
  using System.ComponentModel;

  partial class VersionControlEditControl
  {
    private IContainer components = null;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionControlEditControl));
      this.uxComment = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
      this.uxLabels = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
      this.lfLabel1 = new Obnevio.UI.LfLabel();
      this.lfLabel2 = new Obnevio.UI.LfLabel();
      this.uxGhostLabel = new Obnevio.UI.LfLabel();
      this.SuspendLayout();
      // 
      // uxComment
      // 
      resources.ApplyResources(this.uxComment, "uxComment");
      ((Obnevio.UI.FlowPanel)(this.uxComment)).ArrangeByTabOrder = true;
      this.uxComment.BackColor = System.Drawing.Color.Transparent;
      this.uxComment.CacheTokensForTextBox = false;
      this.uxComment.IsValidationWarning = false;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxComment)).LoadChildrentActivityTokens = false;
      this.uxComment.MultilineCount = 8;
      this.uxComment.Name = "uxComment";
      ((Obnevio.UI.FlowPanel)(this.uxComment)).ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Width | Obnevio.UI.FlowPanel.AutoResize.SpaceEvenly)));
      this.uxComment.ShowTokenDialogItem = true;
      this.uxComment.SupportsAcceptsReturn = true;
      this.uxComment.SupportsGoToDefinition = false;
      this.uxComment.SupportsTokenEditor = true;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxComment)).TokenMenuModifier = null;
      this.uxComment.ValidationError = "";
      this.uxComment.ValidationErrors = null;
      // 
      // uxLabels
      // 
      resources.ApplyResources(this.uxLabels, "uxLabels");
      ((Obnevio.UI.FlowPanel)(this.uxLabels)).ArrangeByTabOrder = true;
      this.uxLabels.BackColor = System.Drawing.Color.Transparent;
      this.uxLabels.CacheTokensForTextBox = false;
      this.uxLabels.IsValidationWarning = false;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxLabels)).LoadChildrentActivityTokens = false;
      this.uxLabels.Name = "uxLabels";
      ((Obnevio.UI.FlowPanel)(this.uxLabels)).ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Width | Obnevio.UI.FlowPanel.AutoResize.SpaceEvenly)));
      this.uxLabels.ShowTokenDialogItem = true;
      this.uxLabels.SupportsGoToDefinition = false;
      this.uxLabels.SupportsTokenEditor = true;
      ((Obnevio.Workflow.UI.ControlWithTokensMenu)(this.uxLabels)).TokenMenuModifier = null;
      this.uxLabels.ValidationError = "";
      this.uxLabels.ValidationErrors = null;
      // 
      // lfLabel1
      // 
      resources.ApplyResources(this.lfLabel1, "lfLabel1");
      this.lfLabel1.Name = "lfLabel1";
      this.lfLabel1.UseCustomPainting = true;
      // 
      // lfLabel2
      // 
      resources.ApplyResources(this.lfLabel2, "lfLabel2");
      this.lfLabel2.Name = "lfLabel2";
      this.lfLabel2.UseCustomPainting = true;
      // 
      // uxGhostLabel
      // 
      resources.ApplyResources(this.uxGhostLabel, "uxGhostLabel");
      this.uxGhostLabel.AutoEllipsis = true;
      this.uxGhostLabel.BackColor = System.Drawing.SystemColors.Window;
      this.uxGhostLabel.Cursor = System.Windows.Forms.Cursors.IBeam;
      this.uxGhostLabel.ForeColor = System.Drawing.SystemColors.GrayText;
      this.uxGhostLabel.Name = "uxGhostLabel";
      this.uxGhostLabel.UseCustomPainting = false;
      this.uxGhostLabel.Click += new System.EventHandler(this.uxGhostLabel_Click);
      // 
      // VersionControlEditControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxGhostLabel);
      this.Controls.Add(this.lfLabel2);
      this.Controls.Add(this.lfLabel1);
      this.Controls.Add(this.uxLabels);
      this.Controls.Add(this.uxComment);
      this.Name = "VersionControlEditControl";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Obnevio.Workflow.UI.TokenTextboxWithMenu uxComment;

    private Obnevio.Workflow.UI.TokenTextboxWithMenu uxLabels;

    private Obnevio.UI.LfLabel uxGhostLabel;

    private Obnevio.UI.LfLabel lfLabel1;

    private Obnevio.UI.LfLabel lfLabel2;
  }
}
