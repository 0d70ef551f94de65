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
	/// <summary>
	/// Summary description for ScriptWatchHistory.
	/// </summary>
	public class ScriptWatchHistory : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button uxOK;
		private System.Windows.Forms.DataGridView uxHistoryGrid;
		private System.Windows.Forms.Label label1;
		private Obnevio.UI.LfTextBox uxName;
		private Obnevio.UI.LfTextBox uxValue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox uxShowChangesOnly;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;

		public ScriptWatchHistory()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void SetItem(WatchItem item)
		{
			this.uxName.Text = item.Name;
			this.uxValue.Text = Convert.ToString(item.Value);

			foreach (WatchItem prevItem in item.PreviousItems)
			{
				this.uxHistoryGrid.Rows.Add(
					prevItem.TimestampUTC.ToLocalTime(),
					prevItem.Value,
					(prevItem.Value != null) ? (prevItem.Value.GetType()) : (typeof(object)));
			}

			this.uxHistoryGrid.Rows.Add(
				item.TimestampUTC.ToLocalTime(),
				item.Value,
				(item.Value != null) ? (item.Value.GetType()) : (typeof(object)));
		}

		private void HandleShowChangesOnly(object sender, EventArgs e)
		{
			object lastValue = null;
			bool firstRow = true;

			foreach (DataGridViewRow row in this.uxHistoryGrid.Rows)
			{
				if (firstRow)
				{
					row.Visible = true;
					lastValue = row.Cells[1].Value;
					firstRow = false;
				}
				else
				{
					object newValue = row.Cells[1].Value;

					IComparable cmp1 = lastValue as IComparable;
					IComparable cmp2 = newValue as IComparable;

					bool valueChanged = false;

					if (cmp1 != null && cmp2 != null && cmp1.GetType() == cmp2.GetType())
					{
						valueChanged = cmp1.CompareTo(cmp2) != 0;
					}
					else
					{
						valueChanged = lastValue != newValue;
					}

					row.Visible = valueChanged || !this.uxShowChangesOnly.Checked;

					if (row.Visible)
					{
						lastValue = newValue;
					}
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptWatchHistory));
			this.uxOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.uxName = new Obnevio.UI.LfTextBox();
			this.uxValue = new Obnevio.UI.LfTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.uxHistoryGrid = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.uxShowChangesOnly = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.uxHistoryGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// uxOK
			// 
			resources.ApplyResources(this.uxOK, "uxOK");
			this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uxOK.Name = "uxOK";
			this.uxOK.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// uxName
			// 
			resources.ApplyResources(this.uxName, "uxName");
			this.uxName.Name = "uxName";
			this.uxName.ReadOnly = true;
			// 
			// uxValue
			// 
			resources.ApplyResources(this.uxValue, "uxValue");
			this.uxValue.Name = "uxValue";
			this.uxValue.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// uxHistoryGrid
			// 
			this.uxHistoryGrid.AllowUserToAddRows = false;
			this.uxHistoryGrid.AllowUserToDeleteRows = false;
			resources.ApplyResources(this.uxHistoryGrid, "uxHistoryGrid");
			this.uxHistoryGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uxHistoryGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
			this.uxHistoryGrid.Name = "uxHistoryGrid";
			this.uxHistoryGrid.ReadOnly = true;
			this.uxHistoryGrid.RowHeadersVisible = false;
			this.uxHistoryGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// uxShowChangesOnly
			// 
			resources.ApplyResources(this.uxShowChangesOnly, "uxShowChangesOnly");
			this.uxShowChangesOnly.Name = "uxShowChangesOnly";
			this.uxShowChangesOnly.UseVisualStyleBackColor = true;
			this.uxShowChangesOnly.CheckedChanged += new System.EventHandler(this.HandleShowChangesOnly);
			// 
			// ScriptWatchHistory
			// 
			this.AcceptButton = this.uxOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uxOK;
			this.Controls.Add(this.uxShowChangesOnly);
			this.Controls.Add(this.uxHistoryGrid);
			this.Controls.Add(this.uxValue);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.uxName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.uxOK);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScriptWatchHistory";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.uxHistoryGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
