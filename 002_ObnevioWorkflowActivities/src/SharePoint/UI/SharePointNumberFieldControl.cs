using System;
using System.Windows.Forms;
using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    /// <summary>
    /// Represents a Windows control that allows the user to type in numbers and output the value as a string.
    /// </summary>
    public class SharePointNumberFieldControl : LfNumberField, IValueControl
    {
        /// <summary>
        /// Raised when the <see cref="Value"/> of the control is changed.
        /// </summary>
        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

        /// <summary>
        /// Raised when the <see cref="Value"/> of the control is modified.
        /// </summary>
        public event EventHandler ValueModified;

        /// <summary>
        /// Raised when Enter or Shift+Enter is pressed while the control is focused.
        /// </summary>
        public new event KeyEventHandler KeyPressed;

        private MultivaluedItem parent;

        /// <summary>
        /// Explicit implementation, so the parent item is reachable only through IValueControl.
        /// </summary>
        MultivaluedItem IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        private string prevValue;
        /// <summary>
        /// Gets or sets the value that displays in the edit box.
        /// </summary>
        public string Value
        {
            get
            {
                return this.Text;
            }
            set
            {
                // Assigning the same text is skipped, so no change events are raised for it.
                if (this.Text != value)
                {
                    this.Text = value;
                    // Setting Text already raises TextChanged, which commits with the old value
                    // and then updates prevValue; this line only keeps it in step afterwards.
                    prevValue = this.Value;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ValueCommitted"/> event with the given event parameters.
        /// </summary>
        /// <param name="e">Event parameters with which to raise the <see cref="ValueCommitted"/> event.</param>
        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (ValueCommitted != null)
                ValueCommitted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="ValueModified"/> event.
        /// </summary>
        protected virtual void OnValueModified()
        {
            if (ValueModified != null)
                ValueModified(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="KeyPressed"/> event.
        /// </summary>
        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (KeyPressed != null)
                KeyPressed(this, e);
        }

        /// <summary>
        /// Raises the <see cref="ValueCommitted"/> and <see cref="ValueModified"/> events.
        /// </summary>
        /// <param name="e">Event parameters for the <see cref="Control.TextChanged"/> event.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // The base handler runs first so TextChanged subscribers see the change before
            // ValueCommitted and ValueModified are raised.
            base.OnTextChanged(e);
            // The old value comes from prevValue, so it must be updated after raising; on the
            // first change it is null unless Value was set earlier.
            this.OnValueCommitted(new ChangedEventArgs<string>(prevValue, this.Value));
            this.OnValueModified();
            prevValue = this.Value;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only plain Enter and Shift+Enter are offered to KeyPressed; other combinations such
            // as Ctrl+Enter go straight to the base handling.
            if (keyData == Keys.Return)
            {
                KeyEventArgs args = new KeyEventArgs(keyData);
                this.OnKeyPressed(args);
                // If a subscriber marks the key handled, returning true stops the form from using
                // it, for example for its accept button; otherwise normal dialog-key handling
                // continues.
                if (args.Handled)
                    return true;
            }
            else if (keyData == (Keys.Return | Keys.Shift))
            {
                KeyEventArgs args = new KeyEventArgs(keyData);
                this.OnKeyPressed(args);
                if (args.Handled)
                    return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NumberFieldControl
            // 
            this.ResumeLayout(false);

        }
    }
}
