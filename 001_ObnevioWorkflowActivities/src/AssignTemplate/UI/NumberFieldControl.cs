/*
 * Exposes a numeric entry field as a value editor for a multivalued field. It raises
 * ValueCommitted, with the old and new text, and then ValueModified on every text change. It also
 * offers Enter and Ctrl+Shift+Backspace to KeyPressed handlers, which may consume them. The
 * prevValue field links the text-change override to the Value setter.
 */
using System;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// A control that is used to edit field values on template proxy activities.
    /// </summary>
    public class NumberFieldControl : Obnevio.UI.LfNumberField, Obnevio.UI.MultivaluedControl.IValueControl
    {

        #region Member Variables

        private MultivaluedItem parent;
        /// <summary>
        /// Holds the last text reported or assigned, and is used as the previous value in the next
        /// commit event.
        /// </summary>
        private string prevValue;
        #endregion Member Variables


        #region Events

        public event EventHandler<Obnevio.ChangedEventArgs<string>> ValueCommitted;
        public event EventHandler ValueModified;
        public event KeyEventHandler KeyPressed;

        #endregion Events


        #region methods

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

        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (this.KeyPressed != null)
            {
                this.KeyPressed(this, e);
            }
        }


        #endregion

        #region Microsoft Control Overrides

        protected override void OnTextChanged(EventArgs e)
        {
            // Fire events for Multivalued Control
            base.OnTextChanged(e);
            // The commit uses the old baseline before the baseline is updated. For example, going
            // from "12" to "125" commits ("12", "125"), and prevValue then becomes "125".
            this.OnValueCommitted(new Obnevio.ChangedEventArgs<string>(prevValue, this.Value));
            this.OnValueModified();
            this.prevValue = this.Value;
        }

        /// <summary>
        /// A subscriber that sets Handled stops the key here. Unhandled keys, and all other keys,
        /// go to the base implementation.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                KeyEventArgs args = new KeyEventArgs(keyData);
                this.OnKeyPressed(args);
                if (args.Handled)
                {
                    return true;
                }
            }
            else if (keyData == (Keys.Control | Keys.Shift | Keys.Back))
            {
                KeyEventArgs args = new KeyEventArgs(keyData);
                this.OnKeyPressed(args);
                if (args.Handled)
                {
                    return true;
                }
            }
                    

            return base.ProcessDialogKey(keyData);
        }

        #endregion Microsoft Control Overrides

        #region IValueControl Members

        /// <summary>
        /// This is an explicit interface member that only stores the multivalued item.
        /// </summary>
        MultivaluedItem Obnevio.UI.MultivaluedControl.IValueControl.Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public string Value
        {
            get
            {
                return this.Text;
            }
            set
            {
                // Assigning text that is already present does nothing, so it neither touches Text
                // nor moves the prevValue baseline.
                if (this.Text != value)
                {
                    this.Text = value;
                    this.prevValue = Value;
                }
            }
        }

        #endregion
    }
}
