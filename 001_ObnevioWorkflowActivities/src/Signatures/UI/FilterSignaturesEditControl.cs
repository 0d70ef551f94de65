/*
 * A WinForms edit panel that maps two checkboxes onto SignatureRetrievalOptions flags. OnLoadValue
 * sets each box from its flag, OnSaveValue ORs the checked boxes back into Value, and each box's
 * CheckedChanged calls Save. The latest-version box is held directly below the exclude box, and a
 * height change in either resizes the panel through GetHeight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Signatures.UI
{
	public class FilterSignaturesEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl, Obnevio.ComponentModel.IHeightDependsOnWidth
	{
		public FilterSignaturesEditControl()
		{
			InitializeComponent();

			this.uxExcludeCountersignatures.HeightChanged += new EventHandler<Obnevio.ChangedEventArgs<int>>(uxExcludeCountersignatures_HeightChanged);
			this.uxLatestDocumentVersion.HeightChanged += new EventHandler<Obnevio.ChangedEventArgs<int>>(uxLatestDocumentVersion_HeightChanged);

		}

		/// <summary>
		/// The first box's top plus its height at this width, the margins between the boxes, then
		/// the second box's height. For example, top 3, heights 17 and 17 and margins 3 and 3 give
		/// 43.
		/// </summary>
		public override int GetHeight(int proposedWidth)
		{
			int h = this.uxExcludeCountersignatures.Top + this.uxExcludeCountersignatures.GetHeight(proposedWidth);
			h += this.uxExcludeCountersignatures.Margin.Bottom + this.uxLatestDocumentVersion.Margin.Top
				+ this.uxLatestDocumentVersion.GetHeight(proposedWidth);
			return h;
		}

		protected override void OnLoadValue()
		{
			var value = (SignatureRetrievalOptions)this.Value;
			this.uxExcludeCountersignatures.Checked = value.HasFlag(SignatureRetrievalOptions.ExcludeCounterSignatures);
			this.uxLatestDocumentVersion.Checked = value.HasFlag(SignatureRetrievalOptions.LatestVersion);
		}

		protected override void OnSaveValue()
		{
			// Neither box checked yields None; both yield ExcludeCounterSignatures |
			// LatestVersion.
			var value = SignatureRetrievalOptions.None;
			if (this.uxExcludeCountersignatures.Checked)
				value |= SignatureRetrievalOptions.ExcludeCounterSignatures;
			if (this.uxLatestDocumentVersion.Checked)
				value |= SignatureRetrievalOptions.LatestVersion;
			this.Value = value;
		}

		protected override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			this.uxExcludeCountersignatures.Enabled = !this.ReadOnly;
			this.uxLatestDocumentVersion.Enabled = !this.ReadOnly;
		}

		private void HandleExcludeCountersignaturesCheckedChanged(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleLatestDocumentVersionCheckedChanged(object sender, EventArgs e)
		{ this.Save(); }

		private void uxExcludeCountersignatures_HeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
		{
			// Moves the second box under the first box's new bottom before the panel is
			// re-measured.
			this.uxLatestDocumentVersion.Top = this.uxExcludeCountersignatures.Bottom + this.uxExcludeCountersignatures.Margin.Bottom + this.uxLatestDocumentVersion.Margin.Top;
			this.Height = GetHeight(this.Width);
		}

		private void uxLatestDocumentVersion_HeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
		{
			this.Height = GetHeight(this.Width);
		}

		private void uxLatestDocumentVersion_Move(object sender, EventArgs e)
		{
			// Any move of the latest-version box snaps it back under the first box.
			this.uxLatestDocumentVersion.Top = this.uxExcludeCountersignatures.Bottom + this.uxExcludeCountersignatures.Margin.Bottom + this.uxLatestDocumentVersion.Margin.Top;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterSignaturesEditControl));
			this.uxExcludeCountersignatures = new Obnevio.UI.AutoSizingCheckBox();
			this.uxLatestDocumentVersion = new Obnevio.UI.AutoSizingCheckBox();
			this.SuspendLayout();
			// 
			// uxExcludeCountersignatures
			// 
			resources.ApplyResources(this.uxExcludeCountersignatures, "uxExcludeCountersignatures");
			this.uxExcludeCountersignatures.AutoEllipsis = true;
			this.uxExcludeCountersignatures.Name = "uxExcludeCountersignatures";
			this.uxExcludeCountersignatures.UseVisualStyleBackColor = true;
			this.uxExcludeCountersignatures.CheckedChanged += new System.EventHandler(this.HandleExcludeCountersignaturesCheckedChanged);
			// 
			// uxLatestDocumentVersion
			// 
			resources.ApplyResources(this.uxLatestDocumentVersion, "uxLatestDocumentVersion");
			this.uxLatestDocumentVersion.AutoEllipsis = true;
			this.uxLatestDocumentVersion.Name = "uxLatestDocumentVersion";
			this.uxLatestDocumentVersion.UseVisualStyleBackColor = true;
			this.uxLatestDocumentVersion.CheckedChanged += new System.EventHandler(this.HandleLatestDocumentVersionCheckedChanged);
			this.uxLatestDocumentVersion.Move += new System.EventHandler(this.uxLatestDocumentVersion_Move);
			// 
			// FilterSignaturesEditControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxLatestDocumentVersion);
			this.Controls.Add(this.uxExcludeCountersignatures);
			this.Name = "FilterSignaturesEditControl";
			this.ResumeLayout(false);

		}

		private Obnevio.UI.AutoSizingCheckBox uxExcludeCountersignatures;
		private Obnevio.UI.AutoSizingCheckBox uxLatestDocumentVersion;
		private System.ComponentModel.IContainer components;
	}
}
