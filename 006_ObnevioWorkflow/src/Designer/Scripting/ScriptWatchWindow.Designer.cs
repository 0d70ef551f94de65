using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.Script;
using System.ServiceModel;
namespace Obnevio.Workflow.Designer.Scripting
{
	public class ScriptWatchWindow : Obnevio.UI.BackendUserControl, IScriptWatchWindow, Obnevio.UI.IBackendItem
	{
		// Members
		List<WatchItemRun> runs = new List<WatchItemRun>();
		WatchItemRun currentRun = null;
		IContainer components;
		private ToolStrip uxWindowToolStrip;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton uxClearRuns;
		private ToolStripLabel toolStripLabel1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton uxViewHistory;
		private ToolStripComboBox uxWatchRun;
		private DataGridView uxWatchItems;
		private DataGridViewTextBoxColumn uxNameColumn;
		private DataGridViewTextBoxColumn uxValueColumn;
		private DataGridViewTextBoxColumn uxTypeColumn;
		#region Construction and Destruction
		public ScriptWatchWindow()
			: base("ScriptWatch")
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Title = Resources.WatchWindow_Title;
			
			using (Icon icon = new Icon(Resources.WatchWindowItemClear, 16, 16))
			{
				this.uxClearRuns.Image = icon.ToBitmap();
			}

			using (Icon icon = new Icon(Resources.WatchWindowItemHistory, 16, 16))
			{
				this.uxViewHistory.Image = icon.ToBitmap();
			}
		}

		public void AddRun(WatchItemRun run)
		{
			AddRun(run, null);
		}
		#endregion
		#region Public Methods
		public void AddRun(WatchItemRun run, bool? show)
		{
			this.runs.Add(run);
			this.uxWatchRun.Items.Add(run);

			if (show == true || (show == null && this.runs.Count == 1))
				SetCurrentRun(run);
			else
				UpdateUI();
		}

		public void ClearRuns()
		{
			this.runs.Clear();
			this.uxWatchRun.Items.Clear();
			this.uxWatchItems.Rows.Clear();
			this.currentRun = null;
			UpdateUI();
		}

		public void RefreshWindow()
		{
			SetCurrentRun(currentRun);
		}
		#endregion
		#region Private Methods

		private void SetCurrentRun(WatchItemRun run)
		{
			currentRun = run;
			this.uxWatchItems.Rows.Clear();
			if (currentRun != null)
			{
				foreach (WatchItem item in currentRun.GetValues())
				{
					try
					{
						string itemValue = Convert.ToString(item.Value);
						int rowIndex = this.uxWatchItems.Rows.Add(
							item.Name,
							itemValue,
							item.ValueType);
						this.uxWatchItems.Rows[rowIndex].Tag = item;
					}
					catch (Exception itemEx)
					{
						try
						{
							int rowIndex = this.uxWatchItems.Rows.Add(
								item.Name,
								itemEx.Message,
								itemEx.GetType());
							this.uxWatchItems.Rows[rowIndex].Tag = item;
							ExceptionHandler.DiagnosticException(itemEx);
						}
						catch
						{ }
					}
				}
			}
			this.uxWatchRun.SelectedItem = run;
			UpdateUI();

		}

		private void UpdateUI()
		{
			WatchItem selWatchItem = GetSelectedWatchItem();

			uxClearRuns.Enabled = runs.Count > 0;
			uxWatchRun.Enabled = runs.Count > 0;

			// Update history button.
			uxViewHistory.Enabled = selWatchItem != null && !selWatchItem.HasNoHistory;
		}
		#endregion
		#region Event Handlers
		#region Menu
		private void HandleClearRunsClicked(object sender, EventArgs e)
		{
			ClearRuns();
		}

		private void HandleSelectedWatchChanged(object sender, EventArgs e)
		{
			SetCurrentRun(this.uxWatchRun.SelectedItem as WatchItemRun);
		}

