namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    partial class FaultTypeEditControlEx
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
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultTypeEditControlEx));
            this.uxCatchCustom = new System.Windows.Forms.RadioButton();
            this.uxCatchLFSO = new System.Windows.Forms.RadioButton();
            this.uxCatchAll = new System.Windows.Forms.RadioButton();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.uxCustomType = new Obnevio.UI.LfTextBox();
            this.SuspendLayout();
            // 
            // uxCatchCustom
            // 
            resources.ApplyResources(this.uxCatchCustom, "uxCatchCustom");
            this.uxCatchCustom.AutoEllipsis = true;
            this.uxCatchCustom.Name = "uxCatchCustom";
            this.uxCatchCustom.TabStop = true;
            this.uxCatchCustom.UseVisualStyleBackColor = true;
            this.uxCatchCustom.CheckedChanged += new System.EventHandler(this.HandleCatchCustomCheckChanged);
            // 
            // uxCatchLFSO
            // 
            resources.ApplyResources(this.uxCatchLFSO, "uxCatchLFSO");
            this.uxCatchLFSO.AutoEllipsis = true;
            this.uxCatchLFSO.Name = "uxCatchLFSO";
            this.uxCatchLFSO.TabStop = true;
            this.uxCatchLFSO.UseVisualStyleBackColor = true;
            this.uxCatchLFSO.CheckedChanged += new System.EventHandler(this.HandleCatchLFSOCheckChanged);
            // 
            // uxCatchAll
            // 
            resources.ApplyResources(this.uxCatchAll, "uxCatchAll");
            this.uxCatchAll.AutoEllipsis = true;
            this.uxCatchAll.Name = "uxCatchAll";
            this.uxCatchAll.TabStop = true;
            this.uxCatchAll.UseVisualStyleBackColor = true;
            this.uxCatchAll.CheckedChanged += new System.EventHandler(this.HandleCatchAllCheckChanged);
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.HandleBrowseClicked);
            // 
            // uxCustomType
            // 
            resources.ApplyResources(this.uxCustomType, "uxCustomType");
            this.uxCustomType.Name = "uxCustomType";
            this.uxCustomType.ReadOnly = true;
            // 
            // FaultTypeEditControlEx
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxCustomType);
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxCatchCustom);
            this.Controls.Add(this.uxCatchLFSO);
            this.Controls.Add(this.uxCatchAll);
            this.Name = "FaultTypeEditControlEx";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Catch custom radio button.
        /// </summary>
        private System.Windows.Forms.RadioButton uxCatchCustom;

        /// <summary>
        /// Catch LFSO radio button.
        /// </summary>
        private System.Windows.Forms.RadioButton uxCatchLFSO;

        /// <summary>
        /// Catch all radio button.
        /// </summary>
        private System.Windows.Forms.RadioButton uxCatchAll;

        /// <summary>
        /// Browse button.
        /// </summary>
        private System.Windows.Forms.Button uxBrowse;

        /// <summary>
        /// The fault type textbox.
        /// </summary>
        private Obnevio.UI.LfTextBox uxCustomType;
    }
}
