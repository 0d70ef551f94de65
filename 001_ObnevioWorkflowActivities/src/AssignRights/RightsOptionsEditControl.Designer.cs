namespace Obnevio.Workflow.Activities.AssignRights
{
    partial class RightsOptionsEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RightsOptionsEditControl));
            this.buttonListBox1 = new Obnevio.UI.ButtonListBox();
            this.SuspendLayout();
            // 
            // buttonListBox1
            // 
            resources.ApplyResources(this.buttonListBox1, "buttonListBox1");
            this.buttonListBox1.BackColor = System.Drawing.Color.Transparent;
            this.buttonListBox1.HighlightColor = System.Drawing.Color.CornflowerBlue;
            this.buttonListBox1.ButtonPadding = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.buttonListBox1.Name = "buttonListBox1";
            this.buttonListBox1.PreferredHeight = 100;
            this.buttonListBox1.SelectedItem = null;
            // 
            // RightsOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonListBox1);
            this.Name = "RightsOptionsEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.UI.ButtonListBox buttonListBox1;
    }
}
