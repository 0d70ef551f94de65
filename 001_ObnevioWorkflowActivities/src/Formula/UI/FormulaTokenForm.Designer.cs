namespace Obnevio.Workflow.Activities.Formula.UI
{
    using System;

    using Obnevio.UI;
    using Obnevio.Workflow.UI;

    using System.Windows.Forms;

    partial class FormulaTokenForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Obnevio.Workflow.Activities.Formula.UI.FormulaTokenForm ) );
            this.uxEditorPanel = new System.Windows.Forms.TableLayoutPanel();
            this.uxNameContainer = new Obnevio.UI.FlowPanel();
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxErrorWithName = new Obnevio.UI.FlatButton();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uxLeftPanel = new Obnevio.UI.RtlPanel();
            this.uxSearchPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxSearchTextBox = new Obnevio.UI.LfTextBox();
            this.uxSearchLabel = new Obnevio.UI.LfLabel();
            this.uxButtonContainer = new System.Windows.Forms.Panel();
            this.uxInsert = new Obnevio.UI.FlatButton();
            this.uxFunctionList = new System.Windows.Forms.ListBox();
            this.uxFunctionCatalog = new Obnevio.UI.LfComboBox();
            this.uxFormulaEditor = new Obnevio.Workflow.UI.TokenRichTextboxWithMenu();
            this.uxFunctionDescription = new Obnevio.UI.AutoSizingLabel();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxMessage = new Obnevio.UI.LfTextBox();
            this.uxTokenTagsContainer = new Obnevio.UI.CollapsibleGroupBox2();
            this.uxTokenTags = new Obnevio.Workflow.UI.TokenTagsControl();
            this.uxErrorPanel = new Obnevio.UI.FlowPanel();
            this.uxErrorButton = new Obnevio.UI.ValidationButton();
            this.uxTestFormula = new Obnevio.UI.LfLinkLabel();
            this.uxEditorPanel.SuspendLayout();
            this.uxNameContainer.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.uxSplitContainer ) ).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            this.uxLeftPanel.SuspendLayout();
            this.uxSearchPanel.SuspendLayout();
            this.uxButtonContainer.SuspendLayout();
            this.uxTokenTagsContainer.SuspendLayout();
            this.uxErrorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxEditorPanel
            // 
            resources.ApplyResources( this.uxEditorPanel, "uxEditorPanel" );
            this.uxEditorPanel.Controls.Add( this.uxNameContainer, 0, 0 );
            this.uxEditorPanel.Controls.Add( this.uxSplitContainer, 0, 1 );
            this.uxEditorPanel.Controls.Add( this.uxFunctionDescription, 0, 2 );
            this.uxEditorPanel.Name = "uxEditorPanel";
            // 
            // uxNameContainer
            // 
            resources.ApplyResources( this.uxNameContainer, "uxNameContainer" );
            this.uxNameContainer.ArrangeByTabOrder = true;
            this.uxNameContainer.Controls.Add( this.uxNameLabel );
            this.uxNameContainer.Controls.Add( this.uxErrorWithName );
            this.uxNameContainer.Controls.Add( this.uxTokenName );
            this.uxNameContainer.Name = "uxNameContainer";
            this.uxNameContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)( ( (Obnevio.UI.FlowPanel.AutoResize.RightMarginMinimum | Obnevio.UI.FlowPanel.AutoResize.Children)
                        | Obnevio.UI.FlowPanel.AutoResize.Margins ) ) );
            // 
            // uxNameLabel
            // 
            resources.ApplyResources( this.uxNameLabel, "uxNameLabel" );
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxErrorWithName
            // 
            resources.ApplyResources( this.uxErrorWithName, "uxErrorWithName" );
            this.uxErrorWithName.DisabledAlpha = ( (byte)( 200 ) );
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.TabStop = false;
            // 
            // uxTokenName
            // 
            resources.ApplyResources( this.uxTokenName, "uxTokenName" );
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new System.EventHandler( this.HandleTokenNameChanged );
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources( this.uxSplitContainer, "uxSplitContainer" );
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add( this.uxLeftPanel );
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.Controls.Add( this.uxFormulaEditor );
            // 
            // uxLeftPanel
            // 
            this.uxLeftPanel.Controls.Add( this.uxSearchPanel );
            this.uxLeftPanel.Controls.Add( this.uxButtonContainer );
            this.uxLeftPanel.Controls.Add( this.uxFunctionList );
            this.uxLeftPanel.Controls.Add( this.uxFunctionCatalog );
            resources.ApplyResources( this.uxLeftPanel, "uxLeftPanel" );
            this.uxLeftPanel.Name = "uxLeftPanel";
            this.uxLeftPanel.RightToLeftLayout = false;
            // 
            // uxSearchPanel
            // 
            resources.ApplyResources( this.uxSearchPanel, "uxSearchPanel" );
            this.uxSearchPanel.Control1 = this.uxSearchTextBox;
            this.uxSearchPanel.Controls.Add( this.uxSearchTextBox );
            this.uxSearchPanel.Controls.Add( this.uxSearchLabel );
            this.uxSearchPanel.Label1 = this.uxSearchLabel;
            this.uxSearchPanel.MinimumControlWidth = 0;
            this.uxSearchPanel.Name = "uxSearchPanel";
            // 
            // uxSearchTextBox
            // 
            resources.ApplyResources( this.uxSearchTextBox, "uxSearchTextBox" );
            this.uxSearchTextBox.Name = "uxSearchTextBox";
            this.uxSearchTextBox.UseInternalContextMenu = true;
            this.uxSearchTextBox.TextChanged += new System.EventHandler( this.UxSearchTextBoxTextChanged );
            this.uxSearchTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler( this.UxSearchTextBoxKeyUp );
            // 
            // uxSearchLabel
            // 
            resources.ApplyResources( this.uxSearchLabel, "uxSearchLabel" );
            this.uxSearchLabel.Name = "uxSearchLabel";
            // 
            // uxButtonContainer
            // 
            resources.ApplyResources( this.uxButtonContainer, "uxButtonContainer" );
            this.uxButtonContainer.Controls.Add( this.uxInsert );
            this.uxButtonContainer.Name = "uxButtonContainer";
            // 
            // uxInsert
            // 
            resources.ApplyResources( this.uxInsert, "uxInsert" );
            this.uxInsert.BackColor = System.Drawing.Color.Gray;
            this.uxInsert.DisabledAlpha = ( (byte)( 200 ) );
            this.uxInsert.Name = "uxInsert";
            this.uxInsert.RightToLeftLayout = false;
            this.uxInsert.Click += new System.EventHandler( this.UxInsertClick );
            // 
            // uxFunctionList
            // 
            resources.ApplyResources( this.uxFunctionList, "uxFunctionList" );
            this.uxFunctionList.FormattingEnabled = true;
            this.uxFunctionList.Name = "uxFunctionList";
            this.uxFunctionList.SelectedIndexChanged += new System.EventHandler( this.UxFunctionListSelectedIndexChanged );
            this.uxFunctionList.DoubleClick += new System.EventHandler( this.UxFunctionListDoubleClick );
            this.uxFunctionList.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.UxFunctionListKeyPress );
            this.uxFunctionList.KeyUp += new System.Windows.Forms.KeyEventHandler( this.UxFunctionListKeyUp );
            // 
            // uxFunctionCatalog
            // 
            resources.ApplyResources( this.uxFunctionCatalog, "uxFunctionCatalog" );
            this.uxFunctionCatalog.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxFunctionCatalog.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.uxFunctionCatalog.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxFunctionCatalog.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFunctionCatalog.FormattingEnabled = true;
            this.uxFunctionCatalog.Name = "uxFunctionCatalog";
            this.uxFunctionCatalog.SelectedIndexChanged += new System.EventHandler( this.UxFunctionCatalogSelectedIndexChanged );
            // 
            // uxFormulaEditor
            // 
            this.uxFormulaEditor.ArrangeByTabOrder = true;
            this.uxFormulaEditor.BackColor = System.Drawing.Color.Transparent;
            this.uxFormulaEditor.CacheTokensForTextBox = false;
            resources.ApplyResources( this.uxFormulaEditor, "uxFormulaEditor" );
            this.uxFormulaEditor.IsValidationWarning = false;
            this.uxFormulaEditor.LoadChildrentActivityTokens = false;
            this.uxFormulaEditor.MultilineCount = 16;
            this.uxFormulaEditor.Name = "uxFormulaEditor";
            this.uxFormulaEditor.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)( ( (Obnevio.UI.FlowPanel.AutoResize.RightMarginMinimum | Obnevio.UI.FlowPanel.AutoResize.Children)
                        | Obnevio.UI.FlowPanel.AutoResize.Margins ) ) );
            this.uxFormulaEditor.ShowTokenDialogItem = true;
            this.uxFormulaEditor.SupportsGoToDefinition = false;
            this.uxFormulaEditor.SupportsTokenEditor = true;
            this.uxFormulaEditor.TokenMenuModifier = null;
            this.uxFormulaEditor.ValidationError = "";
            this.uxFormulaEditor.ValidationErrors = null;
            // 
            // uxFunctionDescription
            // 
            resources.ApplyResources( this.uxFunctionDescription, "uxFunctionDescription" );
            this.uxFunctionDescription.MaximumHeight = 0;
            this.uxFunctionDescription.Name = "uxFunctionDescription";
            // 
            // uxHelp
            // 
            resources.ApplyResources( this.uxHelp, "uxHelp" );
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources( this.uxOK, "uxOK" );
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources( this.uxCancel, "uxCancel" );
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxMessage
            // 
            resources.ApplyResources( this.uxMessage, "uxMessage" );
            this.uxMessage.Name = "uxMessage";
            this.uxMessage.ReadOnly = true;
            this.uxMessage.TabStop = false;
            this.uxMessage.UseInternalContextMenu = true;
            this.uxMessage.MouseEnter += new System.EventHandler( this.UxMessageMouseEnter );
            this.uxMessage.MouseLeave += new System.EventHandler( this.UxMessageMouseLeave );
            // 
            // uxTokenTagsContainer
            // 
            resources.ApplyResources( this.uxTokenTagsContainer, "uxTokenTagsContainer" );
            this.uxTokenTagsContainer.Controls.Add( this.uxTokenTags );
            this.uxTokenTagsContainer.Name = "uxTokenTagsContainer";
            this.uxTokenTagsContainer.ReadOnly = false;
            this.uxTokenTagsContainer.RightToLeftLayout = false;
            this.uxTokenTagsContainer.ExpandedChanged += new System.EventHandler( this.HandleTokenTagsContainerExpandedChanged );
            // 
            // uxTokenTags
            // 
            resources.ApplyResources( this.uxTokenTags, "uxTokenTags" );
            this.uxTokenTags.MetaTypes = ( (Obnevio.Workflow.TokenMetaTypes)( 0 ) );
            this.uxTokenTags.Name = "uxTokenTags";
            this.uxTokenTags.ReadOnly = false;
            this.uxTokenTags.RightToLeftLayout = false;
            // 
            // uxErrorPanel
            // 
            this.uxErrorPanel.ArrangeByTabOrder = true;
            this.uxErrorPanel.Controls.Add( this.uxErrorButton );
            this.uxErrorPanel.Controls.Add( this.uxTestFormula );
            resources.ApplyResources( this.uxErrorPanel, "uxErrorPanel" );
            this.uxErrorPanel.Name = "uxErrorPanel";
            // 
            // uxErrorButton
            // 
            this.uxErrorButton.DisabledAlpha = ( (byte)( 200 ) );
            resources.ApplyResources( this.uxErrorButton, "uxErrorButton" );
            this.uxErrorButton.Name = "uxErrorButton";
            this.uxErrorButton.RightToLeftLayout = false;
            this.uxErrorButton.TabStop = false;
            // 
            // uxTestFormula
            // 
            resources.ApplyResources( this.uxTestFormula, "uxTestFormula" );
            this.uxTestFormula.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxTestFormula.LookStupidLikeStandardLinkLabel = true;
            this.uxTestFormula.Name = "uxTestFormula";
            this.uxTestFormula.TabStop = true;
            this.uxTestFormula.UseSystemPainting = true;
            this.uxTestFormula.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.UxTestLinkClicked );
            // 
            // FormulaTokenForm
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add( this.uxErrorPanel );
            this.Controls.Add( this.uxMessage );
            this.Controls.Add( this.uxTokenTagsContainer );
            this.Controls.Add( this.uxHelp );
            this.Controls.Add( this.uxOK );
            this.Controls.Add( this.uxCancel );
            this.Controls.Add( this.uxEditorPanel );
            this.Name = "FormulaTokenForm";
            this.uxEditorPanel.ResumeLayout( false );
            this.uxEditorPanel.PerformLayout();
            this.uxNameContainer.ResumeLayout( false );
            this.uxNameContainer.PerformLayout();
            this.uxSplitContainer.Panel1.ResumeLayout( false );
            this.uxSplitContainer.Panel2.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.uxSplitContainer ) ).EndInit();
            this.uxSplitContainer.ResumeLayout( false );
            this.uxLeftPanel.ResumeLayout( false );
            this.uxSearchPanel.ResumeLayout( false );
            this.uxSearchPanel.PerformLayout();
            this.uxButtonContainer.ResumeLayout( false );
            this.uxTokenTagsContainer.ResumeLayout( false );
            this.uxErrorPanel.ResumeLayout( false );
            this.uxErrorPanel.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private LfTextBox uxTokenName;
        private Label uxNameLabel;
        private SplitContainer uxSplitContainer;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private ListBox uxFunctionList;
        private FlatButton uxInsert;
        private TableLayoutPanel uxEditorPanel;
        private CollapsibleGroupBox2 uxTokenTagsContainer;
        private TokenTagsControl uxTokenTags;
        private LfComboBox uxFunctionCatalog;
        private LfTextBox uxMessage;
        private AutoSizingLabel uxFunctionDescription;
        private Panel uxButtonContainer;
        private RtlPanel uxLeftPanel;
        private LfTextBox uxSearchTextBox;
        private LfLabel uxSearchLabel;
        private FlatButton uxErrorWithName;
        private FlowPanel uxNameContainer;
        private FlowPanel uxErrorPanel;
        private LfLinkLabel uxTestFormula;
        private ValidationButton uxErrorButton;
        private FlowPanelWithLabels uxSearchPanel;
        private TokenRichTextboxWithMenu uxFormulaEditor;
    }
}
