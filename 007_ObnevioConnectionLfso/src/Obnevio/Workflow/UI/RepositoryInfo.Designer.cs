namespace Obnevio.Workflow.UI
{
    partial class RepositoryInfo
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {            
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryInfo));
            this.groupBox2 = new Obnevio.UI.RtlGroupBox();
            this.uxValidateLabel = new System.Windows.Forms.Label();
            this.pbValidate = new System.Windows.Forms.ProgressBar();
            this.btnValidate = new System.Windows.Forms.Button();
            this.uxFlowPanelWithLabels2 = new Obnevio.UI.FlowPanelWithLabels();
            this.tbUser = new Obnevio.UI.LfTextBox();
            this.tbPassword = new Obnevio.UI.LfTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbServer = new Obnevio.UI.LfComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new Obnevio.UI.RtlGroupBox();
            this.uxFlowPanelWithLabels1 = new Obnevio.UI.FlowPanelWithLabels();
            this.cbRepository = new Obnevio.UI.LfComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.uxFlowPanelWithLabels2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.uxFlowPanelWithLabels1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.uxValidateLabel);
            this.groupBox2.Controls.Add(this.pbValidate);
            this.groupBox2.Controls.Add(this.btnValidate);
            this.groupBox2.Controls.Add(this.uxFlowPanelWithLabels2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.RightToLeftLayout = false;
            this.groupBox2.TabStop = false;
            // 
            // uxValidateLabel
            // 
            resources.ApplyResources(this.uxValidateLabel, "uxValidateLabel");
            this.uxValidateLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.uxValidateLabel.Name = "uxValidateLabel";
            // 
            // pbValidate
            // 
            resources.ApplyResources(this.pbValidate, "pbValidate");
            this.pbValidate.Name = "pbValidate";
            // 
            // btnValidate
            // 
            resources.ApplyResources(this.btnValidate, "btnValidate");
            this.btnValidate.Name = "btnValidate";
            this.btnValidate.UseVisualStyleBackColor = true;
            this.btnValidate.Click += new System.EventHandler(this.btnValidate_Click);
            // 
            // uxFlowPanelWithLabels2
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels2, "uxFlowPanelWithLabels2");
            this.uxFlowPanelWithLabels2.Control1 = this.tbUser;
            this.uxFlowPanelWithLabels2.Control2 = this.tbPassword;
            this.uxFlowPanelWithLabels2.Controls.Add(this.tbUser);
            this.uxFlowPanelWithLabels2.Controls.Add(this.tbPassword);
            this.uxFlowPanelWithLabels2.Controls.Add(this.label4);
            this.uxFlowPanelWithLabels2.Controls.Add(this.label5);
            this.uxFlowPanelWithLabels2.Label1 = this.label4;
            this.uxFlowPanelWithLabels2.Label2 = this.label5;
            this.uxFlowPanelWithLabels2.Name = "uxFlowPanelWithLabels2";
            // 
            // tbUser
            // 
            resources.ApplyResources(this.tbUser, "tbUser");
            this.tbUser.Name = "tbUser";
            this.tbUser.UseInternalContextMenu = true;
            this.tbUser.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseInternalContextMenu = true;
            this.tbPassword.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbServer
            // 
            resources.ApplyResources(this.cbServer, "cbServer");
            this.cbServer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbServer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbServer.Name = "cbServer";
            this.cbServer.SelectedIndexChanged += new System.EventHandler(this.HandleSelectionChanged);
            this.cbServer.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.uxFlowPanelWithLabels1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeftLayout = false;
            this.groupBox1.TabStop = false;
            // 
            // uxFlowPanelWithLabels1
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels1, "uxFlowPanelWithLabels1");
            this.uxFlowPanelWithLabels1.Control1 = this.cbServer;
            this.uxFlowPanelWithLabels1.Control2 = this.cbRepository;
            this.uxFlowPanelWithLabels1.Controls.Add(this.cbServer);
            this.uxFlowPanelWithLabels1.Controls.Add(this.cbRepository);
            this.uxFlowPanelWithLabels1.Controls.Add(this.label2);
            this.uxFlowPanelWithLabels1.Controls.Add(this.label3);
            this.uxFlowPanelWithLabels1.Label1 = this.label2;
            this.uxFlowPanelWithLabels1.Label2 = this.label3;
            this.uxFlowPanelWithLabels1.Name = "uxFlowPanelWithLabels1";
            // 
            // cbRepository
            // 
            resources.ApplyResources(this.cbRepository, "cbRepository");
            this.cbRepository.FormattingEnabled = true;
            this.cbRepository.Name = "cbRepository";
            this.cbRepository.SelectedIndexChanged += new System.EventHandler(this.HandleSelectionChanged);
            this.cbRepository.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // RepositoryInfo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new System.Drawing.Size(165, 200);
            this.Name = "RepositoryInfo";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.uxFlowPanelWithLabels2.ResumeLayout(false);
            this.uxFlowPanelWithLabels2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.uxFlowPanelWithLabels1.ResumeLayout(false);
            this.uxFlowPanelWithLabels1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.UI.RtlGroupBox groupBox2;
        private System.Windows.Forms.ProgressBar pbValidate;
        private System.Windows.Forms.Button btnValidate;
        private Obnevio.UI.LfTextBox tbPassword;
        private System.Windows.Forms.Label label5;
        private Obnevio.UI.LfTextBox tbUser;
        private System.Windows.Forms.Label label4;
        private Obnevio.UI.LfComboBox cbServer;
        private System.Windows.Forms.Label label2;
        private Obnevio.UI.RtlGroupBox groupBox1;
        private Obnevio.UI.LfComboBox cbRepository;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label uxValidateLabel;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels2;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels1;
    }
}
