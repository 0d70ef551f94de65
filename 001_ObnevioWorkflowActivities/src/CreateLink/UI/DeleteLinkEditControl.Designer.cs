namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    partial class DeleteLinkEditControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteLinkEditControl));
            this.uxLinkTargets = new Obnevio.Workflow.UI.ActivityBindingCollectionControl();
            this.uxLinkFromLabel = new System.Windows.Forms.Label();
            this.uxRelationship = new Obnevio.UI.ComboBoxEx();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxLinkFrom = new Obnevio.Workflow.UI.BindingControl();
            this.uxLinkTargetsLabel = new System.Windows.Forms.Label();
            this.uxRelationshipLabel = new System.Windows.Forms.Label();
            this.uxAllLinkedEntriesRadio = new System.Windows.Forms.RadioButton();
            this.uxSpecificEntriesRadio = new System.Windows.Forms.RadioButton();
            this.uxDeleteReverseCheckbox = new System.Windows.Forms.CheckBox();
            this.uxRefresh = new Obnevio.UI.FlatButton();
            this.SuspendLayout();
            // 
            // uxLinkTargets
            // 
            resources.ApplyResources(this.uxLinkTargets, "uxLinkTargets");
            this.uxLinkTargets.Context = null;
            this.uxLinkTargets.MaximumBindingsAllowed = 2147483647;
            this.uxLinkTargets.Name = "uxLinkTargets";
            this.uxLinkTargets.ReadOnly = false;
            this.uxLinkTargets.RightToLeftLayout = false;
            this.uxLinkTargets.ValueChanged += new System.EventHandler(this.LinkTargets_ValueChanged);
            // 
            // uxLinkFromLabel
            // 
            resources.ApplyResources(this.uxLinkFromLabel, "uxLinkFromLabel");
            this.uxLinkFromLabel.AutoEllipsis = true;
            this.uxLinkFromLabel.Name = "uxLinkFromLabel";
            // 
            // uxRelationship
            // 
            resources.ApplyResources(this.uxRelationship, "uxRelationship");
            this.uxRelationship.DropDownMaxExtraWidth = 13;
            this.uxRelationship.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRelationship.DropDownWidth = 213;
            this.uxRelationship.FormattingEnabled = true;
            this.uxRelationship.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxRelationship.IsDataLoaded = false;
            this.uxRelationship.Name = "uxRelationship";
            this.uxRelationship.ShouldDelayLoad = true;
            this.uxRelationship.ShowMessageBoxOnDelayLoadError = true;
            this.uxRelationship.UserDelayLoadData = null;
            this.uxRelationship.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadRelationships);
            this.uxRelationship.SelectedIndexChanged += new System.EventHandler(this.Relationship_SelectedIndexChanged);
            // 
            // uxLinkFrom
            // 
            resources.ApplyResources(this.uxLinkFrom, "uxLinkFrom");
            this.uxLinkFrom.AutoSizeHeight = true;
            this.uxLinkFrom.HandleNullBindingAsStartingEntry = true;
            this.uxLinkFrom.HelpTopic = null;
            this.uxLinkFrom.MinimumControlWidth = 0;
            this.uxLinkFrom.Name = "uxLinkFrom";
            this.uxLinkFrom.ReadOnly = false;
            this.uxLinkFrom.ValueChanged += new System.EventHandler(this.LinkFrom_ValueChanged);
            // 
            // uxLinkTargetsLabel
            // 
            resources.ApplyResources(this.uxLinkTargetsLabel, "uxLinkTargetsLabel");
            this.uxLinkTargetsLabel.AutoEllipsis = true;
            this.uxLinkTargetsLabel.Name = "uxLinkTargetsLabel";
            // 
            // uxRelationshipLabel
            // 
            resources.ApplyResources(this.uxRelationshipLabel, "uxRelationshipLabel");
            this.uxRelationshipLabel.AutoEllipsis = true;
            this.uxRelationshipLabel.Name = "uxRelationshipLabel";
            // 
            // uxAllLinkedEntriesRadio
            // 
            resources.ApplyResources(this.uxAllLinkedEntriesRadio, "uxAllLinkedEntriesRadio");
            this.uxAllLinkedEntriesRadio.AutoEllipsis = true;
            this.uxAllLinkedEntriesRadio.Checked = true;
            this.uxAllLinkedEntriesRadio.Name = "uxAllLinkedEntriesRadio";
            this.uxAllLinkedEntriesRadio.TabStop = true;
            this.uxAllLinkedEntriesRadio.UseVisualStyleBackColor = true;
            this.uxAllLinkedEntriesRadio.CheckedChanged += new System.EventHandler(this.uxAllLinkedEntriesRadio_CheckedChanged);
            // 
            // uxSpecificEntriesRadio
            // 
            resources.ApplyResources(this.uxSpecificEntriesRadio, "uxSpecificEntriesRadio");
            this.uxSpecificEntriesRadio.AutoEllipsis = true;
            this.uxSpecificEntriesRadio.Name = "uxSpecificEntriesRadio";
            this.uxSpecificEntriesRadio.UseVisualStyleBackColor = true;
            this.uxSpecificEntriesRadio.CheckedChanged += new System.EventHandler(this.uxSpecificEntriesRadio_CheckedChanged);
            // 
            // uxDeleteReverseCheckbox
            // 
            resources.ApplyResources(this.uxDeleteReverseCheckbox, "uxDeleteReverseCheckbox");
            this.uxDeleteReverseCheckbox.AutoEllipsis = true;
            this.uxDeleteReverseCheckbox.Name = "uxDeleteReverseCheckbox";
            this.uxDeleteReverseCheckbox.UseVisualStyleBackColor = true;
            this.uxDeleteReverseCheckbox.CheckedChanged += new System.EventHandler(this.uxDeleteReverseCheckbox_CheckedChanged);
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.Click += new System.EventHandler(this.uxRefresh_Click);
            // 
            // DeleteLinkEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxAllLinkedEntriesRadio);
            this.Controls.Add(this.uxSpecificEntriesRadio);
            this.Controls.Add(this.uxDeleteReverseCheckbox);
            this.Controls.Add(this.uxRelationshipLabel);
            this.Controls.Add(this.uxLinkFrom);
            this.Controls.Add(this.uxLinkTargetsLabel);
            this.Controls.Add(this.uxLinkTargets);
            this.Controls.Add(this.uxLinkFromLabel);
            this.Controls.Add(this.uxRelationship);
            this.Name = "DeleteLinkEditControl";
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label uxLinkFromLabel;
        private Obnevio.UI.ComboBoxEx uxRelationship;
        private System.Windows.Forms.ToolTip uxToolTip;
        private Obnevio.Workflow.UI.BindingControl uxLinkFrom;
        private System.Windows.Forms.Label uxLinkTargetsLabel;
        private Obnevio.Workflow.UI.ActivityBindingCollectionControl uxLinkTargets;
        private System.Windows.Forms.Label uxRelationshipLabel;
        private System.Windows.Forms.RadioButton uxAllLinkedEntriesRadio;
        private System.Windows.Forms.RadioButton uxSpecificEntriesRadio;
        private System.Windows.Forms.CheckBox uxDeleteReverseCheckbox;
        private Obnevio.UI.FlatButton uxRefresh;
    }
}
