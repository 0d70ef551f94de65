namespace Obnevio.Workflow.Activities.ForEach.UI
{
  partial class ParallelOptions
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParallelOptions));
      this.uxParallelEnabled = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.uxNumberOfThreads = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.uxNumberOfThreads)).BeginInit();
      this.SuspendLayout();
      // 
      // uxParallelEnabled
      // 
      resources.ApplyResources(this.uxParallelEnabled, "uxParallelEnabled");
      this.uxParallelEnabled.Name = "uxParallelEnabled";
      this.uxParallelEnabled.UseVisualStyleBackColor = true;
      this.uxParallelEnabled.CheckedChanged += new System.EventHandler(this.HandleCheckChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // uxNumberOfThreads
      // 
      resources.ApplyResources(this.uxNumberOfThreads, "uxNumberOfThreads");
      this.uxNumberOfThreads.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
      this.uxNumberOfThreads.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.uxNumberOfThreads.Name = "uxNumberOfThreads";
      this.uxNumberOfThreads.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.uxNumberOfThreads.ValueChanged += new System.EventHandler(this.HandleNumberOfThreadsChanged);
      // 
      // ParallelOptions
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxNumberOfThreads);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.uxParallelEnabled);
      this.MinimumSize = new System.Drawing.Size(154, 38);
      this.Name = "ParallelOptions";
      ((System.ComponentModel.ISupportInitialize)(this.uxNumberOfThreads)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.CheckBox uxParallelEnabled;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.NumericUpDown uxNumberOfThreads;
  }
}
