namespace Obnevio.Workflow.UI {
    partial class ActivityBindingCollectionControl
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
            } // if

            base.Dispose(disposing);
        } // Dispose()

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityBindingCollectionControl));
            this.uxAdd = new System.Windows.Forms.Button();
            this.uxRemove = new System.Windows.Forms.Button();
            this.uxBindings = new System.Windows.Forms.ListView();
            this.uxName = new System.Windows.Forms.ColumnHeader();
            this.uxEntry = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // uxAdd
            // 
            resources.ApplyResources(this.uxAdd, "uxAdd");
            this.uxAdd.AutoEllipsis = true;
            this.uxAdd.Name = "uxAdd";
            this.uxAdd.UseVisualStyleBackColor = true;
            this.uxAdd.Click += new System.EventHandler(this.uxAdd_Click);
            // 
            // uxRemove
            // 
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.AutoEllipsis = true;
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.UseVisualStyleBackColor = true;
            this.uxRemove.Click += new System.EventHandler(this.uxRemove_Click);
            // 
            // uxBindings
            // 
            resources.ApplyResources(this.uxBindings, "uxBindings");
            this.uxBindings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxName,
            this.uxEntry});
            this.uxBindings.FullRowSelect = true;
            this.uxBindings.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.uxBindings.HideSelection = false;
            this.uxBindings.Name = "uxBindings";
            this.uxBindings.ShowItemToolTips = true;
            this.uxBindings.UseCompatibleStateImageBehavior = false;
            this.uxBindings.View = System.Windows.Forms.View.Details;
            this.uxBindings.SelectedIndexChanged += new System.EventHandler(this.uxBindings_SelectedIndexChanged);
            // 
            // uxName
            // 
            resources.ApplyResources(this.uxName, "uxName");
            // 
            // uxEntry
            // 
            resources.ApplyResources(this.uxEntry, "uxEntry");
            // 
            // ActivityBindingCollectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxAdd);
            this.Controls.Add(this.uxRemove);
            this.Controls.Add(this.uxBindings);
            this.Name = "ActivityBindingCollectionControl";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button uxAdd;
        private System.Windows.Forms.Button uxRemove;
        private System.Windows.Forms.ListView uxBindings;
        private System.Windows.Forms.ColumnHeader uxName;
        private System.Windows.Forms.ColumnHeader uxEntry;

    } // ActivityBindingCollectionControl
} // namespace
