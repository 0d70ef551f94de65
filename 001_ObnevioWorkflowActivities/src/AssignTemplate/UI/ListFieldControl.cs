/*
 * Exposes a token-aware combo box as a value editor for a multivalued field. Each text change is
 * reported twice: first as ValueCommitted, carrying the previous and current text, and then as
 * ValueModified. The Enter and Ctrl+Shift+Backspace keys are offered to KeyPressed subscribers
 * before the base control sees them. The prevValue field is shared by the text-change override and
 * the Value setter, and it decides the "old" half of each commit.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// A combo-box control that is used to edit field values on template proxy activities.
    /// </summary>
    public class ListFieldControl : Obnevio.UI.TokenComboBoxControl, Obnevio.UI.MultivaluedControl.IValueControl
    {

        #region Constructor

        public ListFieldControl()
            : base()
        {
        }
        #endregion Constructor

        #region Member Variables

        private MultivaluedItem parent;
        /// <summary>
        /// Holds the last text that was reported or assigned, which the next ValueCommitted event
        /// uses as its previous value.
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
            if (ValueCommitted != null)
            {
                ValueCommitted(this, e);
            }
        }

        protected virtual void OnValueModified()
        {
            if (ValueModified != null)
            {
                ValueModified(this, EventArgs.Empty);
            }
        }

        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (KeyPressed != null)
            {
                KeyPressed(this, e);
            }
        }


        #endregion

        #region Microsoft Control Overrides

        protected override void OnEnterKeyPressed(KeyEventArgs e)
        {
            base.OnEnterKeyPressed(e);
            // KeyPressed is raised only after the base class has handled Enter.
            this.OnKeyPressed(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Fire events for Multivalued Control
            base.OnTextChanged(e);
            // The order matters. The commit is raised with the old prevValue, then the modified
            // event fires, and only then is the baseline moved. For example, changing "A" to "AB"
            // commits ("A", "AB") and leaves prevValue as "AB".
            OnValueCommitted(new Obnevio.ChangedEventArgs<string>(prevValue, this.Value));
            OnValueModified();
            prevValue = this.Value;
        }

        /// <summary>
        /// When a subscriber sets Handled, the key is consumed and the base never processes it.
        /// Otherwise the base handles it as usual.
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
        /// This is an explicit interface member, so Parent can be reached only through
        /// IValueControl, and it only stores the reference.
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
                this.Text = value;
                // Makes the assigned text the new baseline, so the next user edit reports it as
                // the previous value.
                this.prevValue = Value;
            }
        }

        #endregion

    }



}
