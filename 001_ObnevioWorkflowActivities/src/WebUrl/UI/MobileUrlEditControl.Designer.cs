using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
  partial class MobileUrlEditControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MobileUrlEditControl));
      this.uxUseDefault = new System.Windows.Forms.RadioButton();
      this.uxUseMobileHost = new System.Windows.Forms.RadioButton();
      this.uxMobileHost = new TokenTextboxWithMenu();
      this.SuspendLayout();
      // 
      // uxUseDefault
      // 
      resources.ApplyResources(this.uxUseDefault, "uxUseDefault");
      this.uxUseDefault.Checked = true;
      this.uxUseDefault.Name = "uxUseDefault";
      this.uxUseDefault.TabStop = true;
      this.uxUseDefault.UseVisualStyleBackColor = true;
      this.uxUseDefault.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
      // 
      // uxUseMobileHost
      //
      resources.ApplyResources(this.uxUseMobileHost, "uxUseMobileHost");
      this.uxUseMobileHost.Name = "uxUseMobileHost";
      this.uxUseMobileHost.TabStop = true;
      this.uxUseMobileHost.UseVisualStyleBackColor = true;
      this.uxUseMobileHost.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
      // 
      // uxMobileHost
      // 
      resources.ApplyResources(this.uxMobileHost, "uxMobileHost");
      this.uxMobileHost.ArrangeByTabOrder = true;
      this.uxMobileHost.BackColor = System.Drawing.Color.Transparent;
      this.uxMobileHost.CacheTokensForTextBox = false;
      this.uxMobileHost.IsValidationWarning = false;
      this.uxMobileHost.LoadChildrentActivityTokens = false;
      this.uxMobileHost.Name = "uxMobileHost";
      this.uxMobileHost.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.ExpandToFit | Obnevio.UI.FlowPanel.AutoResize.ShrinkToFit) 
            | Obnevio.UI.FlowPanel.AutoResize.AlignBelowPrevious)));
      this.uxMobileHost.SupportsGoToDefinition = false;
      this.uxMobileHost.SupportsTokenEditor = true;
      this.uxMobileHost.TokenMenuModifier = null;
      this.uxMobileHost.ValidationError = "";
      this.uxMobileHost.ValidationErrors = null;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxMobileHost);
      this.Controls.Add(this.uxUseMobileHost);
      this.Controls.Add(this.uxUseDefault);
      this.Name = "MobileUrlEditControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.RadioButton uxUseDefault;
    private System.Windows.Forms.RadioButton uxUseMobileHost;
    private TokenTextboxWithMenu uxMobileHost;
  }
}
