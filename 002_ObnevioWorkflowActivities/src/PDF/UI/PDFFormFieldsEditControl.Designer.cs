namespace Obnevio.Workflow.Activities.PDF.UI
{
    partial class PDFFormFieldsEditControl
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
            if (uxThumbnail.Image != null)
            {
                uxThumbnail.Dispose();
            }
            SetLastDownloadFile(null);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFormFieldsEditControl));
            this.uxThumbnail = new System.Windows.Forms.PictureBox();
            this.uxFields = new Obnevio.UI.RecordList();
            this.uxRefreshPDF = new System.Windows.Forms.Button();
            this.uxLoadingFieldsLabel = new Obnevio.UI.AutoSizingLinkLabel();
            this.uxAttachments = new Obnevio.UI.ComboBoxEx();
            this.label1 = new System.Windows.Forms.Label();
            this.uxBrowseButton = new System.Windows.Forms.Button();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.uxThumbnail)).BeginInit();
            this.uxFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxThumbnail
            // 
            resources.ApplyResources(this.uxThumbnail, "uxThumbnail");
            this.uxThumbnail.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uxThumbnail.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxThumbnail.Name = "uxThumbnail";
            this.uxThumbnail.TabStop = false;
            this.uxThumbnail.Click += new System.EventHandler(this.HandleThumbnailClicked);
            // 
            // uxFields
            // 
            this.uxFields.AddButtonAutoSize = true;
            this.uxFields.AddButtonEnabled = false;
            this.uxFields.AddButtonText = "&Add New...";
            this.uxFields.AllowCopyPaste = true;
            this.uxFields.AllowExpandCollapseAll = true;
            this.uxFields.AllowIndividualExpandCollapse = false;
            this.uxFields.AllowReordering = false;
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.Controls.Add(this.uxRefreshPDF);
            this.uxFields.DefaultTitle = "PDF Field";
            this.uxFields.DefaultValues = new object[0];
            this.uxFields.HotColor = System.Drawing.SystemColors.Control;
            this.uxFields.Name = "uxFields";
            this.uxFields.NormalColor = System.Drawing.SystemColors.Control;
            this.uxFields.PressedColor = System.Drawing.SystemColors.Control;
            this.uxFields.ReadOnly = false;
            this.uxFields.RightToLeftLayout = false;
            this.uxFields.ShowAddNew = true;
            this.uxFields.SubjectColor = System.Drawing.Color.Black;
            this.uxFields.SubjectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.uxFields.Subjects = new string[0];
            this.uxFields.TitleColor = System.Drawing.Color.Black;
            this.uxFields.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.uxFields.ValueColor = System.Drawing.Color.Black;
            this.uxFields.ValueFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            // 
            // uxRefreshPDF
            // 
            resources.ApplyResources(this.uxRefreshPDF, "uxRefreshPDF");
            this.uxRefreshPDF.Name = "uxRefreshPDF";
            this.uxRefreshPDF.UseVisualStyleBackColor = true;
            this.uxRefreshPDF.Click += new System.EventHandler(this.uxRefreshPDF_Click);
            // 
            // uxLoadingFieldsLabel
            // 
            resources.ApplyResources(this.uxLoadingFieldsLabel, "uxLoadingFieldsLabel");
            this.uxLoadingFieldsLabel.LookStupidLikeStandardLinkLabel = true;
            this.uxLoadingFieldsLabel.Name = "uxLoadingFieldsLabel";
            this.uxLoadingFieldsLabel.UseSystemPainting = true;
            this.uxLoadingFieldsLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxLoadingFieldsLabel_LinkClicked);
            // 
            // uxAttachments
            // 
            resources.ApplyResources(this.uxAttachments, "uxAttachments");
            this.uxAttachments.DropDownMaxExtraWidth = 43;
            this.uxAttachments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxAttachments.DropDownWidth = 155;
            this.uxAttachments.FormattingEnabled = true;
            this.uxAttachments.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxAttachments.IsDataLoaded = false;
            this.uxAttachments.Name = "uxAttachments";
            this.uxAttachments.ShouldDelayLoad = true;
            this.uxAttachments.ShowMessageBoxOnDelayLoadError = true;
            this.uxAttachments.UseDisplayNameAttributeToDisplay = false;
            this.uxAttachments.UserDelayLoadData = null;
            this.uxAttachments.ValueChangedTimerTick = 1000;
            this.uxAttachments.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleAttachmentSelectedIndexChanged);
            this.uxAttachments.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadAttachments);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new System.EventHandler(this.HandleBrowseClicked);
            // 
            // PDFFormFieldsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxBrowseButton);
            this.Controls.Add(this.uxAttachments);
            this.Controls.Add(this.uxThumbnail);
            this.Controls.Add(this.uxLoadingFieldsLabel);
            this.Controls.Add(this.uxFields);
            this.Name = "PDFFormFieldsEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxThumbnail)).EndInit();
            this.uxFields.ResumeLayout(false);
            this.uxFields.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox uxThumbnail;
        private Obnevio.UI.RecordList uxFields;
        private Obnevio.UI.ComboBoxEx uxAttachments;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button uxBrowseButton;
        private System.Windows.Forms.ToolTip uxToolTip;
        private Obnevio.UI.AutoSizingLinkLabel uxLoadingFieldsLabel;
        private System.Windows.Forms.Button uxRefreshPDF;
    }
}
