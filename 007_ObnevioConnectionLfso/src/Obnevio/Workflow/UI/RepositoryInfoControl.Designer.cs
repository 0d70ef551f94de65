namespace Obnevio.Workflow.UI
{
    public partial class RepositoryInfoControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ProgressBar uxValidateProgressBar;
        private System.Windows.Forms.Button uxValidateButton;
        private Obnevio.UI.LfTextBox uxPassword;
        private System.Windows.Forms.Label uxPasswordLabel;
        private Obnevio.UI.LfTextBox uxUser;
        private System.Windows.Forms.Label uxUserNameLabel;
        private Obnevio.UI.LfComboBox uxServer;
        private System.Windows.Forms.Label uxServerLabel;
        private Obnevio.UI.LfComboBox uxRepository;
        private System.Windows.Forms.Label uxRepositoryLabel;
        private System.Windows.Forms.Label uxValidationResult;
        private Obnevio.UI.LfLinkLabel uxValidationDetails;
        private System.Windows.Forms.PictureBox uxValidationDetailsImage;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryInfoControl));
            this.uxValidateProgressBar = new System.Windows.Forms.ProgressBar();
            this.uxValidateButton = new System.Windows.Forms.Button();
            this.uxPassword = new Obnevio.UI.LfTextBox();
            this.uxPasswordLabel = new System.Windows.Forms.Label();
            this.uxUser = new Obnevio.UI.LfTextBox();
            this.uxUserNameLabel = new System.Windows.Forms.Label();
            this.uxServer = new Obnevio.UI.LfComboBox();
            this.uxServerLabel = new System.Windows.Forms.Label();
            this.uxRepository = new Obnevio.UI.LfComboBox();
            this.uxRepositoryLabel = new System.Windows.Forms.Label();
            this.uxValidationResult = new System.Windows.Forms.Label();
            this.uxValidationDetails = new Obnevio.UI.LfLinkLabel();
            this.uxValidationDetailsImage = new System.Windows.Forms.PictureBox();
            this.uxFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            ((System.ComponentModel.ISupportInitialize)(this.uxValidationDetailsImage)).BeginInit();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxValidateProgressBar
            // 
            resources.ApplyResources(this.uxValidateProgressBar, "uxValidateProgressBar");
            this.uxValidateProgressBar.Name = "uxValidateProgressBar";
            // 
            // uxValidateButton
            // 
            resources.ApplyResources(this.uxValidateButton, "uxValidateButton");
            this.uxValidateButton.Name = "uxValidateButton";
            this.uxValidateButton.UseVisualStyleBackColor = true;
            this.uxValidateButton.Click += new System.EventHandler(this.btnValidate_Click);
            // 
            // uxPassword
            // 
            resources.ApplyResources(this.uxPassword, "uxPassword");
            this.uxPassword.Name = "uxPassword";
            this.uxPassword.UseInternalContextMenu = true;
            this.uxPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
            // 
            // uxPasswordLabel
            // 
            resources.ApplyResources(this.uxPasswordLabel, "uxPasswordLabel");
            this.uxPasswordLabel.Name = "uxPasswordLabel";
            // 
            // uxUser
            // 
            resources.ApplyResources(this.uxUser, "uxUser");
            this.uxUser.Name = "uxUser";
            this.uxUser.UseInternalContextMenu = true;
            this.uxUser.TextChanged += new System.EventHandler(this.tbUser_TextChanged);
            // 
            // uxUserNameLabel
            // 
            resources.ApplyResources(this.uxUserNameLabel, "uxUserNameLabel");
            this.uxUserNameLabel.Name = "uxUserNameLabel";
            // 
            // uxServer
            // 
            resources.ApplyResources(this.uxServer, "uxServer");
            this.uxServer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxServer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.uxServer.Name = "uxServer";
            this.uxServer.SelectedIndexChanged += new System.EventHandler(this.cbServer_SelectedIndexChanged);
            this.uxServer.TextUpdate += new System.EventHandler(this.cbServer_TextUpdate);
            // 
            // uxServerLabel
            // 
            resources.ApplyResources(this.uxServerLabel, "uxServerLabel");
            this.uxServerLabel.Name = "uxServerLabel";
            // 
            // uxRepository
            // 
            resources.ApplyResources(this.uxRepository, "uxRepository");
            this.uxRepository.FormattingEnabled = true;
            this.uxRepository.Name = "uxRepository";
            this.uxRepository.SelectedIndexChanged += new System.EventHandler(this.cbRepository_SelectedIndexChanged);
            this.uxRepository.TextUpdate += new System.EventHandler(this.cbRepository_TextUpdate);
            // 
            // uxRepositoryLabel
            // 
            resources.ApplyResources(this.uxRepositoryLabel, "uxRepositoryLabel");
            this.uxRepositoryLabel.Name = "uxRepositoryLabel";
            // 
            // uxValidationResult
            // 
            resources.ApplyResources(this.uxValidationResult, "uxValidationResult");
            this.uxValidationResult.BackColor = System.Drawing.Color.Transparent;
            this.uxValidationResult.MinimumSize = new System.Drawing.Size(20, 13);
            this.uxValidationResult.Name = "uxValidationResult";
            this.uxValidationResult.TextChanged += new System.EventHandler(this.ValidationResults_TextChanged);
            // 
            // uxValidationDetails
            // 
            resources.ApplyResources(this.uxValidationDetails, "uxValidationDetails");
            this.uxValidationDetails.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxValidationDetails.LookStupidLikeStandardLinkLabel = true;
            this.uxValidationDetails.Name = "uxValidationDetails";
            this.uxValidationDetails.SpaceClicksLink = false;
            this.uxValidationDetails.UseSystemPainting = true;
            this.uxValidationDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ValidationDetails_LinkClicked);
            // 
            // uxValidationDetailsImage
            // 
            resources.ApplyResources(this.uxValidationDetailsImage, "uxValidationDetailsImage");
            this.uxValidationDetailsImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxValidationDetailsImage.Image = Obnevio.Connection.Properties.Resources.feedback;
            this.uxValidationDetailsImage.Name = "uxValidationDetailsImage";
            this.uxValidationDetailsImage.TabStop = false;
            this.uxValidationDetailsImage.Click += new System.EventHandler(this.ValidationDetailsImage_Click);
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control1 = this.uxServer;
            this.uxFlowPanelWithLabels.Control2 = this.uxRepository;
            this.uxFlowPanelWithLabels.Control3 = this.uxUser;
            this.uxFlowPanelWithLabels.Control4 = this.uxPassword;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxServer);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxRepository);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxUser);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxPassword);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxServerLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxRepositoryLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxUserNameLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxPasswordLabel);
            this.uxFlowPanelWithLabels.Label1 = this.uxServerLabel;
            this.uxFlowPanelWithLabels.Label2 = this.uxRepositoryLabel;
            this.uxFlowPanelWithLabels.Label3 = this.uxUserNameLabel;
            this.uxFlowPanelWithLabels.Label4 = this.uxPasswordLabel;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // RepositoryInfoControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.uxValidationDetailsImage);
            this.Controls.Add(this.uxValidationDetails);
            this.Controls.Add(this.uxValidationResult);
            this.Controls.Add(this.uxValidateButton);
            this.Controls.Add(this.uxValidateProgressBar);
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.MinimumSize = new System.Drawing.Size(198, 135);
            this.Name = "RepositoryInfoControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxValidationDetailsImage)).EndInit();
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
