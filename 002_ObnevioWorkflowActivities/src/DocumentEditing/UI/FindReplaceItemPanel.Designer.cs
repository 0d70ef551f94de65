using Obnevio.Workflow.ComponentModel;
namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    partial class FindReplaceItemPanel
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
            if (disposing && components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplaceItemPanel));
            this.uxFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxFindWhatControl = new Obnevio.UI.ControlWithRegularExpressions();
            this.uxFindWhat = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxReplaceWith = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxMatchCase = new Obnevio.UI.LfCheckBox();
            this.uxMatchWholeWord = new Obnevio.UI.LfCheckBox();
            this.uxUseRegularExpressions = new Obnevio.UI.LfCheckBox();
            this.uxFindWhatLabel = new Obnevio.UI.LfLabel();
            this.uxReplaceWithLabel = new Obnevio.UI.LfLabel();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.uxFindWhatControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control1 = this.uxFindWhatControl;
            this.uxFlowPanelWithLabels.Control2 = this.uxReplaceWith;
            this.uxFlowPanelWithLabels.Control4 = this.uxMatchCase;
            this.uxFlowPanelWithLabels.Control5 = this.uxMatchWholeWord;
            this.uxFlowPanelWithLabels.Control6 = this.uxUseRegularExpressions;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxReplaceWith);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxMatchWholeWord);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxMatchCase);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxUseRegularExpressions);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxFindWhatControl);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxFindWhatLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxReplaceWithLabel);
            this.uxFlowPanelWithLabels.Label1 = this.uxFindWhatLabel;
            this.uxFlowPanelWithLabels.Label2 = this.uxReplaceWithLabel;
            this.uxFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // uxFindWhatControl
            // 
            resources.ApplyResources(this.uxFindWhatControl, "uxFindWhatControl");
            this.uxFindWhatControl.BackColor = System.Drawing.Color.Transparent;
            this.uxFindWhatControl.Controls.Add(this.uxFindWhat);
            this.uxFindWhatControl.EnableRegexButton = true;
            this.uxFindWhatControl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uxFindWhatControl.InputControl = this.uxFindWhat;
            this.uxFindWhatControl.Name = "uxFindWhatControl";
            this.uxFindWhatControl.ReadOnly = false;
            this.uxFindWhatControl.RegexTestDisplaysAllGroups = false;
            this.uxFindWhatControl.RegexTestDisplaysAllMatches = false;
            this.uxFindWhatControl.RegexTestDisplaysMultiValued = false;
            this.uxFindWhatControl.RegexTestIsCaseSensitive = false;
            this.uxFindWhatControl.RightToLeftLayout = false;
            this.uxFindWhatControl.ShowMatchGroupsInTestResult = false;
            this.uxFindWhatControl.ShowRegexTest = true;
            this.uxFindWhatControl.TextBoxButtonSpacing = 6;
            this.uxFindWhatControl.UseDelimiters = false;
            // 
            // uxFindWhat
            // 
            resources.ApplyResources(this.uxFindWhat, "uxFindWhat");
            this.uxFindWhat.ArrangeByTabOrder = true;
            this.uxFindWhat.BackColor = System.Drawing.Color.Transparent;
            this.uxFindWhat.CacheTokensForTextBox = false;
            this.uxFindWhat.IsValidationWarning = false;
            this.uxFindWhat.LoadChildrentActivityTokens = false;
            this.uxFindWhat.Name = "uxFindWhat";
            this.uxFindWhat.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.LeftEnabled | Obnevio.UI.FlowPanel.AutoResize.RightEnabled) 
            | Obnevio.UI.FlowPanel.AutoResize.AutoSpacing)));
            this.uxFindWhat.ShowTokenDialogItem = true;
            this.uxFindWhat.SupportsGoToDefinition = false;
            this.uxFindWhat.SupportsTokenEditor = true;
            this.uxFindWhat.TokenMenuModifier = null;
            this.uxFindWhat.ValidationError = "";
            this.uxFindWhat.ValidationErrors = null;
            this.uxFindWhat.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.uxFindWhat_ValueChanged);
            // 
            // uxReplaceWith
            // 
            resources.ApplyResources(this.uxReplaceWith, "uxReplaceWith");
            this.uxReplaceWith.ArrangeByTabOrder = true;
            this.uxReplaceWith.BackColor = System.Drawing.Color.Transparent;
            this.uxReplaceWith.CacheTokensForTextBox = false;
            this.uxReplaceWith.IsValidationWarning = false;
            this.uxReplaceWith.LoadChildrentActivityTokens = false;
            this.uxReplaceWith.Name = "uxReplaceWith";
            this.uxReplaceWith.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(((Obnevio.UI.FlowPanel.AutoResize.LeftEnabled | Obnevio.UI.FlowPanel.AutoResize.RightEnabled) 
            | Obnevio.UI.FlowPanel.AutoResize.AutoSpacing)));
            this.uxReplaceWith.ShowTokenDialogItem = true;
            this.uxReplaceWith.SupportsGoToDefinition = false;
            this.uxReplaceWith.SupportsTokenEditor = true;
            this.uxReplaceWith.TokenMenuModifier = null;
            this.uxReplaceWith.ValidationError = "";
            this.uxReplaceWith.ValidationErrors = null;
            this.uxReplaceWith.ValueChanged += new System.EventHandler<Obnevio.ChangedEventArgs<string>>(this.uxReplaceWith_ValueChanged);
            // 
            // uxMatchCase
            // 
            resources.ApplyResources(this.uxMatchCase, "uxMatchCase");
            this.uxMatchCase.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxMatchCase.Checked = false;
            this.uxMatchCase.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxMatchCase.Image = null;
            this.uxMatchCase.Name = "uxMatchCase";
            this.uxMatchCase.RightToLeftLayout = false;
            this.uxMatchCase.ThreeState = false;
            this.uxMatchCase.CheckedChanged += new System.EventHandler(this.HandleAnyCheckChanged);
            // 
            // uxMatchWholeWord
            // 
            resources.ApplyResources(this.uxMatchWholeWord, "uxMatchWholeWord");
            this.uxMatchWholeWord.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxMatchWholeWord.Checked = false;
            this.uxMatchWholeWord.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxMatchWholeWord.Image = null;
            this.uxMatchWholeWord.Name = "uxMatchWholeWord";
            this.uxMatchWholeWord.RightToLeftLayout = false;
            this.uxMatchWholeWord.ThreeState = false;
            this.uxMatchWholeWord.CheckedChanged += new System.EventHandler(this.HandleAnyCheckChanged);
            // 
            // uxUseRegularExpressions
            // 
            resources.ApplyResources(this.uxUseRegularExpressions, "uxUseRegularExpressions");
            this.uxUseRegularExpressions.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxUseRegularExpressions.Checked = false;
            this.uxUseRegularExpressions.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxUseRegularExpressions.Image = null;
            this.uxUseRegularExpressions.Name = "uxUseRegularExpressions";
            this.uxUseRegularExpressions.RightToLeftLayout = false;
            this.uxUseRegularExpressions.ThreeState = false;
            this.uxUseRegularExpressions.CheckedChanged += new System.EventHandler(this.HandleRegularExpresionChecked);
            // 
            // uxFindWhatLabel
            // 
            resources.ApplyResources(this.uxFindWhatLabel, "uxFindWhatLabel");
            this.uxFindWhatLabel.Name = "uxFindWhatLabel";
            // 
            // uxReplaceWithLabel
            // 
            resources.ApplyResources(this.uxReplaceWithLabel, "uxReplaceWithLabel");
            this.uxReplaceWithLabel.Name = "uxReplaceWithLabel";
            // 
            // FindReplaceItemPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.Name = "FindReplaceItemPanel";
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.uxFindWhatControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels;
        private Obnevio.UI.LfLabel uxFindWhatLabel;
        private Obnevio.UI.LfCheckBox uxUseRegularExpressions;
        private Obnevio.UI.LfLabel uxReplaceWithLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxReplaceWith;
        private Obnevio.UI.LfCheckBox uxMatchCase;
        private Obnevio.UI.LfCheckBox uxMatchWholeWord;
        private Obnevio.UI.ControlWithRegularExpressions uxFindWhatControl;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxFindWhat;
    }
}
