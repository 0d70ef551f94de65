namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    partial class SharePointServerEditControl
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
            if (this.uxRefresh.Image != null)
            {
                this.uxRefresh.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharePointServerEditControl));
            this.uxServers = new Obnevio.UI.ComboBoxEx();
            this.uxAuthentication = new Obnevio.UI.AutoSizingLabel();
            this.uxAuthenticationLabel = new Obnevio.UI.AutoSizingLabel();
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxHostName = new Obnevio.UI.AutoSizingLabel();
            this.uxHostLabel = new System.Windows.Forms.Label();
            this.uxTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.uxRefresh = new Obnevio.UI.FlatButton();
            this.uxFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxServers
            // 
            resources.ApplyResources(this.uxServers, "uxServers");
            this.uxServers.DropDownMaxExtraWidth = 39;
            this.uxServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxServers.DropDownWidth = 214;
            this.uxServers.FormattingEnabled = true;
            this.uxServers.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxServers.IsDataLoaded = false;
            this.uxServers.Name = "uxServers";
            this.uxServers.UserDelayLoadData = null;
            this.uxServers.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleServersDelayLoadData);
            this.uxServers.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleServersSelectedIndexChanged);
            // 
            // uxAuthentication
            // 
            resources.ApplyResources(this.uxAuthentication, "uxAuthentication");
            this.uxAuthentication.AutoEllipsis = true;
            this.uxAuthentication.MaximumHeight = 0;
            this.uxAuthentication.Name = "uxAuthentication";
            // 
            // uxAuthenticationLabel
            // 
            resources.ApplyResources(this.uxAuthenticationLabel, "uxAuthenticationLabel");
            this.uxAuthenticationLabel.MaximumHeight = 0;
            this.uxAuthenticationLabel.Name = "uxAuthenticationLabel";
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Control1 = this.uxHostName;
            this.uxFlowPanel.Control2 = this.uxAuthentication;
            this.uxFlowPanel.Controls.Add(this.uxHostName);
            this.uxFlowPanel.Controls.Add(this.uxAuthentication);
            this.uxFlowPanel.Controls.Add(this.uxHostLabel);
            this.uxFlowPanel.Controls.Add(this.uxAuthenticationLabel);
            this.uxFlowPanel.Label1 = this.uxHostLabel;
            this.uxFlowPanel.Label2 = this.uxAuthenticationLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxHostName
            // 
            resources.ApplyResources(this.uxHostName, "uxHostName");
            this.uxHostName.AutoEllipsis = true;
            this.uxHostName.MaximumHeight = 0;
            this.uxHostName.Name = "uxHostName";
            // 
            // uxHostLabel
            // 
            resources.ApplyResources(this.uxHostLabel, "uxHostLabel");
            this.uxHostLabel.Name = "uxHostLabel";
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.BorderColor = System.Drawing.Color.Black;
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.DisabledImage = null;
            this.uxRefresh.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Hidden;
            this.uxRefresh.DrawBorder = true;
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Image = null;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.StretchImage = false;
            this.uxRefresh.TreatDoubleClicksAsTwoSingleClicks = true;
            this.uxRefresh.Click += new System.EventHandler(this.HandleRefreshLinkClicked);
            // 
            // SharePointServerEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxServers);
            this.Controls.Add(this.uxFlowPanel);
            this.DoubleBuffered = true;
            this.Name = "SharePointServerEditControl";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.UI.ComboBoxEx uxServers;
        private Obnevio.UI.AutoSizingLabel uxAuthentication;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private System.Windows.Forms.ToolTip uxTooltip;
        private Obnevio.UI.AutoSizingLabel uxAuthenticationLabel;
        private Obnevio.UI.AutoSizingLabel uxHostName;
        private System.Windows.Forms.Label uxHostLabel;
        private Obnevio.UI.FlatButton uxRefresh;
    }
}
