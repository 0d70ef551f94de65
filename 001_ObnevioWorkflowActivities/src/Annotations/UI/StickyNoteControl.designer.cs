using Obnevio.Workflow.Activities.Annotations;
using Obnevio.Workflow.Activities.Annotations.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    public partial class StickyNoteControl
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StickyNoteControl));
            this.uxText = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxColor = new Obnevio.UI.ColorCombo();
            this.uxColorFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxColorLabel = new System.Windows.Forms.Label();
            this.uxColorFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxText
            // 
            resources.ApplyResources(this.uxText, "uxText");
            this.uxText.BackColor = System.Drawing.Color.Transparent;
            this.uxText.CacheTokensForTextBox = false;
            this.uxText.MultilineCount = 5;
            this.uxText.Name = "uxText";
            this.uxText.RightToLeftLayout = false;
            this.uxText.ShowTokenDialogItem = true;
            this.uxText.SupportsGoToDefinition = false;
            this.uxText.SupportsTokenEditor = true;
            // 
            // uxColor
            // 
            this.uxColor.AllowChooseAnyColor = false;
            resources.ApplyResources(this.uxColor, "uxColor");
            this.uxColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxColor.MoreItemLabel = null;
            this.uxColor.Name = "uxColor";
            this.uxColor.SelectedIndexChanged += new System.EventHandler(this.HandleSelectedColorChanged);
            // 
            // uxColorFlowPanel
            // 
            resources.ApplyResources(this.uxColorFlowPanel, "uxColorFlowPanel");
            this.uxColorFlowPanel.Control1 = this.uxColor;
            this.uxColorFlowPanel.Controls.Add(this.uxColor);
            this.uxColorFlowPanel.Controls.Add(this.uxColorLabel);
            this.uxColorFlowPanel.Label1 = this.uxColorLabel;
            this.uxColorFlowPanel.MinimumControlWidth = 0;
            this.uxColorFlowPanel.Name = "uxColorFlowPanel";
            // 
            // uxColorLabel
            // 
            resources.ApplyResources(this.uxColorLabel, "uxColorLabel");
            this.uxColorLabel.Name = "uxColorLabel";
            // 
            // StickyNoteControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxText);
            this.Controls.Add(this.uxColorFlowPanel);
            this.DoubleBuffered = true;
            this.Name = "StickyNoteControl";
            this.uxColorFlowPanel.ResumeLayout(false);
            this.uxColorFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
