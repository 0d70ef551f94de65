namespace Obnevio.Workflow.UI {
    partial class ActivityBindingProxyCollectionEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityBindingProxyCollectionEditControl));
            this.uxBindings = new Obnevio.Workflow.UI.ActivityBindingCollectionControl();
            this.SuspendLayout();
            // 
            // uxBindings
            // 
            resources.ApplyResources(this.uxBindings, "uxBindings");
            this.uxBindings.BindingCollection = ((Obnevio.Workflow.ComponentModel.ActivityBindingProxyCollection)(resources.GetObject("uxBindings.BindingCollection")));
            this.uxBindings.Context = null;
            this.uxBindings.Name = "uxBindings";
            this.uxBindings.ReadOnly = false;
            this.uxBindings.ValueChanged += new System.EventHandler(this.uxBindings_ValueChanged);
            // 
            // ActivityBindingProxyCollectionEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxBindings);
            this.Name = "ActivityBindingProxyCollectionEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.Workflow.UI.ActivityBindingCollectionControl uxBindings;

    } // ActivityBindingProxyCollectionEditControl
} // namespace
