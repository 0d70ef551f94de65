namespace Obnevio.Workflow.Designer.UI {
    partial class DUIFindReplace {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( DUIFindReplace ) );
            this.uxTabContainer = new System.Windows.Forms.TabControl();
            this.uxTabFind = new global::Obnevio.UI.RtlTabPage();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxActivityFilter = new global::Obnevio.UI.LfTextBox();
            this.uxFindAll = new System.Windows.Forms.Button();
            this.uxFilterActivities = new System.Windows.Forms.CheckBox();
            this.uxOptionsGroup = new global::Obnevio.UI.RtlGroupBox();
            this.uxMatchCase = new System.Windows.Forms.CheckBox();
            this.uxUseRegex = new System.Windows.Forms.CheckBox();
            this.uxFindWhatLabel = new System.Windows.Forms.Label();
            this.uxPropertyToFindContainer = new global::Obnevio.UI.ControlWithRegularExpressions();
            this.uxPropertyToFind = new global::Obnevio.UI.LfTextBox();
            this.uxFindByName = new System.Windows.Forms.CheckBox();
            this.uxFindByProperty = new System.Windows.Forms.CheckBox();
            this.uxScope = new global::Obnevio.UI.LfWhiteComboBox();
            this.uxFindByErrors = new System.Windows.Forms.CheckBox();
            this.uxNameContainer = new global::Obnevio.UI.ControlWithRegularExpressions();
            this.uxNameToFind = new global::Obnevio.UI.LfTextBox();
            this.uxScopeLabel = new System.Windows.Forms.Label();
            this.uxTabResults = new global::Obnevio.UI.RtlTabPage();
            this.uxResultsLabel = new System.Windows.Forms.Label();
            this.uxGoToNext = new System.Windows.Forms.Button();
            this.uxResults = new global::Obnevio.UI.LfListView();
            this.uxColumnActivity = new System.Windows.Forms.ColumnHeader();
            this.uxResultsImages = new System.Windows.Forms.ImageList( this.components );
            this.uxTooltip = new System.Windows.Forms.ToolTip( this.components );
            this.uxTabContainer.SuspendLayout();
            this.uxTabFind.SuspendLayout();
            this.uxOptionsGroup.SuspendLayout();
            this.uxPropertyToFindContainer.SuspendLayout();
            this.uxNameContainer.SuspendLayout();
            this.uxTabResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTabContainer
            // 
            resources.ApplyResources( this.uxTabContainer, "uxTabContainer" );
            this.uxTabContainer.Controls.Add( this.uxTabFind );
            this.uxTabContainer.Controls.Add( this.uxTabResults );
            this.uxTabContainer.Name = "uxTabContainer";
            this.uxTabContainer.SelectedIndex = 0;
            // 
            // uxTabFind
            // 
            resources.ApplyResources( this.uxTabFind, "uxTabFind" );
            this.uxTabFind.Controls.Add( this.uxHelp );
            this.uxTabFind.Controls.Add( this.uxActivityFilter );
            this.uxTabFind.Controls.Add( this.uxFindAll );
            this.uxTabFind.Controls.Add( this.uxFilterActivities );
            this.uxTabFind.Controls.Add( this.uxOptionsGroup );
            this.uxTabFind.Controls.Add( this.uxFindWhatLabel );
            this.uxTabFind.Controls.Add( this.uxPropertyToFindContainer );
            this.uxTabFind.Controls.Add( this.uxFindByName );
            this.uxTabFind.Controls.Add( this.uxFindByProperty );
            this.uxTabFind.Controls.Add( this.uxScope );
            this.uxTabFind.Controls.Add( this.uxFindByErrors );
            this.uxTabFind.Controls.Add( this.uxNameContainer );
            this.uxTabFind.Controls.Add( this.uxScopeLabel );
            this.uxTabFind.Name = "uxTabFind";
            this.uxTabFind.RightToLeftLayout = false;
            this.uxTabFind.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources( this.uxHelp, "uxHelp" );
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler( this.uxHelp_Click );
            // 
            // uxActivityFilter
            // 
            resources.ApplyResources( this.uxActivityFilter, "uxActivityFilter" );
            this.uxActivityFilter.Name = "uxActivityFilter";
            this.uxActivityFilter.UseInternalContextMenu = true;
            this.uxActivityFilter.TextChanged += new System.EventHandler( this.HandleSearchValueTextChanged );
            // 
            // uxFindAll
            // 
            resources.ApplyResources( this.uxFindAll, "uxFindAll" );
            this.uxFindAll.Name = "uxFindAll";
            this.uxFindAll.UseVisualStyleBackColor = true;
            this.uxFindAll.Click += new System.EventHandler( this.HandleFindAllClicked );
            // 
            // uxFilterActivities
            // 
            resources.ApplyResources( this.uxFilterActivities, "uxFilterActivities" );
            this.uxFilterActivities.AutoEllipsis = true;
            this.uxFilterActivities.Name = "uxFilterActivities";
            this.uxFilterActivities.UseVisualStyleBackColor = true;
            this.uxFilterActivities.CheckedChanged += new System.EventHandler( this.HandleFilterActivitiesCheckChanged );
            // 
            // uxOptionsGroup
            // 
            resources.ApplyResources( this.uxOptionsGroup, "uxOptionsGroup" );
            this.uxOptionsGroup.Controls.Add( this.uxMatchCase );
            this.uxOptionsGroup.Controls.Add( this.uxUseRegex );
            this.uxOptionsGroup.Name = "uxOptionsGroup";
            this.uxOptionsGroup.RightToLeftLayout = false;
            this.uxOptionsGroup.TabStop = false;
            // 
            // uxMatchCase
            // 
            resources.ApplyResources( this.uxMatchCase, "uxMatchCase" );
            this.uxMatchCase.AutoEllipsis = true;
            this.uxMatchCase.Name = "uxMatchCase";
            this.uxMatchCase.UseVisualStyleBackColor = true;
            this.uxMatchCase.CheckedChanged += new System.EventHandler( this.HandleMatchCaseCheckChanged );
            // 
            // uxUseRegex
            // 
            resources.ApplyResources( this.uxUseRegex, "uxUseRegex" );
            this.uxUseRegex.AutoEllipsis = true;
            this.uxUseRegex.Name = "uxUseRegex";
            this.uxUseRegex.UseVisualStyleBackColor = true;
            this.uxUseRegex.CheckedChanged += new System.EventHandler( this.HandleUseRegExCheckChanged );
            // 
            // uxFindWhatLabel
            // 
            resources.ApplyResources( this.uxFindWhatLabel, "uxFindWhatLabel" );
            this.uxFindWhatLabel.Name = "uxFindWhatLabel";
            // 
            // uxPropertyToFindContainer
            // 
            resources.ApplyResources( this.uxPropertyToFindContainer, "uxPropertyToFindContainer" );
            this.uxPropertyToFindContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxPropertyToFindContainer.Controls.Add( this.uxPropertyToFind );
            this.uxPropertyToFindContainer.EnableRegexButton = true;
            this.uxPropertyToFindContainer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uxPropertyToFindContainer.InputControl = this.uxPropertyToFind;
            this.uxPropertyToFindContainer.Name = "uxPropertyToFindContainer";
            this.uxPropertyToFindContainer.ReadOnly = false;
            this.uxPropertyToFindContainer.RegexTestDisplaysAllGroups = false;
            this.uxPropertyToFindContainer.RegexTestDisplaysAllMatches = false;
            this.uxPropertyToFindContainer.RegexTestDisplaysMultiValued = false;
            this.uxPropertyToFindContainer.RegexTestIsCaseSensitive = false;
            this.uxPropertyToFindContainer.RightToLeftLayout = false;
            this.uxPropertyToFindContainer.ShowMatchGroupsInTestResult = false;
            this.uxPropertyToFindContainer.ShowRegexTest = true;
            this.uxPropertyToFindContainer.TextBoxButtonSpacing = 6;
            this.uxPropertyToFindContainer.UseDelimiters = false;
            // 
            // uxPropertyToFind
            // 
            resources.ApplyResources( this.uxPropertyToFind, "uxPropertyToFind" );
            this.uxPropertyToFind.Name = "uxPropertyToFind";
            this.uxPropertyToFind.UseInternalContextMenu = true;
            this.uxPropertyToFind.TextChanged += new System.EventHandler( this.HandleSearchValueTextChanged );
            // 
            // uxFindByName
            // 
            resources.ApplyResources( this.uxFindByName, "uxFindByName" );
            this.uxFindByName.AutoEllipsis = true;
            this.uxFindByName.Name = "uxFindByName";
            this.uxFindByName.UseVisualStyleBackColor = true;
            this.uxFindByName.CheckedChanged += new System.EventHandler( this.HandleFindByNameCheckChanged );
            // 
            // uxFindByProperty
            // 
            resources.ApplyResources( this.uxFindByProperty, "uxFindByProperty" );
            this.uxFindByProperty.AutoEllipsis = true;
            this.uxFindByProperty.Name = "uxFindByProperty";
            this.uxFindByProperty.UseVisualStyleBackColor = true;
            this.uxFindByProperty.CheckedChanged += new System.EventHandler( this.HandleFindByPropertyCheckChanged );
            // 
            // uxScope
            // 
            resources.ApplyResources( this.uxScope, "uxScope" );
            this.uxScope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxScope.FormattingEnabled = true;
            this.uxScope.Name = "uxScope";
            this.uxScope.SelectedIndexChanged += new System.EventHandler( this.HandleSelectedScopeChanged );
            // 
            // uxFindByErrors
            // 
            resources.ApplyResources( this.uxFindByErrors, "uxFindByErrors" );
            this.uxFindByErrors.AutoEllipsis = true;
            this.uxFindByErrors.Checked = true;
            this.uxFindByErrors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxFindByErrors.Name = "uxFindByErrors";
            this.uxFindByErrors.UseVisualStyleBackColor = true;
            this.uxFindByErrors.CheckedChanged += new System.EventHandler( this.HandleFindByErrorsCheckChanged );
            // 
            // uxNameContainer
            // 
            resources.ApplyResources( this.uxNameContainer, "uxNameContainer" );
            this.uxNameContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxNameContainer.Controls.Add( this.uxNameToFind );
            this.uxNameContainer.EnableRegexButton = true;
            this.uxNameContainer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uxNameContainer.InputControl = this.uxNameToFind;
            this.uxNameContainer.Name = "uxNameContainer";
            this.uxNameContainer.ReadOnly = false;
            this.uxNameContainer.RegexTestDisplaysAllGroups = false;
            this.uxNameContainer.RegexTestDisplaysAllMatches = false;
            this.uxNameContainer.RegexTestDisplaysMultiValued = false;
            this.uxNameContainer.RegexTestIsCaseSensitive = false;
            this.uxNameContainer.RightToLeftLayout = false;
            this.uxNameContainer.ShowMatchGroupsInTestResult = false;
            this.uxNameContainer.ShowRegexTest = true;
            this.uxNameContainer.TextBoxButtonSpacing = 6;
            this.uxNameContainer.UseDelimiters = false;
            // 
            // uxNameToFind
            // 
            resources.ApplyResources( this.uxNameToFind, "uxNameToFind" );
            this.uxNameToFind.Name = "uxNameToFind";
            this.uxNameToFind.UseInternalContextMenu = true;
            this.uxNameToFind.TextChanged += new System.EventHandler( this.HandleSearchValueTextChanged );
            // 
            // uxScopeLabel
            // 
            resources.ApplyResources( this.uxScopeLabel, "uxScopeLabel" );
            this.uxScopeLabel.Name = "uxScopeLabel";
            // 
            // uxTabResults
            // 
            resources.ApplyResources( this.uxTabResults, "uxTabResults" );
            this.uxTabResults.Controls.Add( this.uxResultsLabel );
            this.uxTabResults.Controls.Add( this.uxGoToNext );
            this.uxTabResults.Controls.Add( this.uxResults );
            this.uxTabResults.Name = "uxTabResults";
            this.uxTabResults.RightToLeftLayout = false;
            this.uxTabResults.UseVisualStyleBackColor = true;
            // 
            // uxResultsLabel
            // 
            resources.ApplyResources( this.uxResultsLabel, "uxResultsLabel" );
            this.uxResultsLabel.AutoEllipsis = true;
            this.uxResultsLabel.Name = "uxResultsLabel";
            // 
            // uxGoToNext
            // 
            resources.ApplyResources( this.uxGoToNext, "uxGoToNext" );
            this.uxGoToNext.Name = "uxGoToNext";
            this.uxGoToNext.UseVisualStyleBackColor = true;
            this.uxGoToNext.Click += new System.EventHandler( this.HandleGotoNextClicked );
            // 
            // uxResults
            // 
            this.uxResults.Activation = System.Windows.Forms.ItemActivation.OneClick;
            resources.ApplyResources( this.uxResults, "uxResults" );
            this.uxResults.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.uxColumnActivity} );
            this.uxResults.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.uxResults.HideSelection = false;
            this.uxResults.MultiSelect = false;
            this.uxResults.Name = "uxResults";
            this.uxResults.ReadOnly = false;
            this.uxResults.ShowItemToolTips = true;
            this.uxResults.SmallImageList = this.uxResultsImages;
            this.uxResults.UseCompatibleStateImageBehavior = false;
            this.uxResults.View = System.Windows.Forms.View.Details;
            this.uxResults.ItemActivate += new System.EventHandler( this.HandleResultItemActivated );
            this.uxResults.Resize += new System.EventHandler( this.HandleResultsResized );
            // 
            // uxColumnActivity
            // 
            resources.ApplyResources( this.uxColumnActivity, "uxColumnActivity" );
            // 
            // uxResultsImages
            // 
            this.uxResultsImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources( this.uxResultsImages, "uxResultsImages" );
            this.uxResultsImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // DUIFindReplace
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.uxTabContainer );
            this.Name = "DUIFindReplace";
            this.uxTabContainer.ResumeLayout( false );
            this.uxTabFind.ResumeLayout( false );
            this.uxTabFind.PerformLayout();
            this.uxOptionsGroup.ResumeLayout( false );
            this.uxPropertyToFindContainer.ResumeLayout( false );
            this.uxPropertyToFindContainer.PerformLayout();
            this.uxNameContainer.ResumeLayout( false );
            this.uxNameContainer.PerformLayout();
            this.uxTabResults.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.TabControl uxTabContainer;
        private Obnevio.UI.RtlTabPage uxTabFind;
        private Obnevio.UI.RtlTabPage uxTabResults;
        private System.Windows.Forms.Label uxFindWhatLabel;
        private System.Windows.Forms.Label uxScopeLabel;
        private System.Windows.Forms.CheckBox uxFindByErrors;
        private System.Windows.Forms.CheckBox uxFindByName;
        private global::Obnevio.UI.LfWhiteComboBox uxScope;
        private global::Obnevio.UI.LfTextBox uxNameToFind;
        private System.Windows.Forms.CheckBox uxMatchCase;
        private System.Windows.Forms.CheckBox uxUseRegex;
        private Obnevio.UI.LfListView uxResults;
        private System.Windows.Forms.ColumnHeader uxColumnActivity;
        private System.Windows.Forms.Button uxFindAll;
        private Obnevio.UI.ControlWithRegularExpressions uxNameContainer;
        private System.Windows.Forms.Button uxGoToNext;
        private System.Windows.Forms.ImageList uxResultsImages;
        private System.Windows.Forms.Label uxResultsLabel;
        private Obnevio.UI.ControlWithRegularExpressions uxPropertyToFindContainer;
        private Obnevio.UI.LfTextBox uxPropertyToFind;
        private System.Windows.Forms.CheckBox uxFindByProperty;
        private Obnevio.UI.LfTextBox uxActivityFilter;
        private System.Windows.Forms.CheckBox uxFilterActivities;
        private Obnevio.UI.RtlGroupBox uxOptionsGroup;
        private System.Windows.Forms.ToolTip uxTooltip;
        private System.Windows.Forms.Button uxHelp;
    }
}
