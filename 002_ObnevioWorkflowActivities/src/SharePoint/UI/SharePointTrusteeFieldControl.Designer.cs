using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow;
using System;
using Obnevio.Collections;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
  partial class SharePointTrusteeFieldControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharePointTrusteeFieldControl));
            this.uxTrusteeTypeCombo = new System.Windows.Forms.ComboBox();
            this.uxFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxTrusteeName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTrusteeTypeCombo
            // 
            this.uxTrusteeTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTrusteeTypeCombo.FormattingEnabled = true;
            resources.ApplyResources(this.uxTrusteeTypeCombo, "uxTrusteeTypeCombo");
            this.uxTrusteeTypeCombo.Name = "uxTrusteeTypeCombo";
            this.uxTrusteeTypeCombo.SelectedIndexChanged += new System.EventHandler(this.uxTrusteeTypeCombo_SelectedIndexChanged);
            // 
            // uxFlowPanel
            // 
            this.uxFlowPanel.Controls.Add(this.uxTrusteeTypeCombo);
            this.uxFlowPanel.Controls.Add(this.uxTrusteeName);
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxTrusteeName
            // 
            resources.ApplyResources(this.uxTrusteeName, "uxTrusteeName");
            this.uxTrusteeName.BackColor = System.Drawing.Color.Transparent;
            this.uxTrusteeName.CacheTokensForTextBox = false;
            this.uxTrusteeName.LoadChildrentActivityTokens = false;
            this.uxTrusteeName.Name = "uxTrusteeName";
            this.uxTrusteeName.RightToLeftLayout = false;
            this.uxTrusteeName.ShowTokenButton = false;
            this.uxTrusteeName.ShowTokenDialogItem = true;
            this.uxTrusteeName.SupportsGoToDefinition = false;
            this.uxTrusteeName.SupportsTokenEditor = true;
            // 
            // SharePointTrusteeFieldControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFlowPanel);
            this.DoubleBuffered = true;
            this.Name = "SharePointTrusteeFieldControl";
            this.uxFlowPanel.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    #endregion

    FlowPanel uxFlowPanel;
    TokenTextboxWithMenu uxTrusteeName;
    ComboBox uxTrusteeTypeCombo;
  }
}
