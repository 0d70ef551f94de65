namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    partial class FaultTypeBrowseDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultTypeBrowseDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxCustomType = new Obnevio.UI.LfTextBox();
            this.uxTypeTreeLabel = new System.Windows.Forms.Label();
            this.uxTypeTree = new ExceptionTypeTree();
            this.uxImageList = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.uxProgressBar = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxProgressBar)).BeginInit();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.uxHelp_Click);
            // 
            // uxCustomType
            // 
            resources.ApplyResources(this.uxCustomType, "uxCustomType");
            this.uxCustomType.Name = "uxCustomType";
            this.uxCustomType.TextChanged += new System.EventHandler(this.HandleCustomTypeTextChanged);
            // 
            // uxTypeTreeLabel
            // 
            resources.ApplyResources(this.uxTypeTreeLabel, "uxTypeTreeLabel");
            this.uxTypeTreeLabel.Name = "uxTypeTreeLabel";
            // 
            // uxTypeTree
            // 
            this.uxTypeTree.AllowDrop = true;
            resources.ApplyResources(this.uxTypeTree, "uxTypeTree");
            this.uxTypeTree.AutoCollapseMode = true;
            this.uxTypeTree.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.uxTypeTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.uxTypeTree.HideSelection = false;
            this.uxTypeTree.HotTracking = true;
            this.uxTypeTree.ImageList = this.uxImageList;
            this.uxTypeTree.LabelEdit = true;
            this.uxTypeTree.Name = "uxTypeTree";
            this.uxTypeTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.HandleTypeSelected);
            // 
            // uxImageList
            // 
            this.uxImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.uxImageList, "uxImageList");
            this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxProgressBar
            // 
            resources.ApplyResources(this.uxProgressBar, "uxProgressBar");
            this.uxProgressBar.BackColor = System.Drawing.SystemColors.Window;
            this.uxProgressBar.Name = "uxProgressBar";
            this.uxProgressBar.TabStop = false;
            // 
            // FaultTypeBrowseDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxProgressBar);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxTypeTree);
            this.Controls.Add(this.uxTypeTreeLabel);
            this.Controls.Add(this.uxCustomType);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FaultTypeBrowseDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxProgressBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.LfTextBox uxCustomType;
        private System.Windows.Forms.Label uxTypeTreeLabel;
        private ExceptionTypeTree uxTypeTree;
        private System.Windows.Forms.ImageList uxImageList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox uxProgressBar;
    }
}
