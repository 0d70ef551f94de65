using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    partial class CreateTokenDialog
    {
        private System.ComponentModel.IContainer components;
        private LfTextBox uxTokenName;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private TokenTextboxWithMenu uxValue;
        private FlatButton uxError;
        private ContextMenuStrip uxErrorValidationStrip;
        private ToolStripMenuItem uxErrorLabel;
        private RtlGroupBox uxSingleValued;
        private RtlGroupBox uxMultiValued;
        private MultivaluedTokenControl uxMultiValuedControl;
        private CheckBox uxCreateMVToken;
        private Label uxTokenNameLabel;
        private CollapsibleGroupBox2 uxTokenTagsContainer;
        private FlowPanelWithLabels uxTokenNameFlowPanelWithLabels;
        private TokenTagsControl uxTokenTags;
        private FlowPanel uxNewTokenFlowPanel;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateTokenDialog));
            this.uxTokenName = new LfTextBox();
            this.uxHelp = new Button();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxErrorValidationStrip = new ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new ToolStripMenuItem();
            this.uxSingleValued = new RtlGroupBox();
            this.uxValue = new TokenTextboxWithMenu();
            this.uxMultiValued = new RtlGroupBox();
            this.uxMultiValuedControl = new MultivaluedTokenControl();
            this.uxCreateMVToken = new CheckBox();
            this.uxTokenNameLabel = new Label();
            this.uxError = new FlatButton();
            this.uxTokenTagsContainer = new CollapsibleGroupBox2();
            this.uxTokenTags = new TokenTagsControl();
            this.uxTokenNameFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxNewTokenFlowPanel = new FlowPanel();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxSingleValued.SuspendLayout();
            this.uxMultiValued.SuspendLayout();
            this.uxTokenTagsContainer.SuspendLayout();
            this.uxTokenNameFlowPanelWithLabels.SuspendLayout();
            this.uxNewTokenFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTokenName
            // 
            resources.ApplyResources(this.uxTokenName, "uxTokenName");
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new System.EventHandler(this.HandleTokenNameTextChanged);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelpClick);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxErrorValidationStrip
            // 
            this.uxErrorValidationStrip.Items.AddRange(new ToolStripItem[] { this.uxErrorLabel });
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorValidationStrip, "uxErrorValidationStrip");
            // 
            // uxErrorLabel
            // 
            resources.ApplyResources(this.uxErrorLabel, "uxErrorLabel");
            this.uxErrorLabel.Name = "uxErrorLabel";
            // 
            // uxSingleValued
            // 
            resources.ApplyResources(this.uxSingleValued, "uxSingleValued");
            this.uxSingleValued.Controls.Add(this.uxValue);
            this.uxSingleValued.Name = "uxSingleValued";
            this.uxSingleValued.RightToLeftLayout = false;
            this.uxSingleValued.TabStop = false;
            // 
            // uxValue
            // 
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.BackColor = Color.Transparent;
            this.uxValue.CacheTokensForTextBox = false;
            this.uxValue.IsValidationWarning = false;
            this.uxValue.LoadChildrentActivityTokens = false;
            this.uxValue.Name = "uxValue";
            this.uxValue.RightToLeftLayout = false;
            this.uxValue.ShowTokenDialogItem = true;
            this.uxValue.SupportsGoToDefinition = false;
            this.uxValue.SupportsTokenEditor = true;
            this.uxValue.TokenMenuModifier = null;
            this.uxValue.ValidationError = Summaries.Validation;
            // 
            // uxMultiValued
            // 
            resources.ApplyResources(this.uxMultiValued, "uxMultiValued");
            this.uxMultiValued.Controls.Add(this.uxMultiValuedControl);
            this.uxMultiValued.Name = "uxMultiValued";
            this.uxMultiValued.RightToLeftLayout = false;
            this.uxMultiValued.TabStop = false;
            // 
            // uxMultiValuedControl
            // 
            this.uxMultiValuedControl.Activity = null;
            this.uxMultiValuedControl.AdditionalExcludeFilters = TokenMetaTypes.Internal | TokenMetaTypes.Hidden;
            this.uxMultiValuedControl.AllowReordering = true;
            this.uxMultiValuedControl.AlwaysIncludeFilter = TokenMetaTypes.None;
            resources.ApplyResources(this.uxMultiValuedControl, "uxMultiValuedControl");
            this.uxMultiValuedControl.AutoSizeHeight = false;
            this.uxMultiValuedControl.DisableFeatures = false;
            this.uxMultiValuedControl.HasControlLeftMargin = true;
            this.uxMultiValuedControl.IncludeActivityTokens = false;
            this.uxMultiValuedControl.LeaveSpaceForHiddenDeleteButton = false;
            this.uxMultiValuedControl.Name = "uxMultiValuedControl";
            this.uxMultiValuedControl.ReadOnly = false;
            this.uxMultiValuedControl.RightToLeftLayout = false;
            this.uxMultiValuedControl.ShowTokenButton = true;
            this.uxMultiValuedControl.ShowTokenDialogItem = true;
            this.uxMultiValuedControl.WrapEnterKeyNavigation = false;
            // 
            // uxCreateMVToken
            // 
            resources.ApplyResources(this.uxCreateMVToken, "uxCreateMVToken");
            this.uxCreateMVToken.Checked = true;
            this.uxCreateMVToken.CheckState = CheckState.Checked;
            this.uxCreateMVToken.Name = "uxCreateMVToken";
            this.uxCreateMVToken.UseVisualStyleBackColor = true;
            this.uxCreateMVToken.CheckedChanged += new System.EventHandler(this.HandleCreateMVTokenCheckedChanged);
            // 
            // uxTokenNameLabel
            // 
            resources.ApplyResources(this.uxTokenNameLabel, "uxTokenNameLabel");
            this.uxTokenNameLabel.Name = "uxTokenNameLabel";
            // 
            // uxError
            // 
            resources.ApplyResources(this.uxError, "uxError");
            this.uxError.BackColor = Color.FromArgb(192, 0, 0);
            this.uxError.DisabledAlpha = 200;
            this.uxError.Name = "uxError";
            this.uxError.RightToLeftLayout = false;
            this.uxError.Click += new System.EventHandler(this.HandleErrorWithCreateClick);
            // 
            // uxTokenTagsContainer
            // 
            resources.ApplyResources(this.uxTokenTagsContainer, "uxTokenTagsContainer");
            this.uxTokenTagsContainer.Controls.Add(this.uxTokenTags);
            this.uxTokenTagsContainer.Name = "uxTokenTagsContainer";
            this.uxTokenTagsContainer.ReadOnly = false;
            this.uxTokenTagsContainer.RightToLeftLayout = false;
            this.uxTokenTagsContainer.ExpandedChanged += new System.EventHandler(this.HandleTokenTagsContainerExpandedChanged);
            // 
            // uxTokenTags
            // 
            resources.ApplyResources(this.uxTokenTags, "uxTokenTags");
            this.uxTokenTags.MetaTypes = TokenMetaTypes.None;
            this.uxTokenTags.Name = "uxTokenTags";
            this.uxTokenTags.ReadOnly = false;
            this.uxTokenTags.RightToLeftLayout = false;
            // 
            // uxTokenNameFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxTokenNameFlowPanelWithLabels, "uxTokenNameFlowPanelWithLabels");
            this.uxTokenNameFlowPanelWithLabels.Control1 = this.uxNewTokenFlowPanel;
            this.uxTokenNameFlowPanelWithLabels.Controls.Add(this.uxNewTokenFlowPanel);
            this.uxTokenNameFlowPanelWithLabels.Controls.Add(this.uxTokenNameLabel);
            this.uxTokenNameFlowPanelWithLabels.Label1 = this.uxTokenNameLabel;
            this.uxTokenNameFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxTokenNameFlowPanelWithLabels.Name = "uxTokenNameFlowPanelWithLabels";
            // 
            // uxNewTokenFlowPanel
            // 
            resources.ApplyResources(this.uxNewTokenFlowPanel, "uxNewTokenFlowPanel");
            this.uxNewTokenFlowPanel.ArrangeByTabOrder = true;
            this.uxNewTokenFlowPanel.Controls.Add(this.uxTokenName);
            this.uxNewTokenFlowPanel.Controls.Add(this.uxError);
            this.uxNewTokenFlowPanel.Name = "uxNewTokenFlowPanel";
            this.uxNewTokenFlowPanel.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.First | FlowPanel.AutoResize.Fill;
            // 
            // CreateTokenDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxCreateMVToken);
            this.Controls.Add(this.uxMultiValued);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxSingleValued);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxTokenTagsContainer);
            this.Controls.Add(this.uxTokenNameFlowPanelWithLabels);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateTokenDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxSingleValued.ResumeLayout(false);
            this.uxMultiValued.ResumeLayout(false);
            this.uxTokenTagsContainer.ResumeLayout(false);
            this.uxTokenNameFlowPanelWithLabels.ResumeLayout(false);
            this.uxTokenNameFlowPanelWithLabels.PerformLayout();
            this.uxNewTokenFlowPanel.ResumeLayout(false);
            this.uxNewTokenFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
