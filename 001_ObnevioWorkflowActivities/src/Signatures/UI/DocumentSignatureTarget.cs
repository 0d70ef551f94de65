/*
 * A WinForms edit panel that chooses which signatures of a document an activity targets: no
 * countersigning, signatures picked by ID tokens, or a filter by countersignature level with a
 * latest-version option. Each user change calls Save. OnSaveValue turns the controls into a
 * SignatureTargetProperties and assigns Value, and OnLoadValue does the reverse, guarded by
 * isSaving. Layout is manual: CalculateLayout stacks the controls from the top and returns the
 * total height, and it reruns whenever a child's height changes. Whether the no-countersigning
 * option shows, and the captions of the two other modes, come from an IDesigner found in Context,
 * or from DefaultDesigner when none is there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Signatures.UI
{
	public class DocumentSignatureTarget : ActivityEditPanelControl, IHeightDependsOnWidth
	{
		/// <summary>
		/// Cached designer. OnContextChanged clears it and CurrentDesigner fills it on first use.
		/// </summary>
		IDesigner currentDesigner;
		/// <summary>
		/// True only while OnSaveValue assigns Value, so any OnLoadValue call during that
		/// assignment does not rewrite the controls from the value they just produced.
		/// </summary>
		private bool isSaving;

		#region Public Members
		public DocumentSignatureTarget()
		{
			InitializeComponent();

			// These override the token-control settings made in InitializeComponent, so they must
			// come after that call.
			this.uxSignatureIds.AutoSizeHeight = true;
			this.uxSignatureIds.AdditionalExcludeFilters = TokenMetaTypes.DateTimeValue | TokenMetaTypes.LongIntegerValue | TokenMetaTypes.StringValue;
			this.uxSignatureIds.AlwaysIncludeFilter = TokenMetaTypes.ActivityInput;


			this.uxSignatureIds.ItemAdded += new EventHandler(HandleSignatureIdsItemAdded);
			this.uxSignatureIds.ItemRemoved += new EventHandler(HandleSignatureIdsItemRemoved);
			this.uxSignatureIds.ItemValueChanged += new EventHandler<ChangedEventArgs<string>>(HandleBySignatureIdValueChanged);

			// Any child height change reruns the layout with apply set and resizes the panel to
			// the returned height.
			this.uxUseNoCountersigning.HeightChanged += new EventHandler<ChangedEventArgs<int>>(HandleControlHeightChanged);
			this.uxUseFilter.HeightChanged += new EventHandler<ChangedEventArgs<int>>(HandleControlHeightChanged);
			this.uxUseSignatureIds.HeightChanged += new EventHandler<ChangedEventArgs<int>>(HandleControlHeightChanged);
			this.uxSignatureIds.HeightChanged += new EventHandler<ChangedEventArgs<int>>(HandleControlHeightChanged);
			this.uxLatestDocumentVersion.HeightChanged += new EventHandler<ChangedEventArgs<int>>(HandleControlHeightChanged);
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// Never returns null: the service from Context if one is offered, otherwise
		/// DefaultDesigner; the result is cached until the context changes.
		/// </summary>
		protected IDesigner CurrentDesigner
		{
			get
			{
				if (this.currentDesigner == null)
				{
					if (this.Context != null)
						this.currentDesigner = this.Context.GetService(typeof(IDesigner)) as IDesigner;

					if (this.currentDesigner == null)
						this.currentDesigner = new DefaultDesigner();
				}
				return this.currentDesigner;
			}
		}

		/// <summary>
		/// Focuses the checked mode radio; if none is checked, the first visible one
		/// (no-countersigning when shown, else signature IDs).
		/// </summary>
		public override void EditProperty()
		{
			if (this.uxUseNoCountersigning.Checked)
				this.uxUseNoCountersigning.Focus();
			else if (this.uxUseSignatureIds.Checked)
				this.uxUseSignatureIds.Focus();
			else if (this.uxUseFilter.Checked)
				this.uxUseFilter.Focus();
			else
			{
				if (this.uxUseNoCountersigning.Visible)
					this.uxUseNoCountersigning.Focus();
				else
					this.uxUseSignatureIds.Focus();
			}
		}

		/// <summary>
		/// Moves focus one step through the checked mode's inputs and calls SelectNextProperty
		/// after the last. IDs mode: radio, token list, next property. Filter mode: radio, checked
		/// level radio, latest-version box, next property. No-countersigning goes straight on, and
		/// with no mode checked nothing happens.
		/// </summary>
		public override void EditValue()
		{
			if (this.uxUseNoCountersigning.Checked)
				this.SelectNextProperty();
			else if (this.uxUseSignatureIds.Checked)
			{
				if (this.uxUseSignatureIds.Focused)
					this.uxSignatureIds.Focus();
				else if (this.uxSignatureIds.ContainsFocus)
					this.SelectNextProperty();
				else
					this.uxUseSignatureIds.Focus();
				return;
			}
			else if (this.uxUseFilter.Checked)
			{
				if (this.uxUseFilter.Focused)
				{
					if (this.uxWithCounterSignatures.Checked)
						this.uxWithCounterSignatures.Focus();
					else if (this.uxAllSignatures.Checked)
						this.uxAllSignatures.Focus();
					else
						this.uxWithoutCounterSignatures.Focus();
				}
				else if (this.uxCounterSignatureContainer.ContainsFocus)
					this.uxLatestDocumentVersion.Focus();
				else if (this.uxLatestDocumentVersion.Focused)
					this.SelectNextProperty();
				else
					this.uxUseFilter.Focus();
				return;
			}
		}

		/// <summary>
		/// Measures only; no control is moved.
		/// </summary>
		public override int GetHeight(int proposedWidth)
		{ return this.CalculateLayout(proposedWidth, false); }

		protected override void UpdateControlTokens()
		{
			this.uxSignatureIds.RefreshTokens();
		}

		protected override void OnContextChanged()
		{
			base.OnContextChanged();
			// Clears the cache so CurrentDesigner re-queries the new context, falling back to
			// DefaultDesigner.
			this.currentDesigner = this.Context == null ? null : this.Context.GetService(typeof(IDesigner)) as IDesigner;
			if (this.CurrentDesigner != null)
			{
				this.uxUseNoCountersigning.Visible = this.CurrentDesigner.ShowNoCountersigningOption;
				this.uxUseFilter.Text = this.CurrentDesigner.SignaturesByFilterText;
				this.uxUseSignatureIds.Text = this.CurrentDesigner.SignatureByIDText;
			}
			this.uxSignatureIds.Activity = this.ContextActivity;
		}

		protected override void OnReadOnlyChanged()
		{
			this.uxUseFilter.Enabled = !this.ReadOnly;
			this.uxUseSignatureIds.Enabled = !this.ReadOnly;
			this.uxUseNoCountersigning.Enabled = !this.ReadOnly;
			// Level radios and the latest-version box are editable only when filter mode is chosen
			// and the panel is not read-only.
			this.uxCounterSignatureContainer.Enabled = this.uxUseFilter.Checked && !this.ReadOnly;
			this.uxLatestDocumentVersion.Enabled = this.uxUseFilter.Checked && !this.ReadOnly;
			this.uxSignatureIds.ReadOnly = ReadOnly;
			base.OnReadOnlyChanged();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (this.uxSignatureIds != null)
			{
				// Keeps the token list spanning the panel width minus its left margin.
				this.uxSignatureIds.Width = this.Width - this.uxSignatureIds.Margin.Left;
			}
		}

		protected override void OnLoadValue()
		{
			if (!this.isSaving)
			{
				SignatureTargetProperties properties = (SignatureTargetProperties)this.Value;
				// Starts from the no-countersigning choice, then sets the filter and ID radios
				// from the value.
				this.uxUseNoCountersigning.Checked = true;
				// Filter mode is on for every level except DocumentOnly.
				this.uxUseFilter.Checked = properties.SigningLevel != DocumentSigningLevel.DocumentOnly;
				this.uxUseSignatureIds.Checked = properties.IncludeSignatureIds;
				switch (properties.SigningLevel)
				{
					// DocumentOnly also selects the without-countersignatures radio, so the level
					// group always has a selection even when the filter is off.
					case DocumentSigningLevel.DocumentOnly:
					case DocumentSigningLevel.DocumentSignatures:
						this.uxWithoutCounterSignatures.Checked = true;
						this.uxWithCounterSignatures.Checked = false;
						this.uxAllSignatures.Checked = false;
						break;
					case DocumentSigningLevel.DocumentCountersignatures:
						this.uxWithoutCounterSignatures.Checked = false;
						this.uxWithCounterSignatures.Checked = true;
						this.uxAllSignatures.Checked = false;
						break;
					case DocumentSigningLevel.AllSignatures:
						this.uxWithoutCounterSignatures.Checked = false;
						this.uxWithCounterSignatures.Checked = false;
						this.uxAllSignatures.Checked = true;
						break;
				}
				this.uxLatestDocumentVersion.Checked = properties.LatestVersionOnly;
				this.uxSignatureIds.Values = properties.TargetSignatureIds;
			}
		}

		protected override void OnSaveValue()
		{
			// The level is derived from the radios. For example, filter checked with the all radio
			// checked gives AllSignatures, while filter unchecked gives DocumentOnly whatever the
			// level radios show.
			DocumentSigningLevel level = DocumentSigningLevel.DocumentOnly;
			if (this.uxUseFilter.Checked)
			{
				if (this.uxAllSignatures.Checked)
					level = DocumentSigningLevel.AllSignatures;
				else if (this.uxWithoutCounterSignatures.Checked)
					level = DocumentSigningLevel.DocumentSignatures;
				else if (this.uxWithCounterSignatures.Checked)
					level = DocumentSigningLevel.DocumentCountersignatures;
			}

			SignatureTargetProperties oldValue = (SignatureTargetProperties)this.Value;
			// The latest-version flag and ID list are kept even when their mode is not chosen, so
			// switching back restores them.
			SignatureTargetProperties newValue = new SignatureTargetProperties(level, this.uxLatestDocumentVersion.Checked, this.uxUseSignatureIds.Checked, this.uxSignatureIds.Values);
			// Value is assigned only when it differs by SignatureTargetProperties.Equals.
			if (!oldValue.Equals(newValue))
			{
				// The finally clears isSaving even if the Value setter throws.
				try
				{
					this.isSaving = true;
					this.Value = newValue;
				}
				finally
				{
					this.isSaving = false;
				}
			}
		}

		#endregion

		#region Private Members
		private void HandleLatestVersionCheckChanged(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleButtonChecked(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleBySignatureIdValueChanged(object sender, ChangedEventArgs<string> e)
		{ this.Save(); }


		/// <summary>
		/// Saves first, then enables or disables the filter sub-controls to match.
		/// </summary>
		private void HandleUseFilterCheckedChanged(object sender, EventArgs e)
		{
			this.Save();
			this.uxCounterSignatureContainer.Enabled = this.uxUseFilter.Checked && !this.ReadOnly;
			this.uxLatestDocumentVersion.Enabled = this.uxUseFilter.Checked && !this.ReadOnly;

		}

		private void HandleUseSignatureIdsCheckedChanged(object sender, EventArgs e)
		{
			this.Save();
			// Follows only the IDs radio; ReadOnly reaches the token list through its own ReadOnly
			// property.
			this.uxSignatureIds.Enabled = this.uxUseSignatureIds.Checked;
		}

		private void HandleUseNoCountersigningCheckedChanged(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleSignatureIdsItemAdded(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleSignatureIdsItemRemoved(object sender, EventArgs e)
		{ this.Save(); }

		private void HandleControlHeightChanged(object sender, ChangedEventArgs<int> e)
		{ this.Height = this.CalculateLayout(this.Width, true); }

		private void HandleUseNoCountersigningVisibleChanged(object sender, EventArgs e)
		{ this.Height = CalculateLayout(this.Width, true); }

		/// <summary>
		/// Places each control at the running top plus its top margin, then adds its height and
		/// vertical margins. The three level radios are stacked inside the container with their own
		/// counter, and the container's height is that sum. For example, radios 17 high with
		/// margins of 3 give 3 × (17 + 6) = 69. With apply false it only measures. Returns the
		/// total height.
		/// </summary>
		private int CalculateLayout(int width, bool apply)
		{
			int top = 0;
			if (apply)
				this.uxUseNoCountersigning.Top = top + this.uxUseNoCountersigning.Margin.Top;
			// A hidden no-countersigning radio is still positioned but adds no height.
			if (this.uxUseNoCountersigning.Visible)
				top += this.uxUseNoCountersigning.GetHeight(width) + this.uxUseNoCountersigning.Margin.Vertical;


			if (apply)
				this.uxUseSignatureIds.Top = top + this.uxUseSignatureIds.Margin.Top;
			top += this.uxUseSignatureIds.GetHeight(width) + this.uxUseSignatureIds.Margin.Vertical;

			if (apply)
				this.uxSignatureIds.Top = top + this.uxSignatureIds.Margin.Top;
			// The token list contributes its current Height, not a width-based measure.
			top += this.uxSignatureIds.Height + this.uxSignatureIds.Margin.Vertical;

			if (apply)
				this.uxUseFilter.Top = top + this.uxUseFilter.Margin.Top;
			top += this.uxUseFilter.GetHeight(width) + this.uxUseFilter.Margin.Vertical;

			int containerTop = 0;
			if (apply)
				this.uxWithoutCounterSignatures.Top = containerTop + this.uxWithoutCounterSignatures.Margin.Top;
			containerTop += this.uxWithoutCounterSignatures.Height + this.uxWithoutCounterSignatures.Margin.Vertical;

			if (apply)
				this.uxWithCounterSignatures.Top = containerTop + this.uxWithCounterSignatures.Margin.Top;
			containerTop += this.uxWithCounterSignatures.Height + this.uxWithCounterSignatures.Margin.Vertical;

			if (apply)
				this.uxAllSignatures.Top = containerTop + this.uxAllSignatures.Margin.Top;
			containerTop += this.uxAllSignatures.Height + this.uxAllSignatures.Margin.Vertical;

			if (apply)
			{
				this.uxCounterSignatureContainer.Top = top + this.uxCounterSignatureContainer.Margin.Top;
				this.uxCounterSignatureContainer.Height = containerTop;
			}
			top += containerTop + this.uxCounterSignatureContainer.Margin.Vertical;

			if (apply)
				this.uxLatestDocumentVersion.Top = top + this.uxLatestDocumentVersion.Margin.Top;
			// The box is measured at the width left after its left margin.
			top += this.uxLatestDocumentVersion.GetHeight(width - this.uxLatestDocumentVersion.Margin.Left) + this.uxLatestDocumentVersion.Margin.Vertical;

			return top;
		}

		/// <summary>
		/// Whenever the filter radio moves, it is pinned back just below the token list.
		/// </summary>
		private void HandleUseFilterLocationChanged(object sender, EventArgs e)
		{
			this.uxUseFilter.Top = this.uxSignatureIds.Bottom + this.uxSignatureIds.Margin.Vertical +
				this.uxUseFilter.Margin.Top;
		}

		#region Windows Form Designer generated code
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentSignatureTarget));
			this.uxLatestDocumentVersion = new Obnevio.UI.AutoSizingCheckBox();
			this.uxWithoutCounterSignatures = new System.Windows.Forms.RadioButton();
			this.uxWithCounterSignatures = new System.Windows.Forms.RadioButton();
			this.uxSignatureIds = new Obnevio.Workflow.UI.MultivaluedTokenControl();
			this.uxUseSignatureIds = new Obnevio.UI.AutoSizingRadioButton();
			this.uxUseFilter = new Obnevio.UI.AutoSizingRadioButton();
			this.uxUseNoCountersigning = new Obnevio.UI.AutoSizingRadioButton();
			this.uxAllSignatures = new System.Windows.Forms.RadioButton();
			this.uxCounterSignatureContainer = new Obnevio.UI.RtlPanel();
			this.uxCounterSignatureContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// uxLatestDocumentVersion
			// 
			resources.ApplyResources(this.uxLatestDocumentVersion, "uxLatestDocumentVersion");
			this.uxLatestDocumentVersion.Name = "uxLatestDocumentVersion";
			this.uxLatestDocumentVersion.UseVisualStyleBackColor = true;
			this.uxLatestDocumentVersion.CheckedChanged += new System.EventHandler(this.HandleLatestVersionCheckChanged);
			// 
			// uxWithoutCounterSignatures
			// 
			resources.ApplyResources(this.uxWithoutCounterSignatures, "uxWithoutCounterSignatures");
			this.uxWithoutCounterSignatures.AutoEllipsis = true;
			this.uxWithoutCounterSignatures.Checked = true;
			this.uxWithoutCounterSignatures.Name = "uxWithoutCounterSignatures";
			this.uxWithoutCounterSignatures.TabStop = true;
			this.uxWithoutCounterSignatures.UseVisualStyleBackColor = true;
			this.uxWithoutCounterSignatures.CheckedChanged += new System.EventHandler(this.HandleButtonChecked);
			// 
			// uxWithCounterSignatures
			// 
			resources.ApplyResources(this.uxWithCounterSignatures, "uxWithCounterSignatures");
			this.uxWithCounterSignatures.AutoEllipsis = true;
			this.uxWithCounterSignatures.Name = "uxWithCounterSignatures";
			this.uxWithCounterSignatures.UseVisualStyleBackColor = true;
			this.uxWithCounterSignatures.CheckedChanged += new System.EventHandler(this.HandleButtonChecked);
			// 
			// uxSignatureIds
			// 
			this.uxSignatureIds.Activity = null;
			this.uxSignatureIds.AdditionalExcludeFilters = ((Obnevio.Workflow.TokenMetaTypes)(((Obnevio.Workflow.TokenMetaTypes.AtCareerJobId | Obnevio.Workflow.TokenMetaTypes.CollectedValues2)
						| Obnevio.Workflow.TokenMetaTypes.ActivityThumbnailResult)));
			this.uxSignatureIds.AllowReordering = false;
			this.uxSignatureIds.AlwaysIncludeFilter = Obnevio.Workflow.TokenMetaTypes.None;
			resources.ApplyResources(this.uxSignatureIds, "uxSignatureIds");
			this.uxSignatureIds.AutoSizeHeight = false;
			this.uxSignatureIds.Name = "uxSignatureIds";
			this.uxSignatureIds.ReadOnly = false;
			this.uxSignatureIds.RightToLeftLayout = false;
			this.uxSignatureIds.ShowTokenDialogItem = true;
			this.uxSignatureIds.WrapEnterKeyNavigation = false;
			// 
			// uxUseSignatureIds
			// 
			resources.ApplyResources(this.uxUseSignatureIds, "uxUseSignatureIds");
			this.uxUseSignatureIds.Name = "uxUseSignatureIds";
			this.uxUseSignatureIds.UseVisualStyleBackColor = true;
			this.uxUseSignatureIds.CheckedChanged += new System.EventHandler(this.HandleUseSignatureIdsCheckedChanged);
			// 
			// uxUseFilter
			// 
			resources.ApplyResources(this.uxUseFilter, "uxUseFilter");
			this.uxUseFilter.Name = "uxUseFilter";
			this.uxUseFilter.UseVisualStyleBackColor = true;
			this.uxUseFilter.CheckedChanged += new System.EventHandler(this.HandleUseFilterCheckedChanged);
			this.uxUseFilter.LocationChanged += new System.EventHandler(this.HandleUseFilterLocationChanged);
			// 
			// uxUseNoCountersigning
			// 
			resources.ApplyResources(this.uxUseNoCountersigning, "uxUseNoCountersigning");
			this.uxUseNoCountersigning.Checked = true;
			this.uxUseNoCountersigning.Name = "uxUseNoCountersigning";
			this.uxUseNoCountersigning.TabStop = true;
			this.uxUseNoCountersigning.UseVisualStyleBackColor = true;
			this.uxUseNoCountersigning.CheckedChanged += new System.EventHandler(this.HandleUseNoCountersigningCheckedChanged);
			this.uxUseNoCountersigning.VisibleChanged += new System.EventHandler(this.HandleUseNoCountersigningVisibleChanged);
			// 
			// uxAllSignatures
			// 
			resources.ApplyResources(this.uxAllSignatures, "uxAllSignatures");
			this.uxAllSignatures.AutoEllipsis = true;
			this.uxAllSignatures.Name = "uxAllSignatures";
			this.uxAllSignatures.TabStop = true;
			this.uxAllSignatures.UseVisualStyleBackColor = true;
			// 
			// uxCounterSignatureContainer
			// 
			resources.ApplyResources(this.uxCounterSignatureContainer, "uxCounterSignatureContainer");
			this.uxCounterSignatureContainer.Controls.Add(this.uxAllSignatures);
			this.uxCounterSignatureContainer.Controls.Add(this.uxWithoutCounterSignatures);
			this.uxCounterSignatureContainer.Controls.Add(this.uxWithCounterSignatures);
			this.uxCounterSignatureContainer.Name = "uxCounterSignatureContainer";
			this.uxCounterSignatureContainer.RightToLeftLayout = false;
			// 
			// DocumentSignatureTarget
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxUseNoCountersigning);
			this.Controls.Add(this.uxUseFilter);
			this.Controls.Add(this.uxLatestDocumentVersion);
			this.Controls.Add(this.uxUseSignatureIds);
			this.Controls.Add(this.uxSignatureIds);
			this.Controls.Add(this.uxCounterSignatureContainer);
			this.DoubleBuffered = true;
			this.Name = "DocumentSignatureTarget";
			this.uxCounterSignatureContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private AutoSizingCheckBox uxLatestDocumentVersion;
		private MultivaluedTokenControl uxSignatureIds;
		private Obnevio.UI.AutoSizingRadioButton uxUseSignatureIds;
		private Obnevio.UI.AutoSizingRadioButton uxUseFilter;
		private Obnevio.UI.AutoSizingRadioButton uxUseNoCountersigning;
		private RadioButton uxAllSignatures;
		private RtlPanel uxCounterSignatureContainer;
		private RadioButton uxWithoutCounterSignatures;
		private RadioButton uxWithCounterSignatures;
		private IContainer components;

		/// <summary>
		/// Fallback when Context offers no IDesigner: shows the no-countersigning option and takes
		/// both captions from Resources.
		/// </summary>
		private class DefaultDesigner : IDesigner
		{
			#region IDesigner Members

			bool IDesigner.ShowNoCountersigningOption
			{ get { return true; } }

			string IDesigner.SignatureByIDText
			{ get { return Resources.SignDocument_Target_ByIDText; } }

			string IDesigner.SignaturesByFilterText
			{ get { return Resources.SignDocument_Target_ByFilterText; } }

			#endregion
		}

		/// <summary>
		/// Lets a host, through Context, decide whether the no-countersigning option shows and what
		/// the ID and filter radios say.
		/// </summary>
		public interface IDesigner
		{
			bool ShowNoCountersigningOption { get; }

			string SignatureByIDText { get; }

			string SignaturesByFilterText { get; }
		}
		#endregion
	}
}
