namespace Obnevio.Workflow.Designer.UI
{
    public partial class WorkflowImportWizard : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowImportWizard));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle20 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle21 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle22 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle25 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle26 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle27 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle28 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxWorkflowsContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxWorkflowPublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxWorkflowOverwriteContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxWorkflowRenamePublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxWorkflowDontPublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxWorkflowPreviewContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxRulesContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxRulePublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxRuleRenamePublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxRuleDontPublishContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.uxRuleEnabledContextItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxWizard = new Obnevio.UI.Wizard.Wizard();
            this.uxProfilePage = new Obnevio.UI.Wizard.WizardPage();
            this.uxConnectionProfilesHeader = new Obnevio.UI.Wizard.Header();
            this.uxProfiles = new System.Windows.Forms.DataGridView();
            this.uxProfile = new Obnevio.UI.DataGridViewLfTextAndImageColumn();
            this.uxMigrateTo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxStartPage = new Obnevio.UI.Wizard.WizardPage();
            this.startInfoPage = new Obnevio.UI.Wizard.InfoPage();
            this.uxFinishPage = new Obnevio.UI.Wizard.WizardPage();
            this.finishInfoPage = new Obnevio.UI.Wizard.InfoContainer();
            this.uxOpenImportedWorkflowsCheckbox = new Obnevio.UI.LfCheckBox();
            this.uxSummaryPanel = new Obnevio.UI.FlowPanel();
            this.uxProfilesSummary = new Obnevio.UI.CollapsibleGroupBox2();
            this.uxAttachmentsSummary = new Obnevio.UI.CollapsibleGroupBox2();
            this.uxRulesSummary = new Obnevio.UI.CollapsibleGroupBox2();
            this.uxWorkflowsSummary = new Obnevio.UI.CollapsibleGroupBox2();
            this.uxPasswordPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxPasswordsRequiredHeader = new Obnevio.UI.Wizard.Header();
            this.uxPasswordGrid = new System.Windows.Forms.DataGridView();
            this.uxRefObjAuthObjNameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRefObjAuthObjTypeCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRefObjAuthObjWinAuthCol = new Obnevio.UI.DataGridViewLfCheckBoxColumn();
            this.uxRefObjAuthObjUserCol = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxRefObjAuthObjPassCol = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxAttachmentsPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxAttachmentsHeader = new Obnevio.UI.Wizard.Header();
            this.uxAttachments = new System.Windows.Forms.DataGridView();
            this.uxAttachmentOldName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxAttachmentType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxAttachmentLinkedWorkflows = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxAttachmentResponseColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxAttachmentNewName = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxRulesPage = new Obnevio.UI.Wizard.WizardPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.uxRuleWorkflowsGrid = new System.Windows.Forms.DataGridView();
            this.uxRuleWorkflowColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRulesPerWorkflowColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxCorrectedRulesPerWorkflowColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRuleNamesGrid = new Obnevio.UI.DataGridViewEx();
            this.uxRuleTypes = new System.Windows.Forms.DataGridViewImageColumn();
            this.uxRuleOldNames = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRulePublishEnabled = new Obnevio.UI.DataGridViewLfCheckBoxColumn();
            this.uxRuleActions = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxRuleNewNames = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.flowPanel2 = new Obnevio.UI.FlowPanel();
            this.uxApplyRuleAction = new System.Windows.Forms.LinkLabel();
            this.uxSetRulesLabel = new System.Windows.Forms.Label();
            this.uxSetRuleActionsList = new System.Windows.Forms.ComboBox();
            this.uxRulesHeader = new Obnevio.UI.Wizard.Header();
            this.uxConflictingWorkflowsPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxMissingCertificatesConflictingLabel = new System.Windows.Forms.Label();
            this.uxSetConflictingWorkflowsPanel = new Obnevio.UI.FlowPanel();
            this.uxApplyConflictingWorkflowAction = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.uxSetConflictingWorkflowActionsList = new System.Windows.Forms.ComboBox();
            this.uxConflictingWorkflowsHeader = new Obnevio.UI.Wizard.Header();
            this.uxConflictingWorkflowsGrid = new System.Windows.Forms.DataGridView();
            this.uxConflictingWorkflowOldNames = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxConflictingWorkflowActions = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxConflictingWorkflowNewNames = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxUnconflictingWorkflowsPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxMissingCertificatesUnconflictingLabel = new System.Windows.Forms.Label();
            this.uxSetWorkflowsPanel = new Obnevio.UI.FlowPanel();
            this.uxApplyNoConflictWorkflowAction = new System.Windows.Forms.LinkLabel();
            this.uxSetWorkflowsLabel = new System.Windows.Forms.Label();
            this.uxSetWorkflowActionsList = new System.Windows.Forms.ComboBox();
            this.uxWorkflowsHeader = new Obnevio.UI.Wizard.Header();
            this.uxUnconflictingWorkflowsGrid = new System.Windows.Forms.DataGridView();
            this.uxWorkflowOldNames = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxWorkflowActions = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxWorkflowNewNames = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn3 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn4 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn5 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn16 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn6 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn17 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn18 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn19 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn20 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn7 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn21 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn8 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn22 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn9 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn23 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn10 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxWorkflowsContextMenu.SuspendLayout();
            this.uxRulesContextMenu.SuspendLayout();
            this.uxWizard.SuspendLayout();
            this.uxProfilePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxProfiles)).BeginInit();
            this.uxStartPage.SuspendLayout();
            this.uxFinishPage.SuspendLayout();
            this.finishInfoPage.SuspendLayout();
            this.uxSummaryPanel.SuspendLayout();
            this.uxPasswordPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPasswordGrid)).BeginInit();
            this.uxAttachmentsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxAttachments)).BeginInit();
            this.uxRulesPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleWorkflowsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleNamesGrid)).BeginInit();
            this.flowPanel2.SuspendLayout();
            this.uxConflictingWorkflowsPage.SuspendLayout();
            this.uxSetConflictingWorkflowsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxConflictingWorkflowsGrid)).BeginInit();
            this.uxUnconflictingWorkflowsPage.SuspendLayout();
            this.uxSetWorkflowsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxUnconflictingWorkflowsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // uxWorkflowsContextMenu
            // 
            this.uxWorkflowsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxWorkflowPublishContextItem,
            this.uxWorkflowOverwriteContextItem,
            this.uxWorkflowRenamePublishContextItem,
            this.uxWorkflowDontPublishContextItem,
            this.uxWorkflowPreviewContextItem});
            this.uxWorkflowsContextMenu.Name = "uxWorkflowsContextMenu";
            this.uxWorkflowsContextMenu.ShowCheckMargin = true;
            this.uxWorkflowsContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this.uxWorkflowsContextMenu, "uxWorkflowsContextMenu");
            // 
            // uxWorkflowPublishContextItem
            // 
            this.uxWorkflowPublishContextItem.Name = "uxWorkflowPublishContextItem";
            resources.ApplyResources(this.uxWorkflowPublishContextItem, "uxWorkflowPublishContextItem");
            this.uxWorkflowPublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxWorkflowOverwriteContextItem
            // 
            this.uxWorkflowOverwriteContextItem.Name = "uxWorkflowOverwriteContextItem";
            resources.ApplyResources(this.uxWorkflowOverwriteContextItem, "uxWorkflowOverwriteContextItem");
            this.uxWorkflowOverwriteContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxWorkflowRenamePublishContextItem
            // 
            this.uxWorkflowRenamePublishContextItem.Name = "uxWorkflowRenamePublishContextItem";
            resources.ApplyResources(this.uxWorkflowRenamePublishContextItem, "uxWorkflowRenamePublishContextItem");
            this.uxWorkflowRenamePublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxWorkflowDontPublishContextItem
            // 
            this.uxWorkflowDontPublishContextItem.Name = "uxWorkflowDontPublishContextItem";
            resources.ApplyResources(this.uxWorkflowDontPublishContextItem, "uxWorkflowDontPublishContextItem");
            this.uxWorkflowDontPublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxWorkflowPreviewContextItem
            // 
            this.uxWorkflowPreviewContextItem.Name = "uxWorkflowPreviewContextItem";
            resources.ApplyResources(this.uxWorkflowPreviewContextItem, "uxWorkflowPreviewContextItem");
            this.uxWorkflowPreviewContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxRulesContextMenu
            // 
            this.uxRulesContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxRulePublishContextItem,
            this.uxRuleRenamePublishContextItem,
            this.uxRuleDontPublishContextItem,
            this.toolStripSeparator1,
            this.uxRuleEnabledContextItem});
            this.uxRulesContextMenu.Name = "uxRulesContextMenu";
            this.uxRulesContextMenu.ShowCheckMargin = true;
            this.uxRulesContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this.uxRulesContextMenu, "uxRulesContextMenu");
            // 
            // uxRulePublishContextItem
            // 
            this.uxRulePublishContextItem.Name = "uxRulePublishContextItem";
            resources.ApplyResources(this.uxRulePublishContextItem, "uxRulePublishContextItem");
            this.uxRulePublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxRuleRenamePublishContextItem
            // 
            this.uxRuleRenamePublishContextItem.Name = "uxRuleRenamePublishContextItem";
            resources.ApplyResources(this.uxRuleRenamePublishContextItem, "uxRuleRenamePublishContextItem");
            this.uxRuleRenamePublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // uxRuleDontPublishContextItem
            // 
            this.uxRuleDontPublishContextItem.Name = "uxRuleDontPublishContextItem";
            resources.ApplyResources(this.uxRuleDontPublishContextItem, "uxRuleDontPublishContextItem");
            this.uxRuleDontPublishContextItem.Click += new System.EventHandler(this.uxContextItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // uxRuleEnabledContextItem
            // 
            this.uxRuleEnabledContextItem.Name = "uxRuleEnabledContextItem";
            resources.ApplyResources(this.uxRuleEnabledContextItem, "uxRuleEnabledContextItem");
            this.uxRuleEnabledContextItem.Click += new System.EventHandler(this.uxRuleEnabledContextItem_Click);
            // 
            // uxWizard
            // 
            resources.ApplyResources(this.uxWizard, "uxWizard");
            this.uxWizard.Controls.Add(this.uxProfilePage);
            this.uxWizard.Controls.Add(this.uxStartPage);
            this.uxWizard.Controls.Add(this.uxFinishPage);
            this.uxWizard.Controls.Add(this.uxPasswordPage);
            this.uxWizard.Controls.Add(this.uxAttachmentsPage);
            this.uxWizard.Controls.Add(this.uxRulesPage);
            this.uxWizard.Controls.Add(this.uxConflictingWorkflowsPage);
            this.uxWizard.Controls.Add(this.uxUnconflictingWorkflowsPage);
            this.uxWizard.Name = "uxWizard";
            this.uxWizard.PageHeaderImage = null;
            this.uxWizard.PageIndex = 1;
            this.uxWizard.Pages.AddRange(new Obnevio.UI.Wizard.WizardPage[] {
            this.uxStartPage,
            this.uxProfilePage,
            this.uxUnconflictingWorkflowsPage,
            this.uxConflictingWorkflowsPage,
            this.uxRulesPage,
            this.uxAttachmentsPage,
            this.uxPasswordPage,
            this.uxFinishPage});
            this.uxWizard.RightToLeftLayout = false;
            this.uxWizard.ShowHelpButton = true;
            this.uxWizard.ShowPageHeaderImage = true;
            // 
            // uxProfilePage
            // 
            this.uxProfilePage.Controls.Add(this.uxConnectionProfilesHeader);
            this.uxProfilePage.Controls.Add(this.uxProfiles);
            resources.ApplyResources(this.uxProfilePage, "uxProfilePage");
            this.uxProfilePage.Image = null;
            this.uxProfilePage.IsFinishPage = false;
            this.uxProfilePage.Name = "uxProfilePage";
            this.uxProfilePage.RightToLeftLayout = false;
            this.uxProfilePage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxProfilePage.ShowFromBack += new System.EventHandler(this.HandleProfileMigrationPageShow);
            this.uxProfilePage.ShowFromNext += new System.EventHandler(this.HandleProfileMigrationPageShow);
            // 
            // uxConnectionProfilesHeader
            // 
            this.uxConnectionProfilesHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxConnectionProfilesHeader.CausesValidation = false;
            resources.ApplyResources(this.uxConnectionProfilesHeader, "uxConnectionProfilesHeader");
            this.uxConnectionProfilesHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxConnectionProfilesHeader.Image")));
            this.uxConnectionProfilesHeader.Name = "uxConnectionProfilesHeader";
            this.uxConnectionProfilesHeader.RightToLeftLayout = false;
            this.uxConnectionProfilesHeader.TabStop = false;
            // 
            // uxProfiles
            // 
            this.uxProfiles.AllowUserToAddRows = false;
            this.uxProfiles.AllowUserToDeleteRows = false;
            this.uxProfiles.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxProfiles, "uxProfiles");
            this.uxProfiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxProfiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxProfile,
            this.uxMigrateTo});
            this.uxProfiles.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxProfiles.MultiSelect = false;
            this.uxProfiles.Name = "uxProfiles";
            this.uxProfiles.RowHeadersVisible = false;
            this.uxProfiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxProfiles.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxProfiles_CellEndEdit);
            this.uxProfiles.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uxProfiles_CellFormatting);
            this.uxProfiles.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxProfiles_CellValueChanged);
            this.uxProfiles.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.uxProfiles_DataError);
            this.uxProfiles.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.uxProfiles_EditingControlShowing);
            this.uxProfiles.SelectionChanged += new System.EventHandler(this.uxProfiles_SelectionChanged);
            this.uxProfiles.Sorted += new System.EventHandler(this.HandleGridSorted);
            // 
            // uxProfile
            // 
            this.uxProfile.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxProfile.FillWeight = 0.8808294F;
            resources.ApplyResources(this.uxProfile, "uxProfile");
            this.uxProfile.Image = null;
            this.uxProfile.Name = "uxProfile";
            this.uxProfile.ReadOnly = true;
            this.uxProfile.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // uxMigrateTo
            // 
            this.uxMigrateTo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxMigrateTo.FillWeight = 2.119172F;
            resources.ApplyResources(this.uxMigrateTo, "uxMigrateTo");
            this.uxMigrateTo.Name = "uxMigrateTo";
            // 
            // uxStartPage
            // 
            this.uxStartPage.Controls.Add(this.startInfoPage);
            resources.ApplyResources(this.uxStartPage, "uxStartPage");
            this.uxStartPage.Image = null;
            this.uxStartPage.IsFinishPage = false;
            this.uxStartPage.Name = "uxStartPage";
            this.uxStartPage.RightToLeftLayout = false;
            this.uxStartPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            // 
            // startInfoPage
            // 
            this.startInfoPage.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.startInfoPage, "startInfoPage");
            this.startInfoPage.Image = ((System.Drawing.Image)(resources.GetObject("startInfoPage.Image")));
            this.startInfoPage.Name = "startInfoPage";
            this.startInfoPage.RightToLeftLayout = false;
            // 
            // uxFinishPage
            // 
            this.uxFinishPage.Controls.Add(this.finishInfoPage);
            resources.ApplyResources(this.uxFinishPage, "uxFinishPage");
            this.uxFinishPage.Image = null;
            this.uxFinishPage.IsFinishPage = true;
            this.uxFinishPage.Name = "uxFinishPage";
            this.uxFinishPage.RightToLeftLayout = false;
            this.uxFinishPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxFinishPage.ShowFromNext += new System.EventHandler(this.HandleFinishPageShowFromNext);
            // 
            // finishInfoPage
            // 
            this.finishInfoPage.BackColor = System.Drawing.SystemColors.Window;
            this.finishInfoPage.Controls.Add(this.uxOpenImportedWorkflowsCheckbox);
            this.finishInfoPage.Controls.Add(this.uxSummaryPanel);
            resources.ApplyResources(this.finishInfoPage, "finishInfoPage");
            this.finishInfoPage.Image = ((System.Drawing.Image)(resources.GetObject("finishInfoPage.Image")));
            this.finishInfoPage.Name = "finishInfoPage";
            this.finishInfoPage.RightToLeftLayout = false;
            // 
            // uxOpenImportedWorkflowsCheckbox
            // 
            resources.ApplyResources(this.uxOpenImportedWorkflowsCheckbox, "uxOpenImportedWorkflowsCheckbox");
            this.uxOpenImportedWorkflowsCheckbox.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxOpenImportedWorkflowsCheckbox.Checked = false;
            this.uxOpenImportedWorkflowsCheckbox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxOpenImportedWorkflowsCheckbox.Image = null;
            this.uxOpenImportedWorkflowsCheckbox.Name = "uxOpenImportedWorkflowsCheckbox";
            this.uxOpenImportedWorkflowsCheckbox.RightToLeftLayout = false;
            this.uxOpenImportedWorkflowsCheckbox.ThreeState = false;
            // 
            // uxSummaryPanel
            // 
            resources.ApplyResources(this.uxSummaryPanel, "uxSummaryPanel");
            this.uxSummaryPanel.ArrangeByTabOrder = true;
            this.uxSummaryPanel.Controls.Add(this.uxProfilesSummary);
            this.uxSummaryPanel.Controls.Add(this.uxAttachmentsSummary);
            this.uxSummaryPanel.Controls.Add(this.uxRulesSummary);
            this.uxSummaryPanel.Controls.Add(this.uxWorkflowsSummary);
            this.uxSummaryPanel.Name = "uxSummaryPanel";
            this.uxSummaryPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.uxSummaryPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.GrowAndShrink;
            // 
            // uxProfilesSummary
            // 
            resources.ApplyResources(this.uxProfilesSummary, "uxProfilesSummary");
            this.uxProfilesSummary.Name = "uxProfilesSummary";
            this.uxProfilesSummary.ReadOnly = false;
            this.uxProfilesSummary.RightToLeftLayout = false;
            // 
            // uxAttachmentsSummary
            // 
            resources.ApplyResources(this.uxAttachmentsSummary, "uxAttachmentsSummary");
            this.uxAttachmentsSummary.Name = "uxAttachmentsSummary";
            this.uxAttachmentsSummary.ReadOnly = false;
            this.uxAttachmentsSummary.RightToLeftLayout = false;
            // 
            // uxRulesSummary
            // 
            resources.ApplyResources(this.uxRulesSummary, "uxRulesSummary");
            this.uxRulesSummary.Name = "uxRulesSummary";
            this.uxRulesSummary.ReadOnly = false;
            this.uxRulesSummary.RightToLeftLayout = false;
            // 
            // uxWorkflowsSummary
            // 
            resources.ApplyResources(this.uxWorkflowsSummary, "uxWorkflowsSummary");
            this.uxWorkflowsSummary.Name = "uxWorkflowsSummary";
            this.uxWorkflowsSummary.ReadOnly = false;
            this.uxWorkflowsSummary.RightToLeftLayout = false;
            // 
            // uxPasswordPage
            // 
            this.uxPasswordPage.Controls.Add(this.uxPasswordsRequiredHeader);
            this.uxPasswordPage.Controls.Add(this.uxPasswordGrid);
            resources.ApplyResources(this.uxPasswordPage, "uxPasswordPage");
            this.uxPasswordPage.Image = null;
            this.uxPasswordPage.IsFinishPage = false;
            this.uxPasswordPage.Name = "uxPasswordPage";
            this.uxPasswordPage.RightToLeftLayout = false;
            this.uxPasswordPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxPasswordPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxPasswordPage.ShowFromBack += new System.EventHandler(this.HandleReferencedObjectAuthPageShown);
            this.uxPasswordPage.ShowFromNext += new System.EventHandler(this.HandleReferencedObjectAuthPageShown);
            // 
            // uxPasswordsRequiredHeader
            // 
            this.uxPasswordsRequiredHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxPasswordsRequiredHeader.CausesValidation = false;
            resources.ApplyResources(this.uxPasswordsRequiredHeader, "uxPasswordsRequiredHeader");
            this.uxPasswordsRequiredHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxPasswordsRequiredHeader.Image")));
            this.uxPasswordsRequiredHeader.Name = "uxPasswordsRequiredHeader";
            this.uxPasswordsRequiredHeader.RightToLeftLayout = false;
            this.uxPasswordsRequiredHeader.TabStop = false;
            // 
            // uxPasswordGrid
            // 
            this.uxPasswordGrid.AllowUserToAddRows = false;
            this.uxPasswordGrid.AllowUserToDeleteRows = false;
            this.uxPasswordGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxPasswordGrid, "uxPasswordGrid");
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxPasswordGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxPasswordGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxPasswordGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxRefObjAuthObjNameCol,
            this.uxRefObjAuthObjTypeCol,
            this.uxRefObjAuthObjWinAuthCol,
            this.uxRefObjAuthObjUserCol,
            this.uxRefObjAuthObjPassCol});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxPasswordGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxPasswordGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxPasswordGrid.MultiSelect = false;
            this.uxPasswordGrid.Name = "uxPasswordGrid";
            this.uxPasswordGrid.RowHeadersVisible = false;
            this.uxPasswordGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxPasswordGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxPasswordGrid_CellEndEdit);
            this.uxPasswordGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.HandlePasswordGridCellValueChanged);
            this.uxPasswordGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnCellDirtyStateChanged);
            // 
            // uxRefObjAuthObjNameCol
            // 
            resources.ApplyResources(this.uxRefObjAuthObjNameCol, "uxRefObjAuthObjNameCol");
            this.uxRefObjAuthObjNameCol.Name = "uxRefObjAuthObjNameCol";
            this.uxRefObjAuthObjNameCol.ReadOnly = true;
            // 
            // uxRefObjAuthObjTypeCol
            // 
            resources.ApplyResources(this.uxRefObjAuthObjTypeCol, "uxRefObjAuthObjTypeCol");
            this.uxRefObjAuthObjTypeCol.Name = "uxRefObjAuthObjTypeCol";
            this.uxRefObjAuthObjTypeCol.ReadOnly = true;
            this.uxRefObjAuthObjTypeCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxRefObjAuthObjWinAuthCol
            // 
            this.uxRefObjAuthObjWinAuthCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxRefObjAuthObjWinAuthCol, "uxRefObjAuthObjWinAuthCol");
            this.uxRefObjAuthObjWinAuthCol.Name = "uxRefObjAuthObjWinAuthCol";
            this.uxRefObjAuthObjWinAuthCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxRefObjAuthObjWinAuthCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxRefObjAuthObjUserCol
            // 
            resources.ApplyResources(this.uxRefObjAuthObjUserCol, "uxRefObjAuthObjUserCol");
            this.uxRefObjAuthObjUserCol.MaxInputLength = 32767;
            this.uxRefObjAuthObjUserCol.Name = "uxRefObjAuthObjUserCol";
            this.uxRefObjAuthObjUserCol.PasswordColumn = false;
            this.uxRefObjAuthObjUserCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxRefObjAuthObjUserCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxRefObjAuthObjPassCol
            // 
            this.uxRefObjAuthObjPassCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxRefObjAuthObjPassCol, "uxRefObjAuthObjPassCol");
            this.uxRefObjAuthObjPassCol.MaxInputLength = 32767;
            this.uxRefObjAuthObjPassCol.Name = "uxRefObjAuthObjPassCol";
            this.uxRefObjAuthObjPassCol.PasswordColumn = false;
            this.uxRefObjAuthObjPassCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxRefObjAuthObjPassCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxAttachmentsPage
            // 
            this.uxAttachmentsPage.Controls.Add(this.uxAttachmentsHeader);
            this.uxAttachmentsPage.Controls.Add(this.uxAttachments);
            resources.ApplyResources(this.uxAttachmentsPage, "uxAttachmentsPage");
            this.uxAttachmentsPage.Image = null;
            this.uxAttachmentsPage.IsFinishPage = false;
            this.uxAttachmentsPage.Name = "uxAttachmentsPage";
            this.uxAttachmentsPage.RightToLeftLayout = false;
            this.uxAttachmentsPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxAttachmentsPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxAttachmentsPage.ShowFromBack += new System.EventHandler(this.HandleAttachmentsPageShow);
            this.uxAttachmentsPage.ShowFromNext += new System.EventHandler(this.HandleAttachmentsPageShow);
            // 
            // uxAttachmentsHeader
            // 
            this.uxAttachmentsHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxAttachmentsHeader.CausesValidation = false;
            resources.ApplyResources(this.uxAttachmentsHeader, "uxAttachmentsHeader");
            this.uxAttachmentsHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxAttachmentsHeader.Image")));
            this.uxAttachmentsHeader.Name = "uxAttachmentsHeader";
            this.uxAttachmentsHeader.RightToLeftLayout = false;
            this.uxAttachmentsHeader.TabStop = false;
            // 
            // uxAttachments
            // 
            this.uxAttachments.AllowUserToAddRows = false;
            this.uxAttachments.AllowUserToDeleteRows = false;
            this.uxAttachments.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxAttachments, "uxAttachments");
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxAttachments.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.uxAttachments.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxAttachments.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxAttachmentOldName,
            this.uxAttachmentType,
            this.uxAttachmentLinkedWorkflows,
            this.uxAttachmentResponseColumn,
            this.uxAttachmentNewName});
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxAttachments.DefaultCellStyle = dataGridViewCellStyle4;
            this.uxAttachments.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxAttachments.MultiSelect = false;
            this.uxAttachments.Name = "uxAttachments";
            this.uxAttachments.RowHeadersVisible = false;
            this.uxAttachments.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxAttachments.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxAttachments_CellValueChanged);
            this.uxAttachments.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnCellDirtyStateChanged);
            this.uxAttachments.Click += new System.EventHandler(this.ClickedGrid);
            // 
            // uxAttachmentOldName
            // 
            resources.ApplyResources(this.uxAttachmentOldName, "uxAttachmentOldName");
            this.uxAttachmentOldName.Name = "uxAttachmentOldName";
            this.uxAttachmentOldName.ReadOnly = true;
            // 
            // uxAttachmentType
            // 
            resources.ApplyResources(this.uxAttachmentType, "uxAttachmentType");
            this.uxAttachmentType.Name = "uxAttachmentType";
            this.uxAttachmentType.ReadOnly = true;
            this.uxAttachmentType.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxAttachmentLinkedWorkflows
            // 
            resources.ApplyResources(this.uxAttachmentLinkedWorkflows, "uxAttachmentLinkedWorkflows");
            this.uxAttachmentLinkedWorkflows.Name = "uxAttachmentLinkedWorkflows";
            this.uxAttachmentLinkedWorkflows.ReadOnly = true;
            // 
            // uxAttachmentResponseColumn
            // 
            resources.ApplyResources(this.uxAttachmentResponseColumn, "uxAttachmentResponseColumn");
            this.uxAttachmentResponseColumn.Name = "uxAttachmentResponseColumn";
            this.uxAttachmentResponseColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxAttachmentNewName
            // 
            this.uxAttachmentNewName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxAttachmentNewName, "uxAttachmentNewName");
            this.uxAttachmentNewName.MaxInputLength = 32767;
            this.uxAttachmentNewName.Name = "uxAttachmentNewName";
            this.uxAttachmentNewName.PasswordColumn = false;
            this.uxAttachmentNewName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxAttachmentNewName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxRulesPage
            // 
            this.uxRulesPage.Controls.Add(this.splitContainer1);
            this.uxRulesPage.Controls.Add(this.flowPanel2);
            this.uxRulesPage.Controls.Add(this.uxRulesHeader);
            resources.ApplyResources(this.uxRulesPage, "uxRulesPage");
            this.uxRulesPage.Image = null;
            this.uxRulesPage.IsFinishPage = false;
            this.uxRulesPage.Name = "uxRulesPage";
            this.uxRulesPage.RightToLeftLayout = false;
            this.uxRulesPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxRulesPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxRulesPage.ShowFromBack += new System.EventHandler(this.HandleRenameRulesPageShow);
            this.uxRulesPage.ShowFromNext += new System.EventHandler(this.HandleRenameRulesPageShow);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.uxRuleWorkflowsGrid);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.uxRuleNamesGrid);
            // 
            // uxRuleWorkflowsGrid
            // 
            this.uxRuleWorkflowsGrid.AllowUserToAddRows = false;
            this.uxRuleWorkflowsGrid.AllowUserToDeleteRows = false;
            this.uxRuleWorkflowsGrid.AllowUserToResizeRows = false;
            this.uxRuleWorkflowsGrid.BackgroundColor = System.Drawing.Color.White;
            this.uxRuleWorkflowsGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxRuleWorkflowsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxRuleWorkflowsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxRuleWorkflowColumn,
            this.uxRulesPerWorkflowColumn,
            this.uxCorrectedRulesPerWorkflowColumn});
            resources.ApplyResources(this.uxRuleWorkflowsGrid, "uxRuleWorkflowsGrid");
            this.uxRuleWorkflowsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.uxRuleWorkflowsGrid.Name = "uxRuleWorkflowsGrid";
            this.uxRuleWorkflowsGrid.RowHeadersVisible = false;
            this.uxRuleWorkflowsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxRuleWorkflowsGrid.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.uxRuleWorkflows_RowPrePaint);
            this.uxRuleWorkflowsGrid.SelectionChanged += new System.EventHandler(this.uxRuleWorkflows_SelectionChanged);
            this.uxRuleWorkflowsGrid.Sorted += new System.EventHandler(this.HandleGridSorted);
            this.uxRuleWorkflowsGrid.Click += new System.EventHandler(this.ClickedGrid);
            // 
            // uxRuleWorkflowColumn
            // 
            this.uxRuleWorkflowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxRuleWorkflowColumn, "uxRuleWorkflowColumn");
            this.uxRuleWorkflowColumn.Name = "uxRuleWorkflowColumn";
            this.uxRuleWorkflowColumn.ReadOnly = true;
            // 
            // uxRulesPerWorkflowColumn
            // 
            this.uxRulesPerWorkflowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.uxRulesPerWorkflowColumn.DefaultCellStyle = dataGridViewCellStyle7;
            resources.ApplyResources(this.uxRulesPerWorkflowColumn, "uxRulesPerWorkflowColumn");
            this.uxRulesPerWorkflowColumn.Name = "uxRulesPerWorkflowColumn";
            this.uxRulesPerWorkflowColumn.ReadOnly = true;
            // 
            // uxCorrectedRulesPerWorkflowColumn
            // 
            this.uxCorrectedRulesPerWorkflowColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.uxCorrectedRulesPerWorkflowColumn.DefaultCellStyle = dataGridViewCellStyle8;
            resources.ApplyResources(this.uxCorrectedRulesPerWorkflowColumn, "uxCorrectedRulesPerWorkflowColumn");
            this.uxCorrectedRulesPerWorkflowColumn.Name = "uxCorrectedRulesPerWorkflowColumn";
            this.uxCorrectedRulesPerWorkflowColumn.ReadOnly = true;
            // 
            // uxRuleNamesGrid
            // 
            this.uxRuleNamesGrid.AllowUserToAddRows = false;
            this.uxRuleNamesGrid.AllowUserToDeleteRows = false;
            this.uxRuleNamesGrid.AllowUserToResizeRows = false;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle9.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxRuleNamesGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle9;
            this.uxRuleNamesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxRuleNamesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxRuleTypes,
            this.uxRuleOldNames,
            this.uxRulePublishEnabled,
            this.uxRuleActions,
            this.uxRuleNewNames});
            this.uxRuleNamesGrid.CustomSecondarySortColumn = null;
            this.uxRuleNamesGrid.CustomSecondarySortDescending = true;
            this.uxRuleNamesGrid.CustomSortColumn = null;
            this.uxRuleNamesGrid.CustomSortDescending = true;
            this.uxRuleNamesGrid.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            resources.ApplyResources(this.uxRuleNamesGrid, "uxRuleNamesGrid");
            this.uxRuleNamesGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxRuleNamesGrid.Name = "uxRuleNamesGrid";
            this.uxRuleNamesGrid.RowHeadersVisible = false;
            this.uxRuleNamesGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxRuleNamesGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxWorkflowRules_CellValueChanged);
            this.uxRuleNamesGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnCellDirtyStateChanged);
            this.uxRuleNamesGrid.Sorted += new System.EventHandler(this.HandleGridSorted);
            this.uxRuleNamesGrid.Click += new System.EventHandler(this.ClickedGrid);
            this.uxRuleNamesGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleRenameKeyDown);
            // 
            // uxRuleTypes
            // 
            resources.ApplyResources(this.uxRuleTypes, "uxRuleTypes");
            this.uxRuleTypes.Name = "uxRuleTypes";
            this.uxRuleTypes.ReadOnly = true;
            this.uxRuleTypes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxRuleOldNames
            // 
            resources.ApplyResources(this.uxRuleOldNames, "uxRuleOldNames");
            this.uxRuleOldNames.Name = "uxRuleOldNames";
            this.uxRuleOldNames.ReadOnly = true;
            // 
            // uxRulePublishEnabled
            // 
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.uxRulePublishEnabled.DefaultCellStyle = dataGridViewCellStyle13;
            resources.ApplyResources(this.uxRulePublishEnabled, "uxRulePublishEnabled");
            this.uxRulePublishEnabled.Name = "uxRulePublishEnabled";
            this.uxRulePublishEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxRulePublishEnabled.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxRuleActions
            // 
            resources.ApplyResources(this.uxRuleActions, "uxRuleActions");
            this.uxRuleActions.Name = "uxRuleActions";
            this.uxRuleActions.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxRuleActions.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxRuleNewNames
            // 
            this.uxRuleNewNames.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxRuleNewNames, "uxRuleNewNames");
            this.uxRuleNewNames.MaxInputLength = 32767;
            this.uxRuleNewNames.Name = "uxRuleNewNames";
            this.uxRuleNewNames.PasswordColumn = false;
            this.uxRuleNewNames.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxRuleNewNames.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // flowPanel2
            // 
            resources.ApplyResources(this.flowPanel2, "flowPanel2");
            this.flowPanel2.ArrangeByTabOrder = true;
            this.flowPanel2.Controls.Add(this.uxApplyRuleAction);
            this.flowPanel2.Controls.Add(this.uxSetRulesLabel);
            this.flowPanel2.Controls.Add(this.uxSetRuleActionsList);
            this.flowPanel2.Name = "flowPanel2";
            this.flowPanel2.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Grow;
            // 
            // uxApplyRuleAction
            // 
            resources.ApplyResources(this.uxApplyRuleAction, "uxApplyRuleAction");
            this.uxApplyRuleAction.Name = "uxApplyRuleAction";
            this.uxApplyRuleAction.TabStop = true;
            this.uxApplyRuleAction.VisitedLinkColor = System.Drawing.Color.Blue;
            this.uxApplyRuleAction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxApplyRuleAction_LinkClicked);
            // 
            // uxSetRulesLabel
            // 
            resources.ApplyResources(this.uxSetRulesLabel, "uxSetRulesLabel");
            this.uxSetRulesLabel.Name = "uxSetRulesLabel";
            // 
            // uxSetRuleActionsList
            // 
            resources.ApplyResources(this.uxSetRuleActionsList, "uxSetRuleActionsList");
            this.uxSetRuleActionsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxSetRuleActionsList.FormattingEnabled = true;
            this.uxSetRuleActionsList.Name = "uxSetRuleActionsList";
            // 
            // uxRulesHeader
            // 
            this.uxRulesHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxRulesHeader.CausesValidation = false;
            resources.ApplyResources(this.uxRulesHeader, "uxRulesHeader");
            this.uxRulesHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxRulesHeader.Image")));
            this.uxRulesHeader.Name = "uxRulesHeader";
            this.uxRulesHeader.RightToLeftLayout = false;
            this.uxRulesHeader.TabStop = false;
            // 
            // uxConflictingWorkflowsPage
            // 
            this.uxConflictingWorkflowsPage.Controls.Add(this.uxMissingCertificatesConflictingLabel);
            this.uxConflictingWorkflowsPage.Controls.Add(this.uxSetConflictingWorkflowsPanel);
            this.uxConflictingWorkflowsPage.Controls.Add(this.uxConflictingWorkflowsHeader);
            this.uxConflictingWorkflowsPage.Controls.Add(this.uxConflictingWorkflowsGrid);
            resources.ApplyResources(this.uxConflictingWorkflowsPage, "uxConflictingWorkflowsPage");
            this.uxConflictingWorkflowsPage.Image = null;
            this.uxConflictingWorkflowsPage.IsFinishPage = false;
            this.uxConflictingWorkflowsPage.Name = "uxConflictingWorkflowsPage";
            this.uxConflictingWorkflowsPage.RightToLeftLayout = false;
            this.uxConflictingWorkflowsPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxConflictingWorkflowsPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxConflictingWorkflowsPage.ShowFromBack += new System.EventHandler(this.HandleRenameWorkflowPageShow);
            this.uxConflictingWorkflowsPage.ShowFromNext += new System.EventHandler(this.HandleRenameWorkflowPageShow);
            // 
            // uxMissingCertificatesConflictingLabel
            // 
            this.uxMissingCertificatesConflictingLabel.AutoEllipsis = true;
            resources.ApplyResources(this.uxMissingCertificatesConflictingLabel, "uxMissingCertificatesConflictingLabel");
            this.uxMissingCertificatesConflictingLabel.Name = "uxMissingCertificatesConflictingLabel";
            // 
            // uxSetConflictingWorkflowsPanel
            // 
            resources.ApplyResources(this.uxSetConflictingWorkflowsPanel, "uxSetConflictingWorkflowsPanel");
            this.uxSetConflictingWorkflowsPanel.ArrangeByTabOrder = true;
            this.uxSetConflictingWorkflowsPanel.Controls.Add(this.uxApplyConflictingWorkflowAction);
            this.uxSetConflictingWorkflowsPanel.Controls.Add(this.label3);
            this.uxSetConflictingWorkflowsPanel.Controls.Add(this.uxSetConflictingWorkflowActionsList);
            this.uxSetConflictingWorkflowsPanel.Name = "uxSetConflictingWorkflowsPanel";
            this.uxSetConflictingWorkflowsPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Grow;
            // 
            // uxApplyConflictingWorkflowAction
            // 
            resources.ApplyResources(this.uxApplyConflictingWorkflowAction, "uxApplyConflictingWorkflowAction");
            this.uxApplyConflictingWorkflowAction.Name = "uxApplyConflictingWorkflowAction";
            this.uxApplyConflictingWorkflowAction.TabStop = true;
            this.uxApplyConflictingWorkflowAction.VisitedLinkColor = System.Drawing.Color.Blue;
            this.uxApplyConflictingWorkflowAction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxApplyWorkflowAction_LinkClicked);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxSetConflictingWorkflowActionsList
            // 
            resources.ApplyResources(this.uxSetConflictingWorkflowActionsList, "uxSetConflictingWorkflowActionsList");
            this.uxSetConflictingWorkflowActionsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxSetConflictingWorkflowActionsList.FormattingEnabled = true;
            this.uxSetConflictingWorkflowActionsList.Name = "uxSetConflictingWorkflowActionsList";
            // 
            // uxConflictingWorkflowsHeader
            // 
            this.uxConflictingWorkflowsHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxConflictingWorkflowsHeader.CausesValidation = false;
            resources.ApplyResources(this.uxConflictingWorkflowsHeader, "uxConflictingWorkflowsHeader");
            this.uxConflictingWorkflowsHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxConflictingWorkflowsHeader.Image")));
            this.uxConflictingWorkflowsHeader.Name = "uxConflictingWorkflowsHeader";
            this.uxConflictingWorkflowsHeader.RightToLeftLayout = false;
            this.uxConflictingWorkflowsHeader.TabStop = false;
            // 
            // uxConflictingWorkflowsGrid
            // 
            this.uxConflictingWorkflowsGrid.AllowUserToAddRows = false;
            this.uxConflictingWorkflowsGrid.AllowUserToDeleteRows = false;
            this.uxConflictingWorkflowsGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxConflictingWorkflowsGrid, "uxConflictingWorkflowsGrid");
            this.uxConflictingWorkflowsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxConflictingWorkflowsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxConflictingWorkflowOldNames,
            this.uxConflictingWorkflowActions,
            this.uxConflictingWorkflowNewNames});
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle10.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle10.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle10.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxConflictingWorkflowsGrid.DefaultCellStyle = dataGridViewCellStyle10;
            this.uxConflictingWorkflowsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxConflictingWorkflowsGrid.Name = "uxConflictingWorkflowsGrid";
            this.uxConflictingWorkflowsGrid.RowHeadersVisible = false;
            this.uxConflictingWorkflowsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxConflictingWorkflowsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxWorkflowNames_CellValueChanged);
            this.uxConflictingWorkflowsGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnCellDirtyStateChanged);
            this.uxConflictingWorkflowsGrid.Sorted += new System.EventHandler(this.HandleGridSorted);
            this.uxConflictingWorkflowsGrid.Click += new System.EventHandler(this.ClickedGrid);
            this.uxConflictingWorkflowsGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleRenameKeyDown);
            // 
            // uxConflictingWorkflowOldNames
            // 
            resources.ApplyResources(this.uxConflictingWorkflowOldNames, "uxConflictingWorkflowOldNames");
            this.uxConflictingWorkflowOldNames.Name = "uxConflictingWorkflowOldNames";
            this.uxConflictingWorkflowOldNames.ReadOnly = true;
            // 
            // uxConflictingWorkflowActions
            // 
            resources.ApplyResources(this.uxConflictingWorkflowActions, "uxConflictingWorkflowActions");
            this.uxConflictingWorkflowActions.Name = "uxConflictingWorkflowActions";
            this.uxConflictingWorkflowActions.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxConflictingWorkflowActions.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxConflictingWorkflowNewNames
            // 
            this.uxConflictingWorkflowNewNames.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxConflictingWorkflowNewNames, "uxConflictingWorkflowNewNames");
            this.uxConflictingWorkflowNewNames.MaxInputLength = 32767;
            this.uxConflictingWorkflowNewNames.Name = "uxConflictingWorkflowNewNames";
            this.uxConflictingWorkflowNewNames.PasswordColumn = false;
            this.uxConflictingWorkflowNewNames.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxConflictingWorkflowNewNames.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxUnconflictingWorkflowsPage
            // 
            this.uxUnconflictingWorkflowsPage.Controls.Add(this.uxMissingCertificatesUnconflictingLabel);
            this.uxUnconflictingWorkflowsPage.Controls.Add(this.uxSetWorkflowsPanel);
            this.uxUnconflictingWorkflowsPage.Controls.Add(this.uxWorkflowsHeader);
            this.uxUnconflictingWorkflowsPage.Controls.Add(this.uxUnconflictingWorkflowsGrid);
            resources.ApplyResources(this.uxUnconflictingWorkflowsPage, "uxUnconflictingWorkflowsPage");
            this.uxUnconflictingWorkflowsPage.Image = null;
            this.uxUnconflictingWorkflowsPage.IsFinishPage = false;
            this.uxUnconflictingWorkflowsPage.Name = "uxUnconflictingWorkflowsPage";
            this.uxUnconflictingWorkflowsPage.RightToLeftLayout = false;
            this.uxUnconflictingWorkflowsPage.CloseFromBack += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectPreviousPage);
            this.uxUnconflictingWorkflowsPage.CloseFromNext += new Obnevio.UI.Wizard.PageEventHandler(this.HandleSelectNextPage);
            this.uxUnconflictingWorkflowsPage.ShowFromBack += new System.EventHandler(this.HandleRenameWorkflowPageShow);
            this.uxUnconflictingWorkflowsPage.ShowFromNext += new System.EventHandler(this.HandleRenameWorkflowPageShow);
            // 
            // uxMissingCertificatesUnconflictingLabel
            // 
            this.uxMissingCertificatesUnconflictingLabel.AutoEllipsis = true;
            resources.ApplyResources(this.uxMissingCertificatesUnconflictingLabel, "uxMissingCertificatesUnconflictingLabel");
            this.uxMissingCertificatesUnconflictingLabel.Name = "uxMissingCertificatesUnconflictingLabel";
            // 
            // uxSetWorkflowsPanel
            // 
            resources.ApplyResources(this.uxSetWorkflowsPanel, "uxSetWorkflowsPanel");
            this.uxSetWorkflowsPanel.ArrangeByTabOrder = true;
            this.uxSetWorkflowsPanel.Controls.Add(this.uxApplyNoConflictWorkflowAction);
            this.uxSetWorkflowsPanel.Controls.Add(this.uxSetWorkflowsLabel);
            this.uxSetWorkflowsPanel.Controls.Add(this.uxSetWorkflowActionsList);
            this.uxSetWorkflowsPanel.Name = "uxSetWorkflowsPanel";
            this.uxSetWorkflowsPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Grow;
            // 
            // uxApplyNoConflictWorkflowAction
            // 
            resources.ApplyResources(this.uxApplyNoConflictWorkflowAction, "uxApplyNoConflictWorkflowAction");
            this.uxApplyNoConflictWorkflowAction.Name = "uxApplyNoConflictWorkflowAction";
            this.uxApplyNoConflictWorkflowAction.TabStop = true;
            this.uxApplyNoConflictWorkflowAction.VisitedLinkColor = System.Drawing.Color.Blue;
            this.uxApplyNoConflictWorkflowAction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxApplyWorkflowAction_LinkClicked);
            // 
            // uxSetWorkflowsLabel
            // 
            resources.ApplyResources(this.uxSetWorkflowsLabel, "uxSetWorkflowsLabel");
            this.uxSetWorkflowsLabel.Name = "uxSetWorkflowsLabel";
            // 
            // uxSetWorkflowActionsList
            // 
            resources.ApplyResources(this.uxSetWorkflowActionsList, "uxSetWorkflowActionsList");
            this.uxSetWorkflowActionsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxSetWorkflowActionsList.FormattingEnabled = true;
            this.uxSetWorkflowActionsList.Name = "uxSetWorkflowActionsList";
            // 
            // uxWorkflowsHeader
            // 
            this.uxWorkflowsHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxWorkflowsHeader.CausesValidation = false;
            resources.ApplyResources(this.uxWorkflowsHeader, "uxWorkflowsHeader");
            this.uxWorkflowsHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxWorkflowsHeader.Image")));
            this.uxWorkflowsHeader.Name = "uxWorkflowsHeader";
            this.uxWorkflowsHeader.RightToLeftLayout = false;
            this.uxWorkflowsHeader.TabStop = false;
            // 
            // uxUnconflictingWorkflowsGrid
            // 
            this.uxUnconflictingWorkflowsGrid.AllowUserToAddRows = false;
            this.uxUnconflictingWorkflowsGrid.AllowUserToDeleteRows = false;
            this.uxUnconflictingWorkflowsGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxUnconflictingWorkflowsGrid, "uxUnconflictingWorkflowsGrid");
            this.uxUnconflictingWorkflowsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxUnconflictingWorkflowsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxWorkflowOldNames,
            this.uxWorkflowActions,
            this.uxWorkflowNewNames});
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle14.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle14.Font = new System.Drawing.Font("Tahoma", 8.25F);
            dataGridViewCellStyle14.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle14.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle14.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle14.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxUnconflictingWorkflowsGrid.DefaultCellStyle = dataGridViewCellStyle14;
            this.uxUnconflictingWorkflowsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxUnconflictingWorkflowsGrid.Name = "uxUnconflictingWorkflowsGrid";
            this.uxUnconflictingWorkflowsGrid.RowHeadersVisible = false;
            this.uxUnconflictingWorkflowsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxUnconflictingWorkflowsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxWorkflowNames_CellValueChanged);
            this.uxUnconflictingWorkflowsGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.OnCellDirtyStateChanged);
            this.uxUnconflictingWorkflowsGrid.Sorted += new System.EventHandler(this.HandleGridSorted);
            this.uxUnconflictingWorkflowsGrid.Click += new System.EventHandler(this.ClickedGrid);
            this.uxUnconflictingWorkflowsGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleRenameKeyDown);
            // 
            // uxWorkflowOldNames
            // 
            resources.ApplyResources(this.uxWorkflowOldNames, "uxWorkflowOldNames");
            this.uxWorkflowOldNames.Name = "uxWorkflowOldNames";
            this.uxWorkflowOldNames.ReadOnly = true;
            // 
            // uxWorkflowActions
            // 
            resources.ApplyResources(this.uxWorkflowActions, "uxWorkflowActions");
            this.uxWorkflowActions.Name = "uxWorkflowActions";
            this.uxWorkflowActions.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxWorkflowActions.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // uxWorkflowNewNames
            // 
            this.uxWorkflowNewNames.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxWorkflowNewNames, "uxWorkflowNewNames");
            this.uxWorkflowNewNames.MaxInputLength = 32767;
            this.uxWorkflowNewNames.Name = "uxWorkflowNewNames";
            this.uxWorkflowNewNames.PasswordColumn = false;
            this.uxWorkflowNewNames.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxWorkflowNewNames.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle17.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle17;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle18.ForeColor = System.Drawing.SystemColors.GrayText;
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle18;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewComboBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle19.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn4.DefaultCellStyle = dataGridViewCellStyle19;
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle20.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn5.DefaultCellStyle = dataGridViewCellStyle20;
            resources.ApplyResources(this.dataGridViewTextBoxColumn5, "dataGridViewTextBoxColumn5");
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle21.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn6.DefaultCellStyle = dataGridViewCellStyle21;
            this.dataGridViewTextBoxColumn6.FillWeight = 64.37768F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            this.dataGridViewTextBoxColumn6.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn7
            // 
            this.dataGridViewTextBoxColumn7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle22.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn7.DefaultCellStyle = dataGridViewCellStyle22;
            this.dataGridViewTextBoxColumn7.FillWeight = 100.3534F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn7, "dataGridViewTextBoxColumn7");
            this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
            this.dataGridViewTextBoxColumn7.ReadOnly = true;
            this.dataGridViewTextBoxColumn7.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewComboBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
            this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            this.dataGridViewComboBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn8
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn8, "dataGridViewTextBoxColumn8");
            this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
            this.dataGridViewTextBoxColumn8.ReadOnly = true;
            this.dataGridViewTextBoxColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewComboBoxColumn3
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn3, "dataGridViewComboBoxColumn3");
            this.dataGridViewComboBoxColumn3.Name = "dataGridViewComboBoxColumn3";
            this.dataGridViewComboBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn9
            // 
            this.dataGridViewTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn9.FillWeight = 64.37768F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn9, "dataGridViewTextBoxColumn9");
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            this.dataGridViewTextBoxColumn9.ReadOnly = true;
            this.dataGridViewTextBoxColumn9.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewComboBoxColumn4
            // 
            this.dataGridViewComboBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewComboBoxColumn4.FillWeight = 0.5472103F;
            resources.ApplyResources(this.dataGridViewComboBoxColumn4, "dataGridViewComboBoxColumn4");
            this.dataGridViewComboBoxColumn4.Name = "dataGridViewComboBoxColumn4";
            this.dataGridViewComboBoxColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn10
            // 
            this.dataGridViewTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle25.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn10.DefaultCellStyle = dataGridViewCellStyle25;
            this.dataGridViewTextBoxColumn10.FillWeight = 0.9189191F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn10, "dataGridViewTextBoxColumn10");
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            this.dataGridViewTextBoxColumn10.ReadOnly = true;
            this.dataGridViewTextBoxColumn10.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewComboBoxColumn5
            // 
            this.dataGridViewComboBoxColumn5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewComboBoxColumn5.FillWeight = 135.6223F;
            resources.ApplyResources(this.dataGridViewComboBoxColumn5, "dataGridViewComboBoxColumn5");
            this.dataGridViewComboBoxColumn5.Name = "dataGridViewComboBoxColumn5";
            this.dataGridViewComboBoxColumn5.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn11
            // 
            this.dataGridViewTextBoxColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle26.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn11.DefaultCellStyle = dataGridViewCellStyle26;
            resources.ApplyResources(this.dataGridViewTextBoxColumn11, "dataGridViewTextBoxColumn11");
            this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
            this.dataGridViewTextBoxColumn11.ReadOnly = true;
            this.dataGridViewTextBoxColumn11.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn12
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn12, "dataGridViewTextBoxColumn12");
            this.dataGridViewTextBoxColumn12.Name = "dataGridViewTextBoxColumn12";
            this.dataGridViewTextBoxColumn12.ReadOnly = true;
            this.dataGridViewTextBoxColumn12.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn13
            // 
            this.dataGridViewTextBoxColumn13.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn13, "dataGridViewTextBoxColumn13");
            this.dataGridViewTextBoxColumn13.Name = "dataGridViewTextBoxColumn13";
            // 
            // dataGridViewTextBoxColumn14
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn14, "dataGridViewTextBoxColumn14");
            this.dataGridViewTextBoxColumn14.Name = "dataGridViewTextBoxColumn14";
            this.dataGridViewTextBoxColumn14.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn15
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn15, "dataGridViewTextBoxColumn15");
            this.dataGridViewTextBoxColumn15.Name = "dataGridViewTextBoxColumn15";
            this.dataGridViewTextBoxColumn15.ReadOnly = true;
            this.dataGridViewTextBoxColumn15.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn16
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn16, "dataGridViewTextBoxColumn16");
            this.dataGridViewTextBoxColumn16.Name = "dataGridViewTextBoxColumn16";
            this.dataGridViewTextBoxColumn16.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn6
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn6, "dataGridViewComboBoxColumn6");
            this.dataGridViewComboBoxColumn6.Name = "dataGridViewComboBoxColumn6";
            this.dataGridViewComboBoxColumn6.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewTextBoxColumn17
            // 
            this.dataGridViewTextBoxColumn17.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn17, "dataGridViewTextBoxColumn17");
            this.dataGridViewTextBoxColumn17.Name = "dataGridViewTextBoxColumn17";
            this.dataGridViewTextBoxColumn17.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn18
            // 
            this.dataGridViewTextBoxColumn18.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle27.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn18.DefaultCellStyle = dataGridViewCellStyle27;
            resources.ApplyResources(this.dataGridViewTextBoxColumn18, "dataGridViewTextBoxColumn18");
            this.dataGridViewTextBoxColumn18.Name = "dataGridViewTextBoxColumn18";
            this.dataGridViewTextBoxColumn18.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn19
            // 
            this.dataGridViewTextBoxColumn19.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle28.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.dataGridViewTextBoxColumn19.DefaultCellStyle = dataGridViewCellStyle28;
            resources.ApplyResources(this.dataGridViewTextBoxColumn19, "dataGridViewTextBoxColumn19");
            this.dataGridViewTextBoxColumn19.Name = "dataGridViewTextBoxColumn19";
            this.dataGridViewTextBoxColumn19.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn20
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn20, "dataGridViewTextBoxColumn20");
            this.dataGridViewTextBoxColumn20.Name = "dataGridViewTextBoxColumn20";
            this.dataGridViewTextBoxColumn20.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn7
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn7, "dataGridViewComboBoxColumn7");
            this.dataGridViewComboBoxColumn7.Name = "dataGridViewComboBoxColumn7";
            this.dataGridViewComboBoxColumn7.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn21
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn21, "dataGridViewTextBoxColumn21");
            this.dataGridViewTextBoxColumn21.Name = "dataGridViewTextBoxColumn21";
            this.dataGridViewTextBoxColumn21.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn8
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn8, "dataGridViewComboBoxColumn8");
            this.dataGridViewComboBoxColumn8.Name = "dataGridViewComboBoxColumn8";
            this.dataGridViewComboBoxColumn8.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn22
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn22, "dataGridViewTextBoxColumn22");
            this.dataGridViewTextBoxColumn22.Name = "dataGridViewTextBoxColumn22";
            this.dataGridViewTextBoxColumn22.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn9
            // 
            resources.ApplyResources(this.dataGridViewComboBoxColumn9, "dataGridViewComboBoxColumn9");
            this.dataGridViewComboBoxColumn9.Name = "dataGridViewComboBoxColumn9";
            this.dataGridViewComboBoxColumn9.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewComboBoxColumn9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn23
            // 
            this.dataGridViewTextBoxColumn23.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn23.FillWeight = 0.9156196F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn23, "dataGridViewTextBoxColumn23");
            this.dataGridViewTextBoxColumn23.Name = "dataGridViewTextBoxColumn23";
            this.dataGridViewTextBoxColumn23.ReadOnly = true;
            this.dataGridViewTextBoxColumn23.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewComboBoxColumn10
            // 
            this.dataGridViewComboBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewComboBoxColumn10.FillWeight = 2.084381F;
            resources.ApplyResources(this.dataGridViewComboBoxColumn10, "dataGridViewComboBoxColumn10");
            this.dataGridViewComboBoxColumn10.Name = "dataGridViewComboBoxColumn10";
            // 
            // WorkflowImportWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxWizard);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkflowImportWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxWorkflowsContextMenu.ResumeLayout(false);
            this.uxRulesContextMenu.ResumeLayout(false);
            this.uxWizard.ResumeLayout(false);
            this.uxProfilePage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxProfiles)).EndInit();
            this.uxStartPage.ResumeLayout(false);
            this.uxFinishPage.ResumeLayout(false);
            this.finishInfoPage.ResumeLayout(false);
            this.uxSummaryPanel.ResumeLayout(false);
            this.uxPasswordPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxPasswordGrid)).EndInit();
            this.uxAttachmentsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxAttachments)).EndInit();
            this.uxRulesPage.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleWorkflowsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleNamesGrid)).EndInit();
            this.flowPanel2.ResumeLayout(false);
            this.flowPanel2.PerformLayout();
            this.uxConflictingWorkflowsPage.ResumeLayout(false);
            this.uxConflictingWorkflowsPage.PerformLayout();
            this.uxSetConflictingWorkflowsPanel.ResumeLayout(false);
            this.uxSetConflictingWorkflowsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxConflictingWorkflowsGrid)).EndInit();
            this.uxUnconflictingWorkflowsPage.ResumeLayout(false);
            this.uxUnconflictingWorkflowsPage.PerformLayout();
            this.uxSetWorkflowsPanel.ResumeLayout(false);
            this.uxSetWorkflowsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxUnconflictingWorkflowsGrid)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
