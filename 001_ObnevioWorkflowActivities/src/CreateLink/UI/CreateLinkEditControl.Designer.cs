namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    partial class CreateLinkEditControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateLinkEditControl));
            this.uxLinkTo = new Obnevio.Workflow.UI.ActivityBindingCollectionControl();
            this.uxLinkFromLabel = new System.Windows.Forms.Label();
            this.uxRelationship = new Obnevio.UI.ComboBoxEx();
            this.uxRelationshipLabel = new System.Windows.Forms.Label();
            this.uxLinkToLabel = new System.Windows.Forms.Label();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxLinkFrom = new Obnevio.Workflow.UI.BindingControl();
            this.uxWarnIfExists = new System.Windows.Forms.CheckBox();
            this.uxRefresh = new Obnevio.UI.FlatButton();
            this.SuspendLayout();
            // 
            // uxLinkTo
            // 
            resources.ApplyResources(this.uxLinkTo, "uxLinkTo");
            this.uxLinkTo.Context = null;
            this.uxLinkTo.MaximumBindingsAllowed = int.MaxValue;
            this.uxLinkTo.Name = "uxLinkTo";
            this.uxLinkTo.ReadOnly = false;
            this.uxLinkTo.RightToLeftLayout = false;
            this.uxLinkTo.ValueChanged += new System.EventHandler(this.LinkTo_ValueChanged);
            // 
            // uxLinkFromLabel
            // 
            resources.ApplyResources(this.uxLinkFromLabel, "uxLinkFromLabel");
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
            // uxRelationshipLabel
            // 
            resources.ApplyResources(this.uxRelationshipLabel, "uxRelationshipLabel");
            this.uxRelationshipLabel.Name = "uxRelationshipLabel";
            // 
            // uxLinkToLabel
            // 
            resources.ApplyResources(this.uxLinkToLabel, "uxLinkToLabel");
            this.uxLinkToLabel.Name = "uxLinkToLabel";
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
            // uxWarnIfExists
            // 
            resources.ApplyResources(this.uxWarnIfExists, "uxWarnIfExists");
            this.uxWarnIfExists.Checked = true;
            this.uxWarnIfExists.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxWarnIfExists.Name = "uxWarnIfExists";
            this.uxWarnIfExists.UseVisualStyleBackColor = true;
            this.uxWarnIfExists.CheckedChanged += new System.EventHandler(this.uxWarnIfExists_CheckedChanged);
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
            // CreateLinkEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxWarnIfExists);
            this.Controls.Add(this.uxLinkFrom);
            this.Controls.Add(this.uxLinkToLabel);
            this.Controls.Add(this.uxLinkTo);
            this.Controls.Add(this.uxRelationshipLabel);
            this.Controls.Add(this.uxLinkFromLabel);
            this.Controls.Add(this.uxRelationship);
            this.Name = "CreateLinkEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Obnevio.Workflow.UI.ActivityBindingCollectionControl uxLinkTo;
        private System.Windows.Forms.Label uxLinkFromLabel;
        private Obnevio.UI.ComboBoxEx uxRelationship;
        private System.Windows.Forms.Label uxRelationshipLabel;
        private System.Windows.Forms.Label uxLinkToLabel;
        private System.Windows.Forms.ToolTip uxToolTip;
        private Obnevio.Workflow.UI.BindingControl uxLinkFrom;
        private System.Windows.Forms.CheckBox uxWarnIfExists;
        private Obnevio.UI.FlatButton uxRefresh;
    }
}