		private void HandleViewHistoryClicked(object sender, EventArgs e)
		{
			WatchItem item = GetSelectedWatchItem();
			if (item != null)
			{
				using (ScriptWatchHistory form = new ScriptWatchHistory())
				{
					form.SetItem(item);
					form.ShowDialogRtl(this);
				}
			}
		}
		#endregion
		#region Datagridview
		private void HandleCurrentSelectionChanged(object sender, EventArgs e)
		{
			WatchItem selWatchItem = GetSelectedWatchItem();

			uxViewHistory.Enabled = selWatchItem != null && !selWatchItem.HasNoHistory;
		}
		#endregion
		#endregion
		#region Helpers

		private WatchItem GetSelectedWatchItem()
		{
			if (uxWatchItems.SelectedRows.Count > 0)
				return (WatchItem)uxWatchItems.SelectedRows[0].Tag;
			else
				return null;
		}

		#endregion
		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			if (this.uxClearRuns.Image != null)
			{
				this.uxClearRuns.Image.Dispose();
				this.uxClearRuns.Image = null;
			}

			if (this.uxViewHistory.Image != null)
			{
				this.uxViewHistory.Image.Dispose();
				this.uxViewHistory.Image = null;
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptWatchWindow));
            this.uxWindowToolStrip = new Obnevio.UI.ThemedToolStrip();
            this.uxClearRuns = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.uxWatchRun = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.uxViewHistory = new System.Windows.Forms.ToolStripButton();
            this.uxWatchItems = new System.Windows.Forms.DataGridView();
            this.uxNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxWindowToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxWatchItems)).BeginInit();
            this.SuspendLayout();
            // 
            // uxWindowToolStrip
            // 
            this.uxWindowToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxClearRuns,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.uxWatchRun,
            this.toolStripSeparator2,
            this.uxViewHistory});
            resources.ApplyResources(this.uxWindowToolStrip, "uxWindowToolStrip");
            this.uxWindowToolStrip.Name = "uxWindowToolStrip";
            // 
            // uxClearRuns
            // 
            this.uxClearRuns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxClearRuns, "uxClearRuns");
            this.uxClearRuns.Name = "uxClearRuns";
            this.uxClearRuns.Click += new System.EventHandler(this.HandleClearRunsClicked);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // uxWatchRun
            // 
            this.uxWatchRun.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.uxWatchRun, "uxWatchRun");
            this.uxWatchRun.Name = "uxWatchRun";
            this.uxWatchRun.SelectedIndexChanged += new System.EventHandler(this.HandleSelectedWatchChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // uxViewHistory
            // 
            this.uxViewHistory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxViewHistory, "uxViewHistory");
            this.uxViewHistory.Name = "uxViewHistory";
            this.uxViewHistory.Click += new System.EventHandler(this.HandleViewHistoryClicked);
            // 
            // uxWatchItems
            // 
            this.uxWatchItems.AllowUserToAddRows = false;
            this.uxWatchItems.AllowUserToDeleteRows = false;
            this.uxWatchItems.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxWatchItems, "uxWatchItems");
            this.uxWatchItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxWatchItems.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxNameColumn,
            this.uxValueColumn,
            this.uxTypeColumn});
            this.uxWatchItems.Name = "uxWatchItems";
            this.uxWatchItems.ReadOnly = true;
            this.uxWatchItems.RowHeadersVisible = false;
            this.uxWatchItems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxWatchItems.SelectionChanged += new System.EventHandler(this.HandleCurrentSelectionChanged);
            // 
            // uxNameColumn
            // 
            resources.ApplyResources(this.uxNameColumn, "uxNameColumn");
            this.uxNameColumn.Name = "uxNameColumn";
            this.uxNameColumn.ReadOnly = true;
            // 
            // uxValueColumn
            // 
            this.uxValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValueColumn, "uxValueColumn");
            this.uxValueColumn.Name = "uxValueColumn";
            this.uxValueColumn.ReadOnly = true;
            // 
            // uxTypeColumn
            // 
            this.uxTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxTypeColumn, "uxTypeColumn");
            this.uxTypeColumn.Name = "uxTypeColumn";
            this.uxTypeColumn.ReadOnly = true;
            this.uxTypeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ScriptWatchWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxWatchItems);
            this.Controls.Add(this.uxWindowToolStrip);
            this.DoubleBuffered = true;
            this.Name = "ScriptWatchWindow";
            this.uxWindowToolStrip.ResumeLayout(false);
            this.uxWindowToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxWatchItems)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
