using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    partial class CreateAutoReplyEditControl
    {
        #region Component Designer generated code
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateAutoReplyEditControl));
            this.SuspendLayout();
            // 
            // CreateAutoReplyEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "CreateAutoReplyEditControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
