using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Tracking.UI
{
   public partial class ActivityTokenBrowserDialog
   {
      private System.ComponentModel.IContainer components;
      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityTokenBrowserDialog));
         this.uxContainer = new RtlSplitContainer();
         this.uxActivitiesLabel = new System.Windows.Forms.Label();
         this.uxActivities = new LfListView();
         this.uxActivity = new System.Windows.Forms.ColumnHeader();
         this.uxImageList = new System.Windows.Forms.ImageList(this.components);
         this.uxTokensLabel = new System.Windows.Forms.Label();
         this.uxTokens = new LfListView();
         this.uxToken = new System.Windows.Forms.ColumnHeader();
         this.uxCancel = new System.Windows.Forms.Button();
         this.uxHelp = new System.Windows.Forms.Button();
         this.uxOK = new System.Windows.Forms.Button();
         this.uxInstructions = new System.Windows.Forms.Label();
         this.uxIcon = new System.Windows.Forms.PictureBox();
         ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).BeginInit();
         this.uxContainer.Panel1.SuspendLayout();
         this.uxContainer.Panel2.SuspendLayout();
         this.uxContainer.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).BeginInit();
         this.SuspendLayout();
         // 
         // uxContainer
         // 
         resources.ApplyResources(this.uxContainer, "uxContainer");
         this.uxContainer.Name = "uxContainer";
         // 
         // uxContainer.Panel1
         // 
         this.uxContainer.Panel1.Controls.Add(this.uxActivitiesLabel);
         this.uxContainer.Panel1.Controls.Add(this.uxActivities);
         resources.ApplyResources(this.uxContainer.Panel1, "uxContainer.Panel1");
         // 
         // uxContainer.Panel2
         // 
         this.uxContainer.Panel2.Controls.Add(this.uxTokensLabel);
         this.uxContainer.Panel2.Controls.Add(this.uxTokens);
         resources.ApplyResources(this.uxContainer.Panel2, "uxContainer.Panel2");
         this.uxContainer.RightToLeftLayout = false;
         this.uxContainer.TabStop = false;
         // 
         // uxActivitiesLabel
         // 
         resources.ApplyResources(this.uxActivitiesLabel, "uxActivitiesLabel");
         this.uxActivitiesLabel.Name = "uxActivitiesLabel";
         // 
         // uxActivities
         // 
         resources.ApplyResources(this.uxActivities, "uxActivities");
         this.uxActivities.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxActivity});
         this.uxActivities.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
         this.uxActivities.HideSelection = false;
         this.uxActivities.MultiSelect = false;
         this.uxActivities.Name = "uxActivities";
         this.uxActivities.ReadOnly = false;
         this.uxActivities.SmallImageList = this.uxImageList;
         this.uxActivities.UseCompatibleStateImageBehavior = false;
         this.uxActivities.View = System.Windows.Forms.View.Details;
         this.uxActivities.SelectedIndexChanged += new System.EventHandler(this.Activities_SelectedIndexChanged);
         this.uxActivities.Resize += new System.EventHandler(this.Activities_Resize);
         // 
         // uxActivity
         // 
         resources.ApplyResources(this.uxActivity, "uxActivity");
         // 
         // uxImageList
         // 
         this.uxImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
         resources.ApplyResources(this.uxImageList, "uxImageList");
         this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
         // 
         // uxTokensLabel
         // 
         resources.ApplyResources(this.uxTokensLabel, "uxTokensLabel");
         this.uxTokensLabel.Name = "uxTokensLabel";
         // 
         // uxTokens
         // 
         resources.ApplyResources(this.uxTokens, "uxTokens");
         this.uxTokens.CheckBoxes = true;
         this.uxTokens.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxToken});
         this.uxTokens.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
         this.uxTokens.Name = "uxTokens";
         this.uxTokens.ReadOnly = false;
         this.uxTokens.UseCompatibleStateImageBehavior = false;
         this.uxTokens.View = System.Windows.Forms.View.Details;
         this.uxTokens.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.Tokens_ItemChecked);
         this.uxTokens.MouseLeave += new System.EventHandler(this.Tokens_MouseLeave);
         this.uxTokens.Resize += new System.EventHandler(this.Tokens_Resize);
         // 
         // uxToken
         // 
         resources.ApplyResources(this.uxToken, "uxToken");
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
         this.uxHelp.Click += new System.EventHandler(this.HandleHelpClicked);
         // 
         // uxOK
         // 
         resources.ApplyResources(this.uxOK, "uxOK");
         this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.uxOK.Name = "uxOK";
         this.uxOK.UseVisualStyleBackColor = true;
         // 
         // uxInstructions
         // 
         resources.ApplyResources(this.uxInstructions, "uxInstructions");
         this.uxInstructions.Name = "uxInstructions";
         // 
         // uxIcon
         // 
         resources.ApplyResources(this.uxIcon, "uxIcon");
         this.uxIcon.Name = "uxIcon";
         this.uxIcon.TabStop = false;
         // 
         // ActivityTokenBrowserDialog
         // 
         this.AcceptButton = this.uxOK;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.uxCancel;
         this.Controls.Add(this.uxIcon);
         this.Controls.Add(this.uxInstructions);
         this.Controls.Add(this.uxCancel);
         this.Controls.Add(this.uxHelp);
         this.Controls.Add(this.uxOK);
         this.Controls.Add(this.uxContainer);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ActivityTokenBrowserDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.uxContainer.Panel1.ResumeLayout(false);
         this.uxContainer.Panel1.PerformLayout();
         this.uxContainer.Panel2.ResumeLayout(false);
         this.uxContainer.Panel2.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).EndInit();
         this.uxContainer.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).EndInit();
         this.ResumeLayout(false);

      }

      #endregion

      private System.Windows.Forms.Button uxCancel;
      private System.Windows.Forms.Button uxHelp;
      private System.Windows.Forms.Button uxOK;
      private LfListView uxActivities;
      private System.Windows.Forms.ColumnHeader uxActivity;
      private Obnevio.UI.RtlSplitContainer uxContainer;
      private ImageList uxImageList;
      private LfListView uxTokens;
      private System.Windows.Forms.ColumnHeader uxToken;
      private System.Windows.Forms.Label uxInstructions;
      private System.Windows.Forms.PictureBox uxIcon;
      private System.Windows.Forms.Label uxActivitiesLabel;
      private System.Windows.Forms.Label uxTokensLabel;

      #region Private strings
      private string helpTopic = "Tokens to Track";
      #endregion Private strings
   }
}
