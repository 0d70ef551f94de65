namespace Obnevio.Workflow.Activities.Email.UI
{
    partial class AttachmentPropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentPropertiesControl));
            this.uxUseZipFile = new System.Windows.Forms.CheckBox();
            this.uxUseSizeLimit = new System.Windows.Forms.CheckBox();
            this.uxUseNotify = new System.Windows.Forms.CheckBox();
            this.uxSizeLimit = new Obnevio.UI.LfNumericUpDown();
            this.uxUseShortcut = new System.Windows.Forms.CheckBox();
            this.uxListNoContentDocs = new System.Windows.Forms.CheckBox();
            this.uxAttachNoContentShortcut = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.uxExcludeEachFlowPanel = new Obnevio.UI.FlowPanel();
            ((System.ComponentModel.ISupportInitialize)(this.uxSizeLimit)).BeginInit();
            this.uxExcludeEachFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxUseZipFile
            // 
            resources.ApplyResources(this.uxUseZipFile, "uxUseZipFile");
            this.uxUseZipFile.AutoEllipsis = true;
            this.uxUseZipFile.Name = "uxUseZipFile";
            // 
            // uxUseSizeLimit
            // 
            resources.ApplyResources(this.uxUseSizeLimit, "uxUseSizeLimit");
            this.uxUseSizeLimit.Name = "uxUseSizeLimit";
            this.uxUseSizeLimit.CheckedChanged += new System.EventHandler(this.UseSizeLimit_CheckedChanged);
            // 
            // uxUseNotify
            // 
            resources.ApplyResources(this.uxUseNotify, "uxUseNotify");
            this.uxUseNotify.AutoEllipsis = true;
            this.uxUseNotify.Name = "uxUseNotify";
            // 
            // uxSizeLimit
            // 
            resources.ApplyResources(this.uxSizeLimit, "uxSizeLimit");
            this.uxSizeLimit.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.uxSizeLimit.Maximum = new decimal(new int[] {
            16000,
            0,
            0,
            0});
            this.uxSizeLimit.Name = "uxSizeLimit";
            this.uxSizeLimit.UseCustomContextMenu = true;
            this.uxSizeLimit.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // uxUseShortcut
            // 
            resources.ApplyResources(this.uxUseShortcut, "uxUseShortcut");
            this.uxUseShortcut.AutoEllipsis = true;
            this.uxUseShortcut.Name = "uxUseShortcut";
            // 
            // uxListNoContentDocs
            // 
            resources.ApplyResources(this.uxListNoContentDocs, "uxListNoContentDocs");
            this.uxListNoContentDocs.AutoEllipsis = true;
            this.uxListNoContentDocs.Name = "uxListNoContentDocs";
            // 
            // uxAttachNoContentShortcut
            // 
            resources.ApplyResources(this.uxAttachNoContentShortcut, "uxAttachNoContentShortcut");
            this.uxAttachNoContentShortcut.AutoEllipsis = true;
            this.uxAttachNoContentShortcut.Name = "uxAttachNoContentShortcut";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoEllipsis = true;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // uxExcludeEachFlowPanel
            // 
            resources.ApplyResources(this.uxExcludeEachFlowPanel, "uxExcludeEachFlowPanel");
            this.uxExcludeEachFlowPanel.ArrangeByTabOrder = true;
            this.uxExcludeEachFlowPanel.Controls.Add(this.uxUseSizeLimit);
            this.uxExcludeEachFlowPanel.Controls.Add(this.uxSizeLimit);
            this.uxExcludeEachFlowPanel.Controls.Add(this.label1);
            this.uxExcludeEachFlowPanel.Name = "uxExcludeEachFlowPanel";
            this.uxExcludeEachFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.uxAttachNoContentShortcut);
            this.Controls.Add(this.uxListNoContentDocs);
            this.Controls.Add(this.uxUseZipFile);
            this.Controls.Add(this.uxUseNotify);
            this.Controls.Add(this.uxUseShortcut);
            this.Controls.Add(this.uxExcludeEachFlowPanel);
            this.Name = "AttachmentPropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxSizeLimit)).EndInit();
            this.uxExcludeEachFlowPanel.ResumeLayout(false);
            this.uxExcludeEachFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox uxUseZipFile;
        private System.Windows.Forms.CheckBox uxUseSizeLimit;
        private System.Windows.Forms.CheckBox uxUseNotify;
        private Obnevio.UI.LfNumericUpDown uxSizeLimit;
        private System.Windows.Forms.CheckBox uxUseShortcut;
        private System.Windows.Forms.CheckBox uxListNoContentDocs;
        private System.Windows.Forms.CheckBox uxAttachNoContentShortcut;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private Obnevio.UI.FlowPanel uxExcludeEachFlowPanel;
    }
}
