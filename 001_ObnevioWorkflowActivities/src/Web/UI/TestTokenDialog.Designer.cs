namespace Obnevio.Workflow.Activities.Web.UI
{
  using LfWF = Obnevio.Workflow;
  using System.Drawing;
  using System.Windows.Forms;

  partial class TestTokenDialog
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestTokenDialog));
      this.uxHelp = new System.Windows.Forms.Button();
      this.uxTest = new System.Windows.Forms.Button();
      this.uxCancel = new System.Windows.Forms.Button();
      this.uxTokens = new System.Windows.Forms.DataGridView();
      this.uxToken = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.uxTestValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.uxCookies = new Obnevio.UI.LfTextBox();
      this.uxFlowPanel = new Obnevio.UI.FlowPanel();
      this.uxSendCookies = new System.Windows.Forms.RadioButton();
      this.uxNoCookies = new System.Windows.Forms.RadioButton();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).BeginInit();
      this.uxFlowPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxHelp
      // 
      resources.ApplyResources(this.uxHelp, "uxHelp");
      this.uxHelp.Name = "uxHelp";
      this.uxHelp.UseVisualStyleBackColor = true;
      // 
      // uxTest
      // 
      resources.ApplyResources(this.uxTest, "uxTest");
      this.uxTest.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.uxTest.Name = "uxTest";
      this.uxTest.UseVisualStyleBackColor = true;
      // 
      // uxCancel
      // 
      resources.ApplyResources(this.uxCancel, "uxCancel");
      this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.uxCancel.Name = "uxCancel";
      this.uxCancel.UseVisualStyleBackColor = true;
      // 
      // uxTokens
      // 
      this.uxTokens.AllowUserToAddRows = false;
      resources.ApplyResources(this.uxTokens, "uxTokens");
      this.uxTokens.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this.uxTokens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.uxTokens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxToken,
            this.uxTestValue});
      this.uxTokens.MultiSelect = false;
      this.uxTokens.Name = "uxTokens";
      this.uxTokens.RowHeadersVisible = false;
      this.uxTokens.RowTemplate.DividerHeight = 1;
      this.uxTokens.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
      this.uxTokens.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
      // 
      // uxToken
      // 
      this.uxToken.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
      this.uxToken.DividerWidth = 1;
      resources.ApplyResources(this.uxToken, "uxToken");
      this.uxToken.Name = "uxToken";
      this.uxToken.ReadOnly = true;
      this.uxToken.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // uxTestValue
      // 
      this.uxTestValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.uxTestValue, "uxTestValue");
      this.uxTestValue.Name = "uxTestValue";
      this.uxTestValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.uxTestValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // uxCookies
      // 
      this.uxCookies.AcceptsReturn = true;
      resources.ApplyResources(this.uxCookies, "uxCookies");
      this.uxCookies.Name = "uxCookies";
      this.uxCookies.UseInternalContextMenu = true;
      this.uxCookies.TextChanged += new System.EventHandler(this.uxCookies_TextChanged);
      // 
      // uxFlowPanel
      // 
      resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
      this.uxFlowPanel.ArrangeByTabOrder = true;
      this.uxFlowPanel.Controls.Add(this.uxSendCookies);
      this.uxFlowPanel.Controls.Add(this.uxNoCookies);
      this.uxFlowPanel.Controls.Add(this.uxTokens);
      this.uxFlowPanel.Controls.Add(this.uxCookies);
      this.uxFlowPanel.Name = "uxFlowPanel";
      this.uxFlowPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
      this.uxFlowPanel.ResizeControlsToFitVertically = Obnevio.UI.FlowPanel.AutoResize.LastControlTabOrder1Fit | Obnevio.UI.FlowPanel.AutoResize.AllControlsTabOrder1Size;
      // 
      // uxSendCookies
      // 
      resources.ApplyResources(this.uxSendCookies, "uxSendCookies");
      this.uxSendCookies.Name = "uxSendCookies";
      this.uxSendCookies.TabStop = true;
      this.uxSendCookies.UseVisualStyleBackColor = true;
      this.uxSendCookies.CheckedChanged += new System.EventHandler(this.uxSendCookies_CheckedChanged);
      // 
      // uxNoCookies
      // 
      resources.ApplyResources(this.uxNoCookies, "uxNoCookies");
      this.uxNoCookies.Name = "uxNoCookies";
      this.uxNoCookies.TabStop = true;
      this.uxNoCookies.UseVisualStyleBackColor = true;
      this.uxNoCookies.CheckedChanged += new System.EventHandler(this.uxNoCookies_CheckedChanged);
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
      this.dataGridViewTextBoxColumn1.DividerWidth = 1;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // dataGridViewTextBoxColumn2
      // 
      this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
      this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
      this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // TestTokenDialog
      // 
      this.AcceptButton = this.uxTest;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.uxCancel;
      this.Controls.Add(this.uxFlowPanel);
      this.Controls.Add(this.uxHelp);
      this.Controls.Add(this.uxTest);
      this.Controls.Add(this.uxCancel);
      this.HelpButton = this.uxHelp;
      this.HelpTopic = "Resources/Activities/Specify_Test_Values";
      this.Name = "TestTokenDialog";
      this.Resize += new System.EventHandler(this.TestTokenDialog_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).EndInit();
      this.uxFlowPanel.ResumeLayout(false);
      this.uxFlowPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private Button uxHelp;
    private Button uxTest;
    private Button uxCancel;
    private DataGridView uxTokens;
    private DataGridViewTextBoxColumn uxToken;
    private DataGridViewTextBoxColumn uxTestValue;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private Obnevio.UI.LfTextBox uxCookies;
    private Obnevio.UI.FlowPanel uxFlowPanel;
    private RadioButton uxSendCookies;
    private RadioButton uxNoCookies;
  }
}
