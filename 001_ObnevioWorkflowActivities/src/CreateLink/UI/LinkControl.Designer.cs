namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    partial class LinkControl
    {
        /// <summary> 
        /// 设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkControl));
            this.uxRelationshipComboBox = new Obnevio.UI.LfWhiteComboBox();
            this.SuspendLayout();
            // 
            // uxRelationshipComboBox
            // 
            resources.ApplyResources(this.uxRelationshipComboBox, "uxRelationshipComboBox");
            this.uxRelationshipComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRelationshipComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRelationshipComboBox.Name = "uxRelationshipComboBox";
            this.uxRelationshipComboBox.SelectedIndexChanged += new System.EventHandler(this.uxRelationshipComboBox_SelectedIndexChanged);
            // 
            // LinkControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRelationshipComboBox);
            this.Name = "LinkControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.UI.LfWhiteComboBox uxRelationshipComboBox;
    }
}
