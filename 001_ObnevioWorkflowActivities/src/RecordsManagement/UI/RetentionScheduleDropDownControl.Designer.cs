using Obnevio.UI;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    partial class RetentionScheduleDropDownControl
    {
        #region Component Designer generated code

        private System.Windows.Forms.Label uxRSTypeLabel;
        private FlowPanelWithLabels uxRSLabels;
        private System.Windows.Forms.Label uxRSTypeValue;
        private System.Windows.Forms.Label uxRSRetainForValue;
        private System.Windows.Forms.Label uxRSRetainForLabel;
        private System.Windows.Forms.Label uxRSLocationLabel;
        private System.Windows.Forms.Label uxRSLocationValue;
        private System.Windows.Forms.Label uxRSKeepMetadataLabel;
        private System.Windows.Forms.Label uxRSKeepMetadataValue;
        private System.Windows.Forms.Label uxRSAltEventValue;
        private System.Windows.Forms.Label uxRSAltScheduleValue;
        private System.Windows.Forms.Label uxRSAltEventLabel;
        private System.Windows.Forms.Label uxRSAltScheduleLabel;
        private Obnevio.UI.ComboBoxEx uxRetentionScheduleComboBox;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetentionScheduleDropDownControl));
            this.uxRSTypeLabel = new System.Windows.Forms.Label();
            this.uxRSLabels = new FlowPanelWithLabels();
            this.uxRSTypeValue = new System.Windows.Forms.Label();
            this.uxRSRetainForValue = new System.Windows.Forms.Label();
            this.uxRSLocationValue = new System.Windows.Forms.Label();
            this.uxRSKeepMetadataValue = new System.Windows.Forms.Label();
            this.uxRSAltEventValue = new System.Windows.Forms.Label();
            this.uxRSAltScheduleValue = new System.Windows.Forms.Label();
            this.uxRSRetainForLabel = new System.Windows.Forms.Label();
            this.uxRSLocationLabel = new System.Windows.Forms.Label();
            this.uxRSKeepMetadataLabel = new System.Windows.Forms.Label();
            this.uxRSAltEventLabel = new System.Windows.Forms.Label();
            this.uxRSAltScheduleLabel = new System.Windows.Forms.Label();
            this.uxRetentionScheduleComboBox = new Obnevio.UI.ComboBoxEx();
            this.uxRSLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxRSTypeLabel
            // 
            resources.ApplyResources(this.uxRSTypeLabel, "uxRSTypeLabel");
            this.uxRSTypeLabel.Name = "uxRSTypeLabel";
            // 
            // uxRSLabels
            // 
            resources.ApplyResources(this.uxRSLabels, "uxRSLabels");
            this.uxRSLabels.Control1 = this.uxRSTypeValue;
            this.uxRSLabels.Control2 = this.uxRSRetainForValue;
            this.uxRSLabels.Control3 = this.uxRSLocationValue;
            this.uxRSLabels.Control4 = this.uxRSKeepMetadataValue;
            this.uxRSLabels.Control5 = this.uxRSAltEventValue;
            this.uxRSLabels.Control6 = this.uxRSAltScheduleValue;
            this.uxRSLabels.Controls.Add(this.uxRSTypeValue);
            this.uxRSLabels.Controls.Add(this.uxRSRetainForValue);
            this.uxRSLabels.Controls.Add(this.uxRSLocationValue);
            this.uxRSLabels.Controls.Add(this.uxRSKeepMetadataValue);
            this.uxRSLabels.Controls.Add(this.uxRSAltEventValue);
            this.uxRSLabels.Controls.Add(this.uxRSAltScheduleValue);
            this.uxRSLabels.Controls.Add(this.uxRSTypeLabel);
            this.uxRSLabels.Controls.Add(this.uxRSRetainForLabel);
            this.uxRSLabels.Controls.Add(this.uxRSLocationLabel);
            this.uxRSLabels.Controls.Add(this.uxRSKeepMetadataLabel);
            this.uxRSLabels.Controls.Add(this.uxRSAltEventLabel);
            this.uxRSLabels.Controls.Add(this.uxRSAltScheduleLabel);
            this.uxRSLabels.Label1 = this.uxRSTypeLabel;
            this.uxRSLabels.Label2 = this.uxRSRetainForLabel;
            this.uxRSLabels.Label3 = this.uxRSLocationLabel;
            this.uxRSLabels.Label4 = this.uxRSKeepMetadataLabel;
            this.uxRSLabels.Label5 = this.uxRSAltEventLabel;
            this.uxRSLabels.Label6 = this.uxRSAltScheduleLabel;
            this.uxRSLabels.MinimumControlWidth = 0;
            this.uxRSLabels.Name = "uxRSLabels";
            // 
            // uxRSTypeValue
            // 
            resources.ApplyResources(this.uxRSTypeValue, "uxRSTypeValue");
            this.uxRSTypeValue.Name = "uxRSTypeValue";
            // 
            // uxRSRetainForValue
            // 
            resources.ApplyResources(this.uxRSRetainForValue, "uxRSRetainForValue");
            this.uxRSRetainForValue.Name = "uxRSRetainForValue";
            // 
            // uxRSLocationValue
            // 
            resources.ApplyResources(this.uxRSLocationValue, "uxRSLocationValue");
            this.uxRSLocationValue.Name = "uxRSLocationValue";
            // 
            // uxRSKeepMetadataValue
            // 
            resources.ApplyResources(this.uxRSKeepMetadataValue, "uxRSKeepMetadataValue");
            this.uxRSKeepMetadataValue.Name = "uxRSKeepMetadataValue";
            // 
            // uxRSAltEventValue
            // 
            resources.ApplyResources(this.uxRSAltEventValue, "uxRSAltEventValue");
            this.uxRSAltEventValue.Name = "uxRSAltEventValue";
            // 
            // uxRSAltScheduleValue
            // 
            resources.ApplyResources(this.uxRSAltScheduleValue, "uxRSAltScheduleValue");
            this.uxRSAltScheduleValue.Name = "uxRSAltScheduleValue";
            // 
            // uxRSRetainForLabel
            // 
            resources.ApplyResources(this.uxRSRetainForLabel, "uxRSRetainForLabel");
            this.uxRSRetainForLabel.Name = "uxRSRetainForLabel";
            // 
            // uxRSLocationLabel
            // 
            resources.ApplyResources(this.uxRSLocationLabel, "uxRSLocationLabel");
            this.uxRSLocationLabel.Name = "uxRSLocationLabel";
            // 
            // uxRSKeepMetadataLabel
            // 
            resources.ApplyResources(this.uxRSKeepMetadataLabel, "uxRSKeepMetadataLabel");
            this.uxRSKeepMetadataLabel.Name = "uxRSKeepMetadataLabel";
            // 
            // uxRSAltEventLabel
            // 
            resources.ApplyResources(this.uxRSAltEventLabel, "uxRSAltEventLabel");
            this.uxRSAltEventLabel.Name = "uxRSAltEventLabel";
            // 
            // uxRSAltScheduleLabel
            // 
            resources.ApplyResources(this.uxRSAltScheduleLabel, "uxRSAltScheduleLabel");
            this.uxRSAltScheduleLabel.Name = "uxRSAltScheduleLabel";
            // 
            // uxRetentionScheduleComboBox
            // 
            resources.ApplyResources(this.uxRetentionScheduleComboBox, "uxRetentionScheduleComboBox");
            this.uxRetentionScheduleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRetentionScheduleComboBox.DropDownWidth = 201;
            this.uxRetentionScheduleComboBox.FormattingEnabled = true;
            this.uxRetentionScheduleComboBox.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxRetentionScheduleComboBox.IsDataLoaded = false;
            this.uxRetentionScheduleComboBox.Name = "uxRetentionScheduleComboBox";
            this.uxRetentionScheduleComboBox.UseDisplayNameAttributeToDisplay = false;
            this.uxRetentionScheduleComboBox.UserDelayLoadData = null;
            this.uxRetentionScheduleComboBox.UseSCR149144Fix = false;
            this.uxRetentionScheduleComboBox.ValueChangedTimerTick = 1000;
            this.uxRetentionScheduleComboBox.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.uxRetentionSchedule_ValueChanged);
            this.uxRetentionScheduleComboBox.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.uxRetentionSchedule_DelayLoadData);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxRetentionScheduleComboBox);
            this.Controls.Add(this.uxRSLabels);
            this.Name = "RetentionScheduleDropDownControl";
            this.uxRSLabels.ResumeLayout(false);
            this.uxRSLabels.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
