/*
 * Binds an activity property to one token text box. OnLoadValue puts Value's string form in the
 * box, each ValueChanged calls Save, and OnSaveValue copies the text back. The control's height
 * follows the text box's height. UpdateControlTokens passes the include and exclude meta types to
 * the box.
 */
using System;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Edits a text property of an activity with a token text box: the text box offers the tokens
    /// of the activity (of the meta types given) and every change of its text is saved.
    /// </summary>
    public class TokenTextboxEditControlEx : ActivityEditPanelControl
    {
        private readonly TokenTextboxWithMenu textbox = new TokenTextboxWithMenu();
        /// <summary>
        /// Set only by the meta-type constructor; the other constructors leave both at the enum's
        /// default.
        /// </summary>
        private readonly TokenMetaTypes includeTypes, excludeTypes;

        public TokenTextboxEditControlEx()
            : this(1, false)
        {
        }

        public TokenTextboxEditControlEx(int multilineCount)
            : this(multilineCount, false)
        {
        }

        public TokenTextboxEditControlEx(int multilineCount, bool acceptsReturn)
        {
            this.textbox.Dock = DockStyle.Top;
            this.textbox.MultilineCount = multilineCount;
            this.textbox.SupportsAcceptsReturn = acceptsReturn;
            // Every change is saved at once, with no separate commit step.
            this.textbox.ValueChanged += (s, e) => this.Save();
            // Keeps the panel exactly as tall as the text box when its height changes, for example
            // with a different multiline count.
            this.textbox.HeightChanged += (s, e) => this.Height = this.textbox.Height;
            this.Controls.Add(this.textbox);
            this.Height = this.textbox.Height;
        }

        /// <summary>
        /// Chains to the single-line constructor without Return support, then records the meta
        /// types for UpdateControlTokens.
        /// </summary>
        public TokenTextboxEditControlEx(TokenMetaTypes includeTypes, TokenMetaTypes excludeTypes)
            : this(1, false)
        {
            this.includeTypes = includeTypes;
            this.excludeTypes = excludeTypes;
        }

        public TokenTextboxWithMenu TextBox
        {
            get { return this.textbox; }
        }

        protected override void OnLoadValue()
        {
            // Convert.ToString turns a null Value into an empty string, so the box never gets
            // null.
            this.textbox.Value = Convert.ToString(this.Value);
        }

        protected override void OnSaveValue()
        {
            this.Value = this.textbox.Value;
        }

        protected override void UpdateControlTokens()
        {
            this.textbox.SetProxyTokens(this.ContextActivity, this.includeTypes, this.excludeTypes);
        }

        protected override void OnReadOnlyChanged()
        {
            // Base runs first, then the text box takes the new ReadOnly state.
            base.OnReadOnlyChanged();
            this.textbox.ReadOnly = this.ReadOnly;
        }

        public override void EditProperty()
        {
            // Focuses the inner text box and selects all of it, so typing replaces the whole
            // value.
            this.textbox.TextBox.Focus();
            this.textbox.SelectAll();
        }
    }
}
