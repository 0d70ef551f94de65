namespace Obnevio.Workflow.Activities.Web.UI
{
    partial class TestResponseDialog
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestResponseDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHeaderLabel = new System.Windows.Forms.Label();
            this.uxHeaders = new System.Windows.Forms.DataGridView();
            this.uxHeaderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxHeaderValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxWarningsLabel = new System.Windows.Forms.Label();
            this.uxFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxResponseStatus = new Obnevio.UI.AutoSizingLabel();
            this.uxResponseDesc = new Obnevio.UI.AutoSizingLabel();
            this.uxRedirect = new Obnevio.UI.LfLinkLabel();
            this.uxContentLength = new Obnevio.UI.AutoSizingLabel();
            this.uxResponseStatusLabel = new System.Windows.Forms.Label();
            this.uxResponseDescLabel = new System.Windows.Forms.Label();
            this.uxRedirectLabel = new System.Windows.Forms.Label();
            this.uxContentLengthLabel = new System.Windows.Forms.Label();
            this.uxContent = new Obnevio.UI.LfTextBox();
            this.uxCookiesLabel = new System.Windows.Forms.Label();
            this.uxCookies = new System.Windows.Forms.DataGridView();
            this.uxWarnings = new System.Windows.Forms.DataGridView();
            this.uxSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uxOpenLink = new Obnevio.UI.LfLinkLabel();
            this.uxFlowPanel = new Obnevio.UI.FlowPanel();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxWarningsNameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxCookieNameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxCookieValueCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxHeaders)).BeginInit();
            this.uxFlowPanelWithLabels.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxCookies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxWarnings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            this.uxFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHeaderLabel
            // 
            resources.ApplyResources(this.uxHeaderLabel, "uxHeaderLabel");
            this.uxHeaderLabel.Name = "uxHeaderLabel";
            // 
            // uxHeaders
            // 
            this.uxHeaders.AllowUserToAddRows = false;
            this.uxHeaders.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.uxHeaders, "uxHeaders");
            this.uxHeaders.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxHeaders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxHeaders.ColumnHeadersVisible = false;
            this.uxHeaders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxHeaderName,
            this.uxHeaderValue});
            this.uxHeaders.MultiSelect = false;
            this.uxHeaders.Name = "uxHeaders";
            this.uxHeaders.ReadOnly = true;
            this.uxHeaders.RowHeadersVisible = false;
            this.uxHeaders.RowTemplate.DividerHeight = 1;
            this.uxHeaders.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxHeaders.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxHeaderName
            // 
            this.uxHeaderName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.uxHeaderName.DividerWidth = 1;
            resources.ApplyResources(this.uxHeaderName, "uxHeaderName");
            this.uxHeaderName.Name = "uxHeaderName";
            this.uxHeaderName.ReadOnly = true;
            // 
            // uxHeaderValue
            // 
            this.uxHeaderValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxHeaderValue, "uxHeaderValue");
            this.uxHeaderValue.Name = "uxHeaderValue";
            this.uxHeaderValue.ReadOnly = true;
            this.uxHeaderValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // uxWarningsLabel
            // 
            resources.ApplyResources(this.uxWarningsLabel, "uxWarningsLabel");
            this.uxWarningsLabel.Name = "uxWarningsLabel";
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.AutoSizeHeight = true;
            this.uxFlowPanelWithLabels.Control1 = this.uxResponseStatus;
            this.uxFlowPanelWithLabels.Control2 = this.uxResponseDesc;
            this.uxFlowPanelWithLabels.Control3 = this.uxRedirect;
            this.uxFlowPanelWithLabels.Control4 = this.uxContentLength;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxRedirect);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxResponseStatus);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxResponseDesc);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxContentLength);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxResponseStatusLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxResponseDescLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxRedirectLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxContentLengthLabel);
            this.uxFlowPanelWithLabels.Label1 = this.uxResponseStatusLabel;
            this.uxFlowPanelWithLabels.Label2 = this.uxResponseDescLabel;
            this.uxFlowPanelWithLabels.Label3 = this.uxRedirectLabel;
            this.uxFlowPanelWithLabels.Label4 = this.uxContentLengthLabel;
            this.uxFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            this.uxFlowPanelWithLabels.Resize += new System.EventHandler(this.uxFlowPanelWithLabels_Resize);
            // 
            // uxResponseStatus
            // 
            resources.ApplyResources(this.uxResponseStatus, "uxResponseStatus");
            this.uxResponseStatus.MaximumHeight = 0;
            this.uxResponseStatus.Name = "uxResponseStatus";
            // 
            // uxResponseDesc
            // 
            resources.ApplyResources(this.uxResponseDesc, "uxResponseDesc");
            this.uxResponseDesc.MaximumHeight = 0;
            this.uxResponseDesc.Name = "uxResponseDesc";
            // 
            // uxRedirect
            // 
            resources.ApplyResources(this.uxRedirect, "uxRedirect");
            this.uxRedirect.AutoEllipsis = true;
            this.uxRedirect.LookStupidLikeStandardLinkLabel = true;
            this.uxRedirect.Name = "uxRedirect";
            this.uxRedirect.SpaceClicksLink = false;
            this.uxRedirect.UseSystemPainting = true;
            this.uxRedirect.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxRedirect_LinkClicked);
            // 
            // uxContentLength
            // 
            resources.ApplyResources(this.uxContentLength, "uxContentLength");
            this.uxContentLength.MaximumHeight = 0;
            this.uxContentLength.Name = "uxContentLength";
            // 
            // uxResponseStatusLabel
            // 
            resources.ApplyResources(this.uxResponseStatusLabel, "uxResponseStatusLabel");
            this.uxResponseStatusLabel.Name = "uxResponseStatusLabel";
            // 
            // uxResponseDescLabel
            // 
            resources.ApplyResources(this.uxResponseDescLabel, "uxResponseDescLabel");
            this.uxResponseDescLabel.Name = "uxResponseDescLabel";
            // 
            // uxRedirectLabel
            // 
            resources.ApplyResources(this.uxRedirectLabel, "uxRedirectLabel");
            this.uxRedirectLabel.Name = "uxRedirectLabel";
            // 
            // uxContentLengthLabel
            // 
            resources.ApplyResources(this.uxContentLengthLabel, "uxContentLengthLabel");
            this.uxContentLengthLabel.Name = "uxContentLengthLabel";
            // 
            // uxContent
            // 
            resources.ApplyResources(this.uxContent, "uxContent");
            this.uxContent.Name = "uxContent";
            this.uxContent.ReadOnly = true;
            this.uxContent.UseInternalContextMenu = true;
            // 
            // uxCookiesLabel
            // 
            resources.ApplyResources(this.uxCookiesLabel, "uxCookiesLabel");
            this.uxCookiesLabel.Name = "uxCookiesLabel";
            // 
            // uxCookies
            // 
            this.uxCookies.AllowUserToAddRows = false;
            this.uxCookies.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.uxCookies, "uxCookies");
            this.uxCookies.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxCookies.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxCookies.ColumnHeadersVisible = false;
            this.uxCookies.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxCookieNameCol,
            this.uxCookieValueCol});
            this.uxCookies.MultiSelect = false;
            this.uxCookies.Name = "uxCookies";
            this.uxCookies.ReadOnly = true;
            this.uxCookies.RowHeadersVisible = false;
            this.uxCookies.RowTemplate.DividerHeight = 1;
            this.uxCookies.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxCookies.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxWarnings
            // 
            this.uxWarnings.AllowUserToAddRows = false;
            this.uxWarnings.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.uxWarnings, "uxWarnings");
            this.uxWarnings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.uxWarnings.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxWarnings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxWarnings.ColumnHeadersVisible = false;
            this.uxWarnings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxWarningsNameCol});
            this.uxWarnings.MultiSelect = false;
            this.uxWarnings.Name = "uxWarnings";
            this.uxWarnings.ReadOnly = true;
            this.uxWarnings.RowHeadersVisible = false;
            this.uxWarnings.RowTemplate.DividerHeight = 1;
            this.uxWarnings.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxWarnings.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.BackColor = System.Drawing.SystemColors.ControlLight;
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.uxSplitContainer.Panel1.Controls.Add(this.uxOpenLink);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxFlowPanelWithLabels);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxContent);
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.uxSplitContainer.Panel2.Controls.Add(this.uxFlowPanel);
            // 
            // uxOpenLink
            // 
            resources.ApplyResources(this.uxOpenLink, "uxOpenLink");
            this.uxOpenLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxOpenLink.LookStupidLikeStandardLinkLabel = true;
            this.uxOpenLink.Name = "uxOpenLink";
            this.uxOpenLink.SpaceClicksLink = true;
            this.uxOpenLink.TabStop = true;
            this.uxOpenLink.UseSystemPainting = true;
            this.uxOpenLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxOpenLink_LinkClicked);
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.ArrangeByTabOrder = true;
            this.uxFlowPanel.Controls.Add(this.uxHeaderLabel);
            this.uxFlowPanel.Controls.Add(this.uxWarnings);
            this.uxFlowPanel.Controls.Add(this.uxCookiesLabel);
            this.uxFlowPanel.Controls.Add(this.uxCookies);
            this.uxFlowPanel.Controls.Add(this.uxWarningsLabel);
            this.uxFlowPanel.Controls.Add(this.uxHeaders);
            this.uxFlowPanel.Name = "uxFlowPanel";
            this.uxFlowPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.uxFlowPanel.ResizeControlsToFitVertically = ((Obnevio.UI.FlowPanel.AutoResize)(17));
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            // 
            // uxWarningsNameCol
            // 
            this.uxWarningsNameCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxWarningsNameCol.DividerWidth = 1;
            resources.ApplyResources(this.uxWarningsNameCol, "uxWarningsNameCol");
            this.uxWarningsNameCol.Name = "uxWarningsNameCol";
            this.uxWarningsNameCol.ReadOnly = true;
            // 
            // uxCookieNameCol
            // 
            this.uxCookieNameCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.uxCookieNameCol.DividerWidth = 1;
            resources.ApplyResources(this.uxCookieNameCol, "uxCookieNameCol");
            this.uxCookieNameCol.Name = "uxCookieNameCol";
            this.uxCookieNameCol.ReadOnly = true;
            // 
            // uxCookieValueCol
            // 
            this.uxCookieValueCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxCookieValueCol, "uxCookieValueCol");
            this.uxCookieValueCol.Name = "uxCookieValueCol";
            this.uxCookieValueCol.ReadOnly = true;
            this.uxCookieValueCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // TestResponseDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxOK;
            this.Controls.Add(this.uxSplitContainer);
            this.Controls.Add(this.uxOK);
            this.Name = "TestResponseDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxHeaders)).EndInit();
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxCookies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxWarnings)).EndInit();
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel1.PerformLayout();
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Label uxHeaderLabel;
        private System.Windows.Forms.DataGridView uxHeaders;
        private System.Windows.Forms.Label uxWarningsLabel;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels;
        private Obnevio.UI.AutoSizingLabel uxResponseStatus;
        private Obnevio.UI.AutoSizingLabel uxResponseDesc;
        private Obnevio.UI.AutoSizingLabel uxContentLength;
        private System.Windows.Forms.Label uxResponseStatusLabel;
        private System.Windows.Forms.Label uxContentLengthLabel;
        private System.Windows.Forms.Label uxResponseDescLabel;
        private Obnevio.UI.LfTextBox uxContent;
        private System.Windows.Forms.Label uxCookiesLabel;
        private System.Windows.Forms.DataGridView uxCookies;
        private System.Windows.Forms.DataGridView uxWarnings;
        private System.Windows.Forms.SplitContainer uxSplitContainer;
        private Obnevio.UI.FlowPanel uxFlowPanel;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxHeaderName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxHeaderValue;
        private Obnevio.UI.LfLinkLabel uxOpenLink;
        private Obnevio.UI.LfLinkLabel uxRedirect;
        private System.Windows.Forms.Label uxRedirectLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxCookieNameCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxCookieValueCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxWarningsNameCol;
    }
}
