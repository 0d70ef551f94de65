namespace Obnevio.Workflow.Designer.Scripting
{
  partial class ScriptTokenRegistration
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.DataGridView uxTokens;
    private System.Windows.Forms.ToolStrip uxWindowToolStrip;
    private System.Windows.Forms.ToolStripButton uxClearTokens;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton uxAutoDetect;
    private System.Windows.Forms.ToolStripButton uxDelete;
    private System.Windows.Forms.ToolStripButton uxLockAll;
    private System.Windows.Forms.ToolStripButton uxUnlockAll;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton uxNewTokenButton;
    private System.Windows.Forms.ToolStripButton uxEditToken;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ContextMenuStrip uxContextMenu;
    private System.Windows.Forms.ToolStripMenuItem uxShowAllTokensItem;
    private System.Windows.Forms.ToolStripMenuItem uxHideAllTokensItem;
    private System.Windows.Forms.DataGridViewCheckBoxColumn uxTokenEnabledColumn;
    private Obnevio.UI.DataGridViewLfTextBoxColumn uxNameColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn uxGlobalTokenColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn uxLockedColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn uxMultivaluedTokenColumn;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem uxEditTokenItem;
    private System.Windows.Forms.ToolStripMenuItem uxDeleteTokenItem;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptTokenRegistration));
      this.uxTokens = new System.Windows.Forms.DataGridView();
      this.uxTokenEnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.uxNameColumn = new Obnevio.UI.DataGridViewLfTextBoxColumn();
      this.uxGlobalTokenColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.uxLockedColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.uxMultivaluedTokenColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.uxContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
      this.uxShowAllTokensItem = new System.Windows.Forms.ToolStripMenuItem();
      this.uxHideAllTokensItem = new System.Windows.Forms.ToolStripMenuItem();
      this.uxWindowToolStrip = new Obnevio.UI.ThemedToolStrip();
      this.uxNewTokenButton = new System.Windows.Forms.ToolStripButton();
      this.uxEditToken = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.uxClearTokens = new System.Windows.Forms.ToolStripButton();
      this.uxDelete = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.uxLockAll = new System.Windows.Forms.ToolStripButton();
      this.uxUnlockAll = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.uxAutoDetect = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.uxEditTokenItem = new System.Windows.Forms.ToolStripMenuItem();
      this.uxDeleteTokenItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).BeginInit();
      this.uxContextMenu.SuspendLayout();
      this.uxWindowToolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxTokens
      // 
      this.uxTokens.AllowUserToAddRows = false;
      this.uxTokens.AllowUserToResizeRows = false;
      resources.ApplyResources(this.uxTokens, "uxTokens");
      this.uxTokens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.uxTokens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxTokenEnabledColumn,
            this.uxNameColumn,
            this.uxGlobalTokenColumn,
            this.uxLockedColumn,
            this.uxMultivaluedTokenColumn});
      this.uxTokens.ContextMenuStrip = this.uxContextMenu;
      this.uxTokens.Name = "uxTokens";
      this.uxTokens.RowHeadersVisible = false;
      this.uxTokens.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.uxTokens.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.uxTokens_CellValidating);
      this.uxTokens.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxTokens_CellValueChanged);
      this.uxTokens.CurrentCellDirtyStateChanged += new System.EventHandler(this.uxTokens_CurrentCellDirtyStateChanged);
      this.uxTokens.SelectionChanged += new System.EventHandler(this.HandleTokenSelectionChanged);
      // 
      // uxTokenEnabledColumn
      // 
      this.uxTokenEnabledColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      resources.ApplyResources(this.uxTokenEnabledColumn, "uxTokenEnabledColumn");
      this.uxTokenEnabledColumn.Name = "uxTokenEnabledColumn";
      this.uxTokenEnabledColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.uxTokenEnabledColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      // 
      // uxNameColumn
      // 
      this.uxNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.uxNameColumn, "uxNameColumn");
      this.uxNameColumn.MaxInputLength = 32767;
      this.uxNameColumn.Name = "uxNameColumn";
      this.uxNameColumn.PasswordColumn = false;
      this.uxNameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.uxNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      // 
      // uxGlobalTokenColumn
      // 
      this.uxGlobalTokenColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      resources.ApplyResources(this.uxGlobalTokenColumn, "uxGlobalTokenColumn");
      this.uxGlobalTokenColumn.Name = "uxGlobalTokenColumn";
      this.uxGlobalTokenColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      // 
      // uxLockedColumn
      // 
      this.uxLockedColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      resources.ApplyResources(this.uxLockedColumn, "uxLockedColumn");
      this.uxLockedColumn.Name = "uxLockedColumn";
      this.uxLockedColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      // 
      // uxMultivaluedTokenColumn
      // 
      this.uxMultivaluedTokenColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
      resources.ApplyResources(this.uxMultivaluedTokenColumn, "uxMultivaluedTokenColumn");
      this.uxMultivaluedTokenColumn.Name = "uxMultivaluedTokenColumn";
      this.uxMultivaluedTokenColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      // 
      // uxContextMenu
      // 
      this.uxContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxShowAllTokensItem,
            this.uxHideAllTokensItem,
            this.toolStripSeparator2,
            this.uxEditTokenItem,
            this.uxDeleteTokenItem});
      this.uxContextMenu.Name = "uxContextMenu";
      resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
      this.uxContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.HandleContextMenuOpening);
      this.uxContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.HandleContextMenuItemClicked);
      // 
      // uxShowAllTokensItem
      // 
      this.uxShowAllTokensItem.Name = "uxShowAllTokensItem";
      resources.ApplyResources(this.uxShowAllTokensItem, "uxShowAllTokensItem");
      // 
      // uxHideAllTokensItem
      // 
      this.uxHideAllTokensItem.Name = "uxHideAllTokensItem";
      resources.ApplyResources(this.uxHideAllTokensItem, "uxHideAllTokensItem");
      // 
      // uxWindowToolStrip
      // 
      this.uxWindowToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxNewTokenButton,
            this.uxEditToken,
            this.toolStripSeparator4,
            this.uxClearTokens,
            this.uxDelete,
            this.toolStripSeparator1,
            this.uxLockAll,
            this.uxUnlockAll,
            this.toolStripSeparator3,
            this.uxAutoDetect});
      resources.ApplyResources(this.uxWindowToolStrip, "uxWindowToolStrip");
      this.uxWindowToolStrip.Name = "uxWindowToolStrip";
      // 
      // uxNewTokenButton
      // 
      this.uxNewTokenButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxNewTokenButton, "uxNewTokenButton");
      this.uxNewTokenButton.Name = "uxNewTokenButton";
      this.uxNewTokenButton.Click += new System.EventHandler(this.HandleNewTokenButtonClicked);
      // 
      // uxEditToken
      // 
      this.uxEditToken.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxEditToken, "uxEditToken");
      this.uxEditToken.Name = "uxEditToken";
      this.uxEditToken.Click += new System.EventHandler(this.HandleEditButtonTokenClicked);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      // 
      // uxClearTokens
      // 
      this.uxClearTokens.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxClearTokens, "uxClearTokens");
      this.uxClearTokens.Name = "uxClearTokens";
      this.uxClearTokens.Click += new System.EventHandler(this.HandleClearTokensClicked);
      // 
      // uxDelete
      // 
      this.uxDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxDelete, "uxDelete");
      this.uxDelete.Name = "uxDelete";
      this.uxDelete.Click += new System.EventHandler(this.HandleDeleteRowClicked);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // uxLockAll
      // 
      this.uxLockAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxLockAll, "uxLockAll");
      this.uxLockAll.Name = "uxLockAll";
      this.uxLockAll.Click += new System.EventHandler(this.HandleLockAllClicked);
      // 
      // uxUnlockAll
      // 
      this.uxUnlockAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxUnlockAll, "uxUnlockAll");
      this.uxUnlockAll.Name = "uxUnlockAll";
      this.uxUnlockAll.Click += new System.EventHandler(this.HandleUnlockAllClicked);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // uxAutoDetect
      // 
      this.uxAutoDetect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.uxAutoDetect, "uxAutoDetect");
      this.uxAutoDetect.Name = "uxAutoDetect";
      this.uxAutoDetect.Click += new System.EventHandler(this.HandleAutoDetectClicked);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // uxEditTokenItem
      // 
      this.uxEditTokenItem.Name = "uxEditTokenItem";
      resources.ApplyResources(this.uxEditTokenItem, "uxEditTokenItem");
      this.uxEditTokenItem.Click += new System.EventHandler(this.uxEditTokenItem_Click);
      // 
      // uxDeleteTokenItem
      // 
      this.uxDeleteTokenItem.Name = "uxDeleteTokenItem";
      resources.ApplyResources(this.uxDeleteTokenItem, "uxDeleteTokenItem");
      this.uxDeleteTokenItem.Click += new System.EventHandler(this.uxDeleteTokenItem_Click);
      // 
      // ScriptTokenRegistration
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxTokens);
      this.Controls.Add(this.uxWindowToolStrip);
      this.DoubleBuffered = true;
      this.Name = "ScriptTokenRegistration";
      ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).EndInit();
      this.uxContextMenu.ResumeLayout(false);
      this.uxWindowToolStrip.ResumeLayout(false);
      this.uxWindowToolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
