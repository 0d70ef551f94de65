using System;
using System.Windows.Forms;
using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// Wraps a data field control to implement the <see cref="IValueControl"/> work flow value control.
    /// </summary>
    public class DataFieldControl : LfDataField, IValueControl
    {
        private MultivaluedItem parent;
        /// <summary>
        /// Value last set or committed; it becomes the old value of the next ValueCommitted.
        /// </summary>
        private string prevValue;

        /// <summary>
        /// Occurs when the value of the control is changed and the control loses input focus.
        /// </summary>
        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

        /// <summary>
        /// Occurs when the user drops or pastes new content into the control or inputs keystroke that deletes, 
        /// cuts, pastes, inserts or backspace some text; or changes focus.
        /// </summary>
        public event EventHandler ValueModified;

        /// <summary>
        /// Occurs when one of the specified keys is pressed.
        /// </summary>
        public event KeyEventHandler KeyPressed;

        MultivaluedItem IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Represent the value of the <see cref="DataFieldControl"/>.
        /// </summary>
        public new string Value
        {
            // Assumes FieldValue holds a string or null; any other type fails the cast.
            get { return (string)FieldValue; }
            set
            {
                FieldValue = value;
                // Records the value the field reports after the set, so a later commit compares
                // against what the field actually holds.
                prevValue = Value;
            }
        }

        /// <summary>
        /// Raises the ValueCommitted event.
        /// </summary>
        /// <param name="e">Specifies the value arguments.</param>
        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (ValueCommitted != null)
            {
                ValueCommitted(this, e);
            }
        }

        /// <summary>
        /// Raises the ValueModified event.
        /// </summary>
        protected virtual void OnValueModified()
        {
            if (ValueModified != null)
            {
                ValueModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the ValidateData event.
        /// </summary>
        protected override void OnValidateData()
        {
            base.OnValidateData();
            // Raised on every validation, even when the value is unchanged; commit comes before
            // modified, and prevValue is updated last so the next commit sees this value as old.
            OnValueCommitted(new ChangedEventArgs<string>(prevValue, Value));
            OnValueModified();
            prevValue = Value;
        }

        /// <summary>
        /// Raises the KeyPressed event.
        /// </summary>
        /// <param name="e">Specifies the input key event arguments.</param>
        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (KeyPressed != null)
            {
                KeyPressed(this, e);
            }
        }

        /// <summary>
        /// Handles the Enter and Shift+Enter keys by raising the KeyPressed event.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Handles Enter key, complement OnValidateData.
            if (keyData == Keys.Enter)
            {
                // Enter and Shift+Enter go to KeyPressed first; a handler that sets Handled
                // consumes the key, otherwise normal dialog-key handling runs.
                KeyEventArgs e = new KeyEventArgs(keyData);
                OnKeyPressed(e);
                if (e.Handled)
                {
                    return true;
                }
            }

            // handles Shift+Enter
            else if (keyData == (Keys.Shift | Keys.Enter))
            {
                KeyEventArgs e = new KeyEventArgs(keyData);
                OnKeyPressed(e);
                if (e.Handled)
                {
                    return true;
                }
            }

            // Other keys, and Enter or Shift+Enter left unhandled, take the default path.
            return base.ProcessDialogKey(keyData);
        }
    }
}
