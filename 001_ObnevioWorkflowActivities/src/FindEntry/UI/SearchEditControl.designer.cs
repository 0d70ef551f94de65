namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio;
    using Obnevio.UI;
using Obnevio.Workflow.UI;
    using System;
    using System.Windows.Forms;

    public partial class SearchEditControl
    {

        #region Windows Form Designer generated code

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchEditControl));
            this.uxQuery = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxResolveShortcut = new Obnevio.UI.AutoSizingCheckBox();
            this.uxTest = new System.Windows.Forms.LinkLabel();
            this.uxUseFuzzySearch = new System.Windows.Forms.CheckBox();
            this.uxUsePercentage = new System.Windows.Forms.RadioButton();
            this.uxFuzzySearchContainer = new Obnevio.UI.FlowPanelWithLabels();
            this.uxPercentage = new System.Windows.Forms.NumericUpDown();
            this.uxNumberOfLetters = new Obnevio.UI.LfNumericUpDown();
            this.uxUseNumberOfLetters = new System.Windows.Forms.RadioButton();
            this.uxIncludeVariations = new Obnevio.UI.AutoSizingCheckBox();
            this.uxCaseSensitivityLabel = new System.Windows.Forms.Label();
            this.uxCaseSensitivity = new Obnevio.UI.LfWhiteComboBox();
            this.uxExcludePathColumn = new Obnevio.UI.AutoSizingCheckBox();
            this.uxFuzzySearchContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPercentage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxNumberOfLetters)).BeginInit();
            this.SuspendLayout();
            // 
            // uxQuery
            // 
            resources.ApplyResources(this.uxQuery, "uxQuery");
            this.uxQuery.ArrangeByTabOrder = true;
            this.uxQuery.BackColor = System.Drawing.Color.Transparent;
            this.uxQuery.CacheTokensForTextBox = false;
            this.uxQuery.IsValidationWarning = false;
            this.uxQuery.LoadChildrentActivityTokens = false;
            this.uxQuery.MaxLength = 7000;
            this.uxQuery.MultilineCount = 13;
            this.uxQuery.Name = "uxQuery";
            this.uxQuery.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.HorizontallyGrowAndShrinkAndMove;
            this.uxQuery.ShowTokenDialogItem = true;
            this.uxQuery.SupportsGoToDefinition = false;
            this.uxQuery.SupportsTokenEditor = true;
            this.uxQuery.TokenMenuModifier = null;
            this.uxQuery.ValidationError = "";
            this.uxQuery.ValidationErrors = null;
            // 
            // uxResolveShortcut
            // 
            resources.ApplyResources(this.uxResolveShortcut, "uxResolveShortcut");
            this.uxResolveShortcut.Name = "uxResolveShortcut";
            this.uxResolveShortcut.UseVisualStyleBackColor = true;
            this.uxResolveShortcut.CheckedChanged += new System.EventHandler(this.uxResolveShortcut_CheckedChanged);
            // 
            // uxTest
            // 
            resources.ApplyResources(this.uxTest, "uxTest");
            this.uxTest.AutoEllipsis = true;
            this.uxTest.Name = "uxTest";
            this.uxTest.TabStop = true;
            this.uxTest.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Test_LinkClicked);
            // 
            // uxUseFuzzySearch
            // 
            resources.ApplyResources(this.uxUseFuzzySearch, "uxUseFuzzySearch");
            this.uxUseFuzzySearch.AutoEllipsis = true;
            this.uxUseFuzzySearch.Name = "uxUseFuzzySearch";
            this.uxUseFuzzySearch.UseVisualStyleBackColor = true;
            this.uxUseFuzzySearch.CheckedChanged += new System.EventHandler(this.UseFuzzySearch_CheckedChanged);
            // 
            // uxUsePercentage
            // 
            resources.ApplyResources(this.uxUsePercentage, "uxUsePercentage");
            this.uxUsePercentage.Checked = true;
            this.uxUsePercentage.Name = "uxUsePercentage";
            this.uxUsePercentage.TabStop = true;
            this.uxUsePercentage.UseVisualStyleBackColor = true;
            this.uxUsePercentage.CheckedChanged += new System.EventHandler(this.UsePercentage_CheckedChanged);
            // 
            // uxFuzzySearchContainer
            // 
            resources.ApplyResources(this.uxFuzzySearchContainer, "uxFuzzySearchContainer");
            this.uxFuzzySearchContainer.Control1 = this.uxPercentage;
            this.uxFuzzySearchContainer.Control2 = this.uxNumberOfLetters;
            this.uxFuzzySearchContainer.Controls.Add(this.uxNumberOfLetters);
            this.uxFuzzySearchContainer.Controls.Add(this.uxPercentage);
            this.uxFuzzySearchContainer.Controls.Add(this.uxUsePercentage);
            this.uxFuzzySearchContainer.Controls.Add(this.uxUseNumberOfLetters);
            this.uxFuzzySearchContainer.Label1 = this.uxUsePercentage;
            this.uxFuzzySearchContainer.Label2 = this.uxUseNumberOfLetters;
            this.uxFuzzySearchContainer.MinimumControlWidth = 0;
            this.uxFuzzySearchContainer.Name = "uxFuzzySearchContainer";
            // 
            // uxPercentage
            // 
            resources.ApplyResources(this.uxPercentage, "uxPercentage");
            this.uxPercentage.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.uxPercentage.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.uxPercentage.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxPercentage.Name = "uxPercentage";
            this.uxPercentage.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.uxPercentage.ValueChanged += new System.EventHandler(this.Percentage_ValueChanged);
            // 
            // uxNumberOfLetters
            // 
            resources.ApplyResources(this.uxNumberOfLetters, "uxNumberOfLetters");
            this.uxNumberOfLetters.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.uxNumberOfLetters.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxNumberOfLetters.Name = "uxNumberOfLetters";
            this.uxNumberOfLetters.UseCustomContextMenu = true;
            this.uxNumberOfLetters.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxNumberOfLetters.ValueChanged += new System.EventHandler(this.NumberOfLetters_ValueChanged);
            // 
            // uxUseNumberOfLetters
            // 
            resources.ApplyResources(this.uxUseNumberOfLetters, "uxUseNumberOfLetters");
            this.uxUseNumberOfLetters.Name = "uxUseNumberOfLetters";
            this.uxUseNumberOfLetters.UseVisualStyleBackColor = true;
            this.uxUseNumberOfLetters.CheckedChanged += new System.EventHandler(this.UseNumberOfLetters_CheckedChanged);
            // 
            // uxIncludeVariations
            // 
            resources.ApplyResources(this.uxIncludeVariations, "uxIncludeVariations");
            this.uxIncludeVariations.Name = "uxIncludeVariations";
            this.uxIncludeVariations.UseVisualStyleBackColor = true;
            this.uxIncludeVariations.CheckedChanged += new System.EventHandler(this.IncludeVariations_CheckedChanged);
            this.uxIncludeVariations.Move += new System.EventHandler(this.uxIncludeVariations_Move);
            // 
            // uxCaseSensitivityLabel
            // 
            resources.ApplyResources(this.uxCaseSensitivityLabel, "uxCaseSensitivityLabel");
            this.uxCaseSensitivityLabel.AutoEllipsis = true;
            this.uxCaseSensitivityLabel.Name = "uxCaseSensitivityLabel";
            this.uxCaseSensitivityLabel.Move += new System.EventHandler(this.uxCaseSensitivityLabel_Move);
            this.uxCaseSensitivityLabel.Resize += new System.EventHandler(this.uxCaseSensitivityLabel_Resize);
            // 
            // uxCaseSensitivity
            // 
            resources.ApplyResources(this.uxCaseSensitivity, "uxCaseSensitivity");
            this.uxCaseSensitivity.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxCaseSensitivity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxCaseSensitivity.FormattingEnabled = true;
            this.uxCaseSensitivity.Name = "uxCaseSensitivity";
            this.uxCaseSensitivity.SelectedIndexChanged += new System.EventHandler(this.CaseSensitivity_SelectedIndexChanged);
            this.uxCaseSensitivity.Move += new System.EventHandler(this.uxCaseSensitivity_Move);
            this.uxCaseSensitivity.Resize += new System.EventHandler(this.uxCaseSensitivity_Resize);
            // 
            // uxExcludePathColumn
            // 
            resources.ApplyResources(this.uxExcludePathColumn, "uxExcludePathColumn");
            this.uxExcludePathColumn.Name = "uxExcludePathColumn";
            this.uxExcludePathColumn.UseVisualStyleBackColor = true;
            this.uxExcludePathColumn.CheckedChanged += new System.EventHandler(this.uxExcludePathColumn_CheckedChanged);
            this.uxExcludePathColumn.Move += new System.EventHandler(this.uxExcludePathColumn_Move);
            // 
            // SearchEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxExcludePathColumn);
            this.Controls.Add(this.uxCaseSensitivity);
            this.Controls.Add(this.uxUseFuzzySearch);
            this.Controls.Add(this.uxIncludeVariations);
            this.Controls.Add(this.uxTest);
            this.Controls.Add(this.uxCaseSensitivityLabel);
            this.Controls.Add(this.uxQuery);
            this.Controls.Add(this.uxResolveShortcut);
            this.Controls.Add(this.uxFuzzySearchContainer);
            this.Name = "SearchEditControl";
            this.uxFuzzySearchContainer.ResumeLayout(false);
            this.uxFuzzySearchContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPercentage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxNumberOfLetters)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxQuery;
        private AutoSizingCheckBox uxResolveShortcut;
        private System.Windows.Forms.LinkLabel uxTest;
        private System.Windows.Forms.CheckBox uxUseFuzzySearch;
        private System.Windows.Forms.RadioButton uxUsePercentage;
        private FlowPanelWithLabels uxFuzzySearchContainer;
        private System.Windows.Forms.RadioButton uxUseNumberOfLetters;
        private LfNumericUpDown uxNumberOfLetters;
        private AutoSizingCheckBox uxIncludeVariations;
        private System.Windows.Forms.Label uxCaseSensitivityLabel;
        private LfWhiteComboBox uxCaseSensitivity;
        private System.Windows.Forms.NumericUpDown uxPercentage;
        #endregion
        private AutoSizingCheckBox uxExcludePathColumn;
    }
}
