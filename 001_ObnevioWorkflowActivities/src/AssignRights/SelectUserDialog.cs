/*
 * Modal dialog for choosing one user name from a sorted drop-down filled from the given list. The
 * OK button, which is also the accept button, copies the combo box text into selectedUser as the
 * dialog closes. If the dialog is closed any other way, selectedUser stays empty.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;


namespace Obnevio.Workflow.Activities.AssignRights
{
    public class SelectUserDialog : System.Windows.Forms.Form
    {
        internal string selectedUser;

        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ComboBox comboUsers;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button OKButton;
        private Obnevio.UI.FlowPanelWithLabels flowPanelWithLabels1;
        /// <summary>
        /// Each element is cast to string by the foreach, so a non-string element throws
        /// InvalidCastException. Because the combo box is sorted, items appear alphabetically
        /// regardless of list order.
        /// </summary>
        public SelectUserDialog(ArrayList list)
        {
            this.InitializeComponent();
            selectedUser = string.Empty;
            
            foreach (string x in list)
            {
                this.comboUsers.Items.Add(x);
            }
        }

        private void VolumeDialog_Load(object sender, System.EventArgs e)
        {
        }


        /// <summary>
        /// Reads Text rather than the selected item, so whatever the box shows when OK is pressed
        /// is returned.
        /// </summary>
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            selectedUser = this.comboUsers.Text;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUserDialog));
            this.comboUsers = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.flowPanelWithLabels1 = new Obnevio.UI.FlowPanelWithLabels();
            this.flowPanelWithLabels1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboUsers
            // 
            resources.ApplyResources(this.comboUsers, "comboUsers");
            this.comboUsers.FormattingEnabled = true;
            this.comboUsers.Name = "comboUsers";
            this.comboUsers.Sorted = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // flowPanelWithLabels1
            // 
            resources.ApplyResources(this.flowPanelWithLabels1, "flowPanelWithLabels1");
            this.flowPanelWithLabels1.Control1 = this.comboUsers;
            this.flowPanelWithLabels1.Controls.Add(this.comboUsers);
            this.flowPanelWithLabels1.Controls.Add(this.label1);
            this.flowPanelWithLabels1.Label1 = this.label1;
            this.flowPanelWithLabels1.Name = "flowPanelWithLabels1";
            // 
            // SelectUserDialog
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.flowPanelWithLabels1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectUserDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.VolumeDialog_Load);
            this.flowPanelWithLabels1.ResumeLayout(false);
            this.flowPanelWithLabels1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
