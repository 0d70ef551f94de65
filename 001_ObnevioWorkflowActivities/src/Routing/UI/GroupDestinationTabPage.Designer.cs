namespace Obnevio.Workflow.Activities.Routing.UI
{
    partial class GroupDestinationTabPage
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
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (uxPageIcon != null && uxPageIcon.Image != null)
                {
                    uxPageIcon.Image.Dispose();
                    uxPageIcon.Image = null;
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupDestinationTabPage));
            this.uxPageCaption = new System.Windows.Forms.Label();
            this.uxPageIcon = new System.Windows.Forms.PictureBox();
            this.uxFolderMap = new Obnevio.Workflow.Activities.LookupUser.UI.FolderMapEditControl();
            this.uxFolder = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxRouteToGroupFolder = new System.Windows.Forms.RadioButton();
            this.uxRouteToMembersStyle = new Obnevio.UI.LfWhiteComboBox();
            this.uxRouteToMembersLabel = new System.Windows.Forms.Label();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.uxRouteToFolder = new System.Windows.Forms.RadioButton();
            this.uxRouteToMembers = new System.Windows.Forms.RadioButton();
            this.uxRouteToFolderCollection = new System.Windows.Forms.RadioButton();
            this.uxFallbackLabel = new System.Windows.Forms.Label();
            this.uxConfigureGroupFolder2 = new Obnevio.UI.LfLinkLabel();
            this.uxRouteToGroupFolder2 = new System.Windows.Forms.RadioButton();
            this.uxRouteToMembersStyle2 = new Obnevio.UI.LfWhiteComboBox();
            this.uxRouteToMembers2 = new System.Windows.Forms.RadioButton();
            this.uxConfigureMemberFolders = new Obnevio.UI.LfLinkLabel();
            this.uxConfigureGroupFolder = new Obnevio.UI.LfLinkLabel();
            this.uxConfigureMemberFolders2 = new Obnevio.UI.LfLinkLabel();
            this.uxRouteToGroupMemberContainer = new Obnevio.UI.FlowPanel();
            this.uxFallbackToUserFolders = new Obnevio.UI.FlowPanel();
            this.uxGroupFolder = new Obnevio.UI.LfTextBox();
            this.uxGroupFolder2 = new Obnevio.UI.LfTextBox();
            this.uxFallbackToGroupFolder = new Obnevio.UI.RtlPanel();
            this.uxRouteToMembers2Note = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).BeginInit();
            this.uxRouteToGroupMemberContainer.SuspendLayout();
            this.uxFallbackToUserFolders.SuspendLayout();
            this.uxFallbackToGroupFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPageCaption
            // 
            resources.ApplyResources(this.uxPageCaption, "uxPageCaption");
            this.uxPageCaption.Name = "uxPageCaption";
            // 
            // uxPageIcon
            // 
            resources.ApplyResources(this.uxPageIcon, "uxPageIcon");
            this.uxPageIcon.Name = "uxPageIcon";
            this.uxPageIcon.TabStop = false;
            // 
            // uxFolderMap
            // 
            resources.ApplyResources(this.uxFolderMap, "uxFolderMap");
            this.uxFolderMap.Name = "uxFolderMap";
            this.uxFolderMap.RightToLeftLayout = false;
            this.uxFolderMap.ShowLinkBelowDropDown = false;
            // 
            // uxFolder
            // 
            resources.ApplyResources(this.uxFolder, "uxFolder");
            this.uxFolder.ArrangeByTabOrder = true;
            this.uxFolder.BackColor = System.Drawing.Color.Transparent;
            this.uxFolder.CacheTokensForTextBox = false;
            this.uxFolder.IsValidationWarning = false;
            this.uxFolder.LoadChildrentActivityTokens = false;
            this.uxFolder.MaxLength = ((int)(((long)(7000))));
            this.uxFolder.Name = "uxFolder";
            this.uxFolder.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Horizontal | Obnevio.UI.FlowPanel.AutoResize.PreferredSize;
            this.uxFolder.ShowTokenDialogItem = true;
            this.uxFolder.SupportsGoToDefinition = false;
            this.uxFolder.SupportsTokenEditor = true;
            this.uxFolder.TokenMenuModifier = null;
            this.uxFolder.ValidationError = "";
            this.uxFolder.ValidationErrors = null;
            this.uxFolder.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleFolderValidateToken);
            // 
            // uxRouteToGroupFolder
            // 
            resources.ApplyResources(this.uxRouteToGroupFolder, "uxRouteToGroupFolder");
            this.uxRouteToGroupFolder.Name = "uxRouteToGroupFolder";
            this.uxRouteToGroupFolder.TabStop = true;
            this.uxRouteToGroupFolder.UseVisualStyleBackColor = true;
            this.uxRouteToGroupFolder.CheckedChanged += new System.EventHandler(this.HandleRouteToGroupFolderChanged);
            // 
            // uxRouteToMembersStyle
            // 
            this.uxRouteToMembersStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRouteToMembersStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRouteToMembersStyle.FormattingEnabled = true;
            this.uxRouteToMembersStyle.Items.AddRange(new object[] {
            resources.GetString("uxRouteToMembersStyle.Items"),
            resources.GetString("uxRouteToMembersStyle.Items1")});
            resources.ApplyResources(this.uxRouteToMembersStyle, "uxRouteToMembersStyle");
            this.uxRouteToMembersStyle.Name = "uxRouteToMembersStyle";
            this.uxRouteToMembersStyle.SelectedIndexChanged += new System.EventHandler(this.HandleRouteToMembersStyleSelectedIndexChanged);
            // 
            // uxRouteToMembersLabel
            // 
            resources.ApplyResources(this.uxRouteToMembersLabel, "uxRouteToMembersLabel");
            this.uxRouteToMembersLabel.Name = "uxRouteToMembersLabel";
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.HandleBrowseClick);
            // 
            // uxRouteToFolder
            // 
            resources.ApplyResources(this.uxRouteToFolder, "uxRouteToFolder");
            this.uxRouteToFolder.Name = "uxRouteToFolder";
            this.uxRouteToFolder.TabStop = true;
            this.uxRouteToFolder.UseVisualStyleBackColor = true;
            this.uxRouteToFolder.CheckedChanged += new System.EventHandler(this.HandleRouteToFolderChanged);
            // 
            // uxRouteToMembers
            // 
            resources.ApplyResources(this.uxRouteToMembers, "uxRouteToMembers");
            this.uxRouteToMembers.Checked = true;
            this.uxRouteToMembers.Name = "uxRouteToMembers";
            this.uxRouteToMembers.TabStop = true;
            this.uxRouteToMembers.UseVisualStyleBackColor = true;
            this.uxRouteToMembers.CheckedChanged += new System.EventHandler(this.HandleRouteToMembersChanged);
            // 
            // uxRouteToFolderCollection
            // 
            resources.ApplyResources(this.uxRouteToFolderCollection, "uxRouteToFolderCollection");
            this.uxRouteToFolderCollection.Name = "uxRouteToFolderCollection";
            this.uxRouteToFolderCollection.TabStop = true;
            this.uxRouteToFolderCollection.UseVisualStyleBackColor = true;
            this.uxRouteToFolderCollection.CheckedChanged += new System.EventHandler(this.HandleRouteToFolderCollectionCheckedChanged);
            // 
            // uxFallbackLabel
            // 
            resources.ApplyResources(this.uxFallbackLabel, "uxFallbackLabel");
            this.uxFallbackLabel.AutoEllipsis = true;
            this.uxFallbackLabel.Name = "uxFallbackLabel";
            // 
            // uxConfigureGroupFolder2
            // 
            resources.ApplyResources(this.uxConfigureGroupFolder2, "uxConfigureGroupFolder2");
            this.uxConfigureGroupFolder2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxConfigureGroupFolder2.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureGroupFolder2.Name = "uxConfigureGroupFolder2";
            this.uxConfigureGroupFolder2.SpaceClicksLink = false;
            this.uxConfigureGroupFolder2.TabStop = true;
            this.uxConfigureGroupFolder2.UseSystemPainting = true;
            this.uxConfigureGroupFolder2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleConfigureDefaultFoldersLinkClicked);
            // 
            // uxRouteToGroupFolder2
            // 
            resources.ApplyResources(this.uxRouteToGroupFolder2, "uxRouteToGroupFolder2");
            this.uxRouteToGroupFolder2.Name = "uxRouteToGroupFolder2";
            this.uxRouteToGroupFolder2.TabStop = true;
            this.uxRouteToGroupFolder2.UseVisualStyleBackColor = true;
            this.uxRouteToGroupFolder2.CheckedChanged += new System.EventHandler(this.HandleRouteToGroupFolder2CheckedChanged);
            // 
            // uxRouteToMembersStyle2
            // 
            resources.ApplyResources(this.uxRouteToMembersStyle2, "uxRouteToMembersStyle2");
            this.uxRouteToMembersStyle2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRouteToMembersStyle2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRouteToMembersStyle2.FormattingEnabled = true;
            this.uxRouteToMembersStyle2.Items.AddRange(new object[] {
            resources.GetString("uxRouteToMembersStyle2.Items"),
            resources.GetString("uxRouteToMembersStyle2.Items1")});
            this.uxRouteToMembersStyle2.Name = "uxRouteToMembersStyle2";
            this.uxRouteToMembersStyle2.SelectedIndexChanged += new System.EventHandler(this.HandleRouteToMembersStyleSelectedIndexChanged);
            // 
            // uxRouteToMembers2
            // 
            resources.ApplyResources(this.uxRouteToMembers2, "uxRouteToMembers2");
            this.uxRouteToMembers2.Checked = true;
            this.uxRouteToMembers2.Name = "uxRouteToMembers2";
            this.uxRouteToMembers2.TabStop = true;
            this.uxRouteToMembers2.UseVisualStyleBackColor = true;
            this.uxRouteToMembers2.CheckedChanged += new System.EventHandler(this.HandleRouteToMembers2CheckedChanged);
            // 
            // uxConfigureMemberFolders
            // 
            resources.ApplyResources(this.uxConfigureMemberFolders, "uxConfigureMemberFolders");
            this.uxConfigureMemberFolders.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxConfigureMemberFolders.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureMemberFolders.Name = "uxConfigureMemberFolders";
            this.uxConfigureMemberFolders.SpaceClicksLink = false;
            this.uxConfigureMemberFolders.TabStop = true;
            this.uxConfigureMemberFolders.UseSystemPainting = true;
            this.uxConfigureMemberFolders.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleConfigureDefaultFoldersLinkClicked);
            // 
            // uxConfigureGroupFolder
            // 
            resources.ApplyResources(this.uxConfigureGroupFolder, "uxConfigureGroupFolder");
            this.uxConfigureGroupFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxConfigureGroupFolder.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureGroupFolder.Name = "uxConfigureGroupFolder";
            this.uxConfigureGroupFolder.SpaceClicksLink = false;
            this.uxConfigureGroupFolder.TabStop = true;
            this.uxConfigureGroupFolder.UseSystemPainting = true;
            this.uxConfigureGroupFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleConfigureDefaultFoldersLinkClicked);
            // 
            // uxConfigureMemberFolders2
            // 
            resources.ApplyResources(this.uxConfigureMemberFolders2, "uxConfigureMemberFolders2");
            this.uxConfigureMemberFolders2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxConfigureMemberFolders2.LookStupidLikeStandardLinkLabel = true;
            this.uxConfigureMemberFolders2.Name = "uxConfigureMemberFolders2";
            this.uxConfigureMemberFolders2.SpaceClicksLink = false;
            this.uxConfigureMemberFolders2.TabStop = true;
            this.uxConfigureMemberFolders2.UseSystemPainting = true;
            this.uxConfigureMemberFolders2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleConfigureDefaultFoldersLinkClicked);
            // 
            // uxRouteToGroupMemberContainer
            // 
            resources.ApplyResources(this.uxRouteToGroupMemberContainer, "uxRouteToGroupMemberContainer");
            this.uxRouteToGroupMemberContainer.Controls.Add(this.uxRouteToMembersLabel);
            this.uxRouteToGroupMemberContainer.Controls.Add(this.uxRouteToMembersStyle);
            this.uxRouteToGroupMemberContainer.Controls.Add(this.uxConfigureMemberFolders);
            this.uxRouteToGroupMemberContainer.Name = "uxRouteToGroupMemberContainer";
            // 
            // uxFallbackToUserFolders
            // 
            resources.ApplyResources(this.uxFallbackToUserFolders, "uxFallbackToUserFolders");
            this.uxFallbackToUserFolders.Controls.Add(this.uxRouteToMembersStyle2);
            this.uxFallbackToUserFolders.Controls.Add(this.uxConfigureMemberFolders2);
            this.uxFallbackToUserFolders.Name = "uxFallbackToUserFolders";
            this.uxFallbackToUserFolders.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.PreferredSize;
            // 
            // uxGroupFolder
            // 
            resources.ApplyResources(this.uxGroupFolder, "uxGroupFolder");
            this.uxGroupFolder.Name = "uxGroupFolder";
            this.uxGroupFolder.ReadOnly = true;
            this.uxGroupFolder.UseInternalContextMenu = true;
            // 
            // uxGroupFolder2
            // 
            resources.ApplyResources(this.uxGroupFolder2, "uxGroupFolder2");
            this.uxGroupFolder2.Name = "uxGroupFolder2";
            this.uxGroupFolder2.ReadOnly = true;
            this.uxGroupFolder2.UseInternalContextMenu = true;
            // 
            // uxFallbackToGroupFolder
            // 
            resources.ApplyResources(this.uxFallbackToGroupFolder, "uxFallbackToGroupFolder");
            this.uxFallbackToGroupFolder.Controls.Add(this.uxRouteToMembers2Note);
            this.uxFallbackToGroupFolder.Controls.Add(this.uxConfigureGroupFolder2);
            this.uxFallbackToGroupFolder.Controls.Add(this.uxGroupFolder2);
            this.uxFallbackToGroupFolder.Controls.Add(this.uxFallbackToUserFolders);
            this.uxFallbackToGroupFolder.Controls.Add(this.uxRouteToGroupFolder2);
            this.uxFallbackToGroupFolder.Controls.Add(this.uxRouteToMembers2);
            this.uxFallbackToGroupFolder.Name = "uxFallbackToGroupFolder";
            this.uxFallbackToGroupFolder.RightToLeftLayout = false;
            // 
            // uxRouteToMembers2Note
            // 
            resources.ApplyResources(this.uxRouteToMembers2Note, "uxRouteToMembers2Note");
            this.uxRouteToMembers2Note.AutoEllipsis = true;
            this.uxRouteToMembers2Note.Name = "uxRouteToMembers2Note";
            // 
            // GroupDestinationTabPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFallbackLabel);
            this.Controls.Add(this.uxRouteToFolderCollection);
            this.Controls.Add(this.uxFolderMap);
            this.Controls.Add(this.uxFolder);
            this.Controls.Add(this.uxConfigureGroupFolder);
            this.Controls.Add(this.uxRouteToGroupFolder);
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxRouteToFolder);
            this.Controls.Add(this.uxRouteToMembers);
            this.Controls.Add(this.uxPageCaption);
            this.Controls.Add(this.uxPageIcon);
            this.Controls.Add(this.uxRouteToGroupMemberContainer);
            this.Controls.Add(this.uxGroupFolder);
            this.Controls.Add(this.uxFallbackToGroupFolder);
            this.Name = "GroupDestinationTabPage";
            ((System.ComponentModel.ISupportInitialize)(this.uxPageIcon)).EndInit();
            this.uxRouteToGroupMemberContainer.ResumeLayout(false);
            this.uxRouteToGroupMemberContainer.PerformLayout();
            this.uxFallbackToUserFolders.ResumeLayout(false);
            this.uxFallbackToUserFolders.PerformLayout();
            this.uxFallbackToGroupFolder.ResumeLayout(false);
            this.uxFallbackToGroupFolder.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxPageCaption;
        private System.Windows.Forms.PictureBox uxPageIcon;
        private Obnevio.Workflow.Activities.LookupUser.UI.FolderMapEditControl uxFolderMap;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxFolder;
        private System.Windows.Forms.RadioButton uxRouteToGroupFolder;
        private Obnevio.UI.LfWhiteComboBox uxRouteToMembersStyle;
        private System.Windows.Forms.Label uxRouteToMembersLabel;
        private System.Windows.Forms.Button uxBrowse;
        private System.Windows.Forms.RadioButton uxRouteToFolder;
        private System.Windows.Forms.RadioButton uxRouteToMembers;
        private System.Windows.Forms.RadioButton uxRouteToFolderCollection;
        private System.Windows.Forms.Label uxFallbackLabel;
        private Obnevio.UI.LfLinkLabel uxConfigureGroupFolder2;
        private System.Windows.Forms.RadioButton uxRouteToGroupFolder2;
        private Obnevio.UI.LfWhiteComboBox uxRouteToMembersStyle2;
        private System.Windows.Forms.RadioButton uxRouteToMembers2;
        private Obnevio.UI.LfLinkLabel uxConfigureMemberFolders;
        private Obnevio.UI.LfLinkLabel uxConfigureGroupFolder;
        private Obnevio.UI.LfLinkLabel uxConfigureMemberFolders2;
        private Obnevio.UI.FlowPanel uxRouteToGroupMemberContainer;
        private Obnevio.UI.FlowPanel uxFallbackToUserFolders;
        private Obnevio.UI.LfTextBox uxGroupFolder;
        private Obnevio.UI.LfTextBox uxGroupFolder2;
        private Obnevio.UI.RtlPanel uxFallbackToGroupFolder;
        private System.Windows.Forms.Label uxRouteToMembers2Note;
    }
}
