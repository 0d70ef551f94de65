/*
 * An edit panel for signature retrieval flags, using three stacked check boxes. uxVerify maps to
 * Verify, uxVerifyChain to CheckRecursive and uxOnlyVerifyModified to IgnoreKeyValidity.
 * OnLoadValue sets the boxes from Value, and every check change calls Save, which rebuilds the
 * flags in OnSaveValue. The two lower boxes are enabled only while Verify is checked and the panel
 * is not read-only. Height and move handlers keep the boxes stacked and resize the panel through
 * GetHeight.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Workflow.ComponentModel;

using Obnevio.Workflow.UI;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Signatures.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.UI
{
    public partial class VerifySignaturesEditControl : ActivityEditPanelControl, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        public VerifySignaturesEditControl()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, because the boxes are created there.
            this.uxVerify.HeightChanged += new EventHandler<ChangedEventArgs<int>>(uxVerify_HeightChanged);
            this.uxVerifyChain.HeightChanged += new EventHandler<ChangedEventArgs<int>>(uxVerifyChain_HeightChanged);
            this.uxOnlyVerifyModified.HeightChanged += new EventHandler<ChangedEventArgs<int>>(uxOnlyVerifyModified_HeightChanged);
        }

        public override int GetHeight(int proposedWidth)
        {
            // Height is the first box's top and height, plus, for each lower box, the gap of
            // bottom and top margins and its height at the width minus its margins. With top 3,
            // margins 3 and heights 17: 3+17, then +3+3+17, then +3+3+17, which gives 66.
            int height = this.uxVerify.Top + this.uxVerify.GetHeight(proposedWidth);
            height += this.uxVerify.Margin.Bottom + this.uxVerifyChain.Margin.Top + this.uxVerifyChain.GetHeight(proposedWidth - this.uxVerifyChain.Margin.Horizontal);
            height += this.uxVerifyChain.Margin.Bottom + this.uxOnlyVerifyModified.Margin.Top + this.uxOnlyVerifyModified.GetHeight(proposedWidth - this.uxOnlyVerifyModified.Margin.Horizontal);
            return height;
        }

        protected override void OnLoadValue()
        {
            // Only these three flags are shown. Flags such as LatestVersion or
            // ExcludeCounterSignatures present in Value are not kept, because OnSaveValue rebuilds
            // from None.
            SignatureRetrievalOptions options = (SignatureRetrievalOptions)this.Value;

            this.uxVerify.Checked = options.HasFlag(SignatureRetrievalOptions.Verify);
            this.uxVerifyChain.Checked = options.HasFlag(SignatureRetrievalOptions.CheckRecursive);
            this.uxOnlyVerifyModified.Checked = options.HasFlag(SignatureRetrievalOptions.IgnoreKeyValidity);
        }

        protected override void OnSaveValue()
        {
            // Starting from None means that saving discards any flag this panel has no box for.
            SignatureRetrievalOptions options = SignatureRetrievalOptions.None;
            if (this.uxVerify.Checked)
            {
                options |= SignatureRetrievalOptions.Verify;

            }

            if (this.uxVerifyChain.Checked)
            {
                options |= SignatureRetrievalOptions.CheckRecursive;
            }

            if (this.uxOnlyVerifyModified.Checked)
            {
                options |= SignatureRetrievalOptions.IgnoreKeyValidity;
            }

            this.Value = options;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxVerify.Enabled = !ReadOnly;
            // A disabled box keeps its checked state, and OnSaveValue reads Checked regardless of
            // Enabled, so its flag can still be saved.
            this.uxVerifyChain.Enabled = this.uxVerify.Checked && !ReadOnly;
            this.uxOnlyVerifyModified.Enabled = this.uxVerify.Checked && !ReadOnly;
        }

        private void HandleVerifyCheckedChanged(object sender, EventArgs e)
        {
            // The value is saved first, then the dependent boxes follow the new Verify state.
            this.Save();
            this.uxVerifyChain.Enabled = this.uxVerify.Checked && !ReadOnly;
            this.uxOnlyVerifyModified.Enabled = this.uxVerify.Checked && !ReadOnly;
        }

        private void HandleVerifyChainCheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void HandleOnlyVerifyModifiedCheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxVerify_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // A height change in the first box shifts both boxes below it, so both are restacked
            // before the panel height is recomputed.
            this.uxVerifyChain.Top = this.uxVerify.Bottom + this.uxVerify.Margin.Bottom + this.uxVerifyChain.Margin.Top;
            this.uxOnlyVerifyModified.Top = this.uxVerifyChain.Bottom + this.uxVerifyChain.Margin.Bottom + this.uxOnlyVerifyModified.Margin.Top;
            this.Height = GetHeight(this.Width);
        }

        private void uxVerifyChain_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // Only the last box lies below this one, so it alone is moved.
            this.uxOnlyVerifyModified.Top = this.uxVerifyChain.Bottom + this.uxVerifyChain.Margin.Bottom + this.uxOnlyVerifyModified.Margin.Top;
            this.Height = GetHeight(this.Width);
        }

        private void uxOnlyVerifyModified_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            this.Height = GetHeight(this.Width);
        }

        private void uxVerifyChain_Move(object sender, EventArgs e)
        {
            // Whenever layout moves a box, it is put back directly under the box above it, so the
            // stacking holds whatever triggered the move.
            this.uxVerifyChain.Top = this.uxVerify.Bottom + this.uxVerify.Margin.Bottom + this.uxVerifyChain.Margin.Top;
            this.uxOnlyVerifyModified.Top = this.uxVerifyChain.Bottom + this.uxVerifyChain.Margin.Bottom + this.uxOnlyVerifyModified.Margin.Top;
        }

        private void uxOnlyVerifyModified_Move(object sender, EventArgs e)
        {
            this.uxOnlyVerifyModified.Top = this.uxVerifyChain.Bottom + this.uxVerifyChain.Margin.Bottom + this.uxOnlyVerifyModified.Margin.Top;
        }
    }
}
