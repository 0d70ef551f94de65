namespace Obnevio.Workflow.Activities.Web.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.UI;

    public partial class HttpWebRequestEditControl
    {
        private IContainer components = null;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private Label uxUrlLabel;
        private Label uxLabelRequestMethodLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxUrlTokenTextbox;
        private Obnevio.UI.LfComboBox uxRequestMethodComboBox;
        private Label uxTimeoutLabel;
        private Obnevio.Workflow.UI.TokenSpinControlWithMenu uxTimeoutTokenUpDown;
        private Obnevio.UI.FlowPanel uxTimeoutPanel;
        private Label uxTimeoutUnitsLabel;
        private Label uxRequestBodyLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxRequestBodyTextBox;
        private Label uxContentTypeLabel;
        private BackgroundWorker backgroundWorker1;
        private BackgroundWorker backgroundWorker2;
        private BackgroundWorker backgroundWorker3;
        private BackgroundWorker backgroundWorker4;
        private BackgroundWorker backgroundWorker5;
        private Obnevio.Workflow.UI.TokenComboBoxWithMenu uxContentTypeCombobox;
        private Button uxEditor;
        private Obnevio.UI.LfLinkLabel uxTest;

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HttpWebRequestEditControl));
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxUrlTokenTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxRequestMethodComboBox = new Obnevio.UI.LfComboBox();
            this.uxContentTypeCombobox = new Obnevio.Workflow.UI.TokenComboBoxWithMenu();
            this.uxRequestBodyTextBox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxEditor = new System.Windows.Forms.Button();
            this.uxTimeoutPanel = new Obnevio.UI.FlowPanel();
            this.uxTimeoutTokenUpDown = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxTimeoutUnitsLabel = new System.Windows.Forms.Label();
            this.uxUrlLabel = new System.Windows.Forms.Label();
            this.uxLabelRequestMethodLabel = new System.Windows.Forms.Label();
            this.uxContentTypeLabel = new System.Windows.Forms.Label();
            this.uxRequestBodyLabel = new System.Windows.Forms.Label();
            this.uxTimeoutLabel = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker2 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker3 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker4 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker5 = new System.ComponentModel.BackgroundWorker();
            this.uxTest = new Obnevio.UI.LfLinkLabel();
            this.uxFlowPanel.SuspendLayout();
            this.uxTimeoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.AutoSizeHeight = true;
            this.uxFlowPanel.Control1 = this.uxUrlTokenTextbox;
            this.uxFlowPanel.Control2 = this.uxRequestMethodComboBox;
            this.uxFlowPanel.Control3 = this.uxContentTypeCombobox;
            this.uxFlowPanel.Control4 = this.uxRequestBodyTextBox;
            this.uxFlowPanel.Control5 = this.uxEditor;
            this.uxFlowPanel.Control6 = this.uxTimeoutPanel;
            this.uxFlowPanel.Controls.Add(this.uxUrlTokenTextbox);
            this.uxFlowPanel.Controls.Add(this.uxRequestMethodComboBox);
            this.uxFlowPanel.Controls.Add(this.uxRequestBodyTextBox);
            this.uxFlowPanel.Controls.Add(this.uxContentTypeCombobox);
            this.uxFlowPanel.Controls.Add(this.uxEditor);
            this.uxFlowPanel.Controls.Add(this.uxTimeoutPanel);
            this.uxFlowPanel.Controls.Add(this.uxUrlLabel);
            this.uxFlowPanel.Controls.Add(this.uxLabelRequestMethodLabel);
            this.uxFlowPanel.Controls.Add(this.uxContentTypeLabel);
            this.uxFlowPanel.Controls.Add(this.uxRequestBodyLabel);
            this.uxFlowPanel.Controls.Add(this.uxTimeoutLabel);
            this.uxFlowPanel.Label1 = this.uxUrlLabel;
            this.uxFlowPanel.Label2 = this.uxLabelRequestMethodLabel;
            this.uxFlowPanel.Label3 = this.uxContentTypeLabel;
            this.uxFlowPanel.Label4 = this.uxRequestBodyLabel;
            this.uxFlowPanel.Label6 = this.uxTimeoutLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxUrlTokenTextbox
            // 
            resources.ApplyResources(this.uxUrlTokenTextbox, "uxUrlTokenTextbox");
            this.uxUrlTokenTextbox.ArrangeByTabOrder = true;
            this.uxUrlTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxUrlTokenTextbox.CacheTokensForTextBox = false;
            this.uxUrlTokenTextbox.IsValidationWarning = false;
            this.uxUrlTokenTextbox.LoadChildrentActivityTokens = false;
            this.uxUrlTokenTextbox.MaxLength = 7000;
            this.uxUrlTokenTextbox.Name = "uxUrlTokenTextbox";
            this.uxUrlTokenTextbox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Width;
            this.uxUrlTokenTextbox.ShowTokenDialogItem = true;
            this.uxUrlTokenTextbox.SupportsGoToDefinition = false;
            this.uxUrlTokenTextbox.SupportsTokenEditor = true;
            this.uxUrlTokenTextbox.TokenMenuModifier = null;
            this.uxUrlTokenTextbox.ValidationError = "";
            this.uxUrlTokenTextbox.ValidationErrors = null;
            // 
            // uxRequestMethodComboBox
            // 
            resources.ApplyResources(this.uxRequestMethodComboBox, "uxRequestMethodComboBox");
            this.uxRequestMethodComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRequestMethodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRequestMethodComboBox.FormattingEnabled = true;
            this.uxRequestMethodComboBox.Name = "uxRequestMethodComboBox";
            this.uxRequestMethodComboBox.SelectedIndexChanged += new System.EventHandler(this.uxRequestMethodComboBox_SelectedIndexChanged);
            // 
            // uxContentTypeCombobox
            // 
            resources.ApplyResources(this.uxContentTypeCombobox, "uxContentTypeCombobox");
            this.uxContentTypeCombobox.ArrangeByTabOrder = true;
            this.uxContentTypeCombobox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxContentTypeCombobox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.uxContentTypeCombobox.AutoSizeHeight = true;
            this.uxContentTypeCombobox.BackColor = System.Drawing.Color.Transparent;
            this.uxContentTypeCombobox.CacheTokensForTextBox = false;
            this.uxContentTypeCombobox.IsValidationWarning = false;
            this.uxContentTypeCombobox.LoadChildrentActivityTokens = false;
            this.uxContentTypeCombobox.Name = "uxContentTypeCombobox";
            this.uxContentTypeCombobox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Width;
            this.uxContentTypeCombobox.ShowTokenDialogItem = true;
            this.uxContentTypeCombobox.SupportsGoToDefinition = false;
            this.uxContentTypeCombobox.SupportsTokenEditor = true;
            this.uxContentTypeCombobox.TokenMenuModifier = null;
            this.uxContentTypeCombobox.ValidationError = "";
            this.uxContentTypeCombobox.ValidationErrors = null;
            // 
            // uxRequestBodyTextBox
            // 
            resources.ApplyResources(this.uxRequestBodyTextBox, "uxRequestBodyTextBox");
            this.uxRequestBodyTextBox.ArrangeByTabOrder = true;
            this.uxRequestBodyTextBox.BackColor = System.Drawing.Color.Transparent;
            this.uxRequestBodyTextBox.CacheTokensForTextBox = false;
            this.uxRequestBodyTextBox.IsValidationWarning = false;
            this.uxRequestBodyTextBox.LoadChildrentActivityTokens = false;
            this.uxRequestBodyTextBox.MaxLength = 7000;
            this.uxRequestBodyTextBox.MultilineCount = 5;
            this.uxRequestBodyTextBox.Name = "uxRequestBodyTextBox";
            this.uxRequestBodyTextBox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Width;
            this.uxRequestBodyTextBox.ShowTokenDialogItem = true;
            this.uxRequestBodyTextBox.SupportsAcceptsReturn = true;
            this.uxRequestBodyTextBox.SupportsGoToDefinition = false;
            this.uxRequestBodyTextBox.SupportsTokenEditor = true;
            this.uxRequestBodyTextBox.TokenMenuModifier = null;
            this.uxRequestBodyTextBox.ValidationError = "";
            this.uxRequestBodyTextBox.ValidationErrors = null;
            // 
            // uxEditor
            // 
            resources.ApplyResources(this.uxEditor, "uxEditor");
            this.uxEditor.Name = "uxEditor";
            this.uxEditor.UseVisualStyleBackColor = true;
            this.uxEditor.Click += new System.EventHandler(this.uxEditor_Click);
            // 
            // uxTimeoutPanel
            // 
            resources.ApplyResources(this.uxTimeoutPanel, "uxTimeoutPanel");
            this.uxTimeoutPanel.ArrangeByTabOrder = true;
            this.uxTimeoutPanel.Controls.Add(this.uxTimeoutTokenUpDown);
            this.uxTimeoutPanel.Controls.Add(this.uxTimeoutUnitsLabel);
            this.uxTimeoutPanel.Name = "uxTimeoutPanel";
            this.uxTimeoutPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Width;
            // 
            // uxTimeoutTokenUpDown
            // 
            resources.ApplyResources(this.uxTimeoutTokenUpDown, "uxTimeoutTokenUpDown");
            this.uxTimeoutTokenUpDown.ArrangeByTabOrder = true;
            this.uxTimeoutTokenUpDown.BackColor = System.Drawing.Color.Transparent;
            this.uxTimeoutTokenUpDown.DisplayFormat = null;
            this.uxTimeoutTokenUpDown.IsValidationWarning = false;
            this.uxTimeoutTokenUpDown.LoadChildrentActivityTokens = false;
            this.uxTimeoutTokenUpDown.Name = "uxTimeoutTokenUpDown";
            this.uxTimeoutTokenUpDown.ReplaceBlankWithMinimum = false;
            this.uxTimeoutTokenUpDown.ReplaceNonTokenValues = true;
            this.uxTimeoutTokenUpDown.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Width;
            this.uxTimeoutTokenUpDown.ShowTokenDialogItem = true;
            this.uxTimeoutTokenUpDown.SupportsGoToDefinition = false;
            this.uxTimeoutTokenUpDown.SupportsTokenEditor = true;
            this.uxTimeoutTokenUpDown.TokenMenuModifier = null;
            this.uxTimeoutTokenUpDown.ValidationError = "";
            this.uxTimeoutTokenUpDown.ValidationErrors = null;
            this.uxTimeoutTokenUpDown.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxTimeoutUnitsLabel
            // 
            resources.ApplyResources(this.uxTimeoutUnitsLabel, "uxTimeoutUnitsLabel");
            this.uxTimeoutUnitsLabel.Name = "uxTimeoutUnitsLabel";
            // 
            // uxUrlLabel
            // 
            resources.ApplyResources(this.uxUrlLabel, "uxUrlLabel");
            this.uxUrlLabel.Name = "uxUrlLabel";
            // 
            // uxLabelRequestMethodLabel
            // 
            resources.ApplyResources(this.uxLabelRequestMethodLabel, "uxLabelRequestMethodLabel");
            this.uxLabelRequestMethodLabel.Name = "uxLabelRequestMethodLabel";
            // 
            // uxContentTypeLabel
            // 
            resources.ApplyResources(this.uxContentTypeLabel, "uxContentTypeLabel");
            this.uxContentTypeLabel.Name = "uxContentTypeLabel";
            // 
            // uxRequestBodyLabel
            // 
            resources.ApplyResources(this.uxRequestBodyLabel, "uxRequestBodyLabel");
            this.uxRequestBodyLabel.Name = "uxRequestBodyLabel";
            // 
            // uxTimeoutLabel
            // 
            resources.ApplyResources(this.uxTimeoutLabel, "uxTimeoutLabel");
            this.uxTimeoutLabel.Name = "uxTimeoutLabel";
            // 
            // uxTest
            // 
            resources.ApplyResources(this.uxTest, "uxTest");
            this.uxTest.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxTest.LookStupidLikeStandardLinkLabel = true;
            this.uxTest.Name = "uxTest";
            this.uxTest.TabStop = true;
            this.uxTest.UseSystemPainting = true;
            this.uxTest.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxTest_LinkClicked);
            // 
            // HttpWebRequestEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxTest);
            this.Controls.Add(this.uxFlowPanel);
            this.Name = "HttpWebRequestEditControl";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.uxTimeoutPanel.ResumeLayout(false);
            this.uxTimeoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
