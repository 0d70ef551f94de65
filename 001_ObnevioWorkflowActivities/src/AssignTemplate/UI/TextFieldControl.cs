/*
 * Adapts a token text box to the multivalued-control value interface. Value reads and writes the
 * base FieldValue. Every text change raises ValueCommitted with the previous and current text,
 * then ValueModified. Enter and Shift+Enter are first offered to KeyPressed subscribers before the
 * default dialog-key handling runs. prevValue keeps the last known text so each change event can
 * report what it replaced.
 */
using System;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    public class TextFieldControl : Obnevio.UI.TokenTextBox, Obnevio.UI.MultivaluedControl.IValueControl
    {
        #region Fields

        /// <summary>
        /// This is set and read only through the explicit interface property and is not used
        /// anywhere else in this class.
        /// </summary>
        private Obnevio.UI.MultivaluedItem parent;
        private string prevValue;

        #endregion

        #region IValueControl Members

        public event EventHandler<Obnevio.ChangedEventArgs<string>> ValueCommitted;

        public event EventHandler ValueModified;

        public event KeyEventHandler KeyPressed;

        Obnevio.UI.MultivaluedItem Obnevio.UI.MultivaluedControl.IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public string Value
        {
            get
            {
                return base.FieldValue;
            }
            set
            {
                // Assigning an equal value does nothing, so no base update is made.
                if (base.FieldValue != value)
                {
                    base.FieldValue = value;
                    // Makes the new value the baseline for the next change notification.
                    this.prevValue = Value;
                }
            }
        }

        #endregion

        protected virtual void OnValueCommitted(Obnevio.ChangedEventArgs<string> e)
        {
            if (this.ValueCommitted != null)
            {
                this.ValueCommitted(this, e);
            }
        }

        protected virtual void OnValueModified()
        {
            if (this.ValueModified != null)
            {
                this.ValueModified(this, EventArgs.Empty);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The order matters here, because the commit event must get the old prevValue before
            // it is overwritten below. For example, editing "a" to "ab" passes "a" and "ab", and
            // prevValue then becomes "ab".
            this.OnValueCommitted(new Obnevio.ChangedEventArgs<string>(this.prevValue, this.Value));
            this.OnValueModified();
            this.prevValue = this.Value;
        }

        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (this.KeyPressed != null)
            {
                this.KeyPressed(this, e);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // A subscriber that sets Handled consumes the key. Otherwise the key falls through to
            // the base processing at the end.
            if (keyData == Keys.Enter)
            {
                var evt = new KeyEventArgs(keyData);
                this.OnKeyPressed(evt);
                if (evt.Handled)
                    return true;
            }
            else if (keyData == (Keys.Enter | Keys.Shift))
            {
                var evt = new KeyEventArgs(keyData);
                this.OnKeyPressed(evt);
                if (evt.Handled)
                    return true;
            }

            return base.ProcessDialogKey(keyData);
        }
    }
}
