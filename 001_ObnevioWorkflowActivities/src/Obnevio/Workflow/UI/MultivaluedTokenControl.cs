/*
 * Shows a list of text values, one row each, where every row is a token text box with a token menu
 * fed from the same activity. The control holds the display settings and the token filter. New
 * rows copy them in CreateValueControl, and changing a setting or the activity pushes the change
 * to every existing row. Each row reports edits as they happen, and reports a committed change
 * only when its text box loses focus with text different from the last committed value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// A list of values, one token text box (with its token menu) a row, offering the tokens of
    /// Activity: those with a type of AlwaysIncludeFilter or, when IncludeActivityTokens is off, not
    /// the activity's own; never those of AdditionalExcludeFilters.
    /// </summary>
    public class MultivaluedTokenControl : MultivaluedControl
    {
        private IActivityProxyEx activity;
        private bool showTokenButton = true, showTokenDialogItem = true, disableFeatures;

        public MultivaluedTokenControl()
        {
            this.AutoScroll = true;
        }

        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx Activity
        {
            get { return this.activity; }
            // Every row gets the new activity's tokens at once; setting null clears them.
            set { this.activity = value; this.RefreshTokens(); }
        }

        public TokenMetaTypes AdditionalExcludeFilters { get; set; }

        public TokenMetaTypes AlwaysIncludeFilter { get; set; }

        /// <summary>Whether the tokens of the activity itself are offered.</summary>
        public bool IncludeActivityTokens { get; set; }

        public bool ShowTokenButton
        {
            get { return this.showTokenButton; }
            // The field is used for rows created later; the setter also updates the existing rows.
            set { this.showTokenButton = value; this.ForEachRow(r => r.ShowTokenButton = value); }
        }

        public bool ShowTokenDialogItem
        {
            get { return this.showTokenDialogItem; }
            set { this.showTokenDialogItem = value; this.ForEachRow(r => r.ShowTokenDialogItem = value); }
        }

        public bool DisableFeatures
        {
            get { return this.disableFeatures; }
            set { this.disableFeatures = value; this.ForEachRow(r => r.TextBox.DisableFeatures = value); }
        }

        public override bool ReadOnly
        {
            get { return base.ReadOnly; }
            set { base.ReadOnly = value; this.ForEachRow(r => r.ReadOnly = value); }
        }

        /// <summary>Gives every row the tokens of the activity again.</summary>
        public void RefreshTokens()
        {
            // IncludeActivityTokens, AlwaysIncludeFilter and AdditionalExcludeFilters are only
            // read in SetTokens. After changing them, call RefreshTokens so existing rows pick
            // them up.
            this.ForEachRow(this.SetTokens);
        }

        protected override Control CreateValueControl()
        {
            TokenRow row = new TokenRow { ShowTokenButton = this.showTokenButton, ShowTokenDialogItem = this.showTokenDialogItem, ReadOnly = this.ReadOnly };
            row.TextBox.DisableFeatures = this.disableFeatures;
            // Row requests are raised again with this control as sender, so handlers subscribe
            // once here rather than on each row.
            row.CustomizeTokens += (s, e) => this.CustomizeTokens?.Invoke(this, e);
            this.SetTokens(row);
            return row;
        }

        private void SetTokens(TokenRow row)
        {
            if (this.activity == null)
            {
                row.ClearProxyTokens();
                return;
            }
            TokenMetaTypes exclude = this.AdditionalExcludeFilters;
            // Without IncludeActivityTokens, the Activity bits are excluded except those also in
            // AlwaysIncludeFilter. With AlwaysIncludeFilter set to None, the exclusion becomes
            // AdditionalExcludeFilters plus all of Activity; with it equal to Activity, nothing
            // more is excluded.
            if (!this.IncludeActivityTokens)
                exclude |= TokenMetaTypes.Activity & ~this.AlwaysIncludeFilter;
            row.SetProxyTokens(this.activity, TokenMetaTypes.None, exclude);
        }

        private void ForEachRow(Action<TokenRow> action)
        {
            foreach (MultivaluedItem item in this.Items)
            {
                // Items whose control is not a TokenRow are passed over.
                TokenRow row = item.ValueControl as TokenRow;
                if (row != null)
                    action(row);
            }
        }

        /// <summary>A row: a token text box that commits its value when it loses the focus.</summary>
        private class TokenRow : TokenTextboxWithMenu, IValueControl
        {
            /// <summary>
            /// The last value reported as committed; the LostFocus handler compares against it.
            /// </summary>
            private string committed = string.Empty;

            public TokenRow()
            {
                this.ValueChanged += (s, e) => this.ValueModified?.Invoke(this, EventArgs.Empty);
                this.TextBox.KeyDown += (s, e) => this.KeyPressed?.Invoke(this, e);
                this.TextBox.LostFocus += (s, e) =>
                {
                    // A focus loss with unchanged text reports nothing. Otherwise the old and new
                    // committed values are reported, and the new value becomes the one later
                    // checks compare against.
                    if (this.Value == this.committed)
                        return;
                    string old = this.committed;
                    this.committed = this.Value;
                    this.ValueCommitted?.Invoke(this, new ChangedEventArgs<string>(old, this.committed));
                };
            }

            public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

            public event EventHandler ValueModified;

            public event KeyEventHandler KeyPressed;

            string IValueControl.Value
            {
                get { return this.Value; }
                // Setting the value from the list also moves the committed mark, so loaded text is
                // not reported as a commit at the next focus loss. Null becomes an empty string.
                set { this.Value = this.committed = value ?? string.Empty; }
            }

            public MultivaluedItem Parent { get; set; }
        }
    }
}
