/*
 * A combo box input that reports edits through the IValueControl events. Every text change raises
 * ValueCommitted with the previous and current text, then raises ValueModified, and then records
 * the current text as the new previous value. Return and Shift+Return are offered to KeyPressed
 * listeners before the base dialog-key handling runs, and the Enter key the base class reports is
 * also forwarded to KeyPressed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Workflow.Activities;

using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;

using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;
using Obnevio.Workflow;
using TokenCollection = Obnevio.Workflow.ComponentModel.TokenCollection;

using Token = Obnevio.Workflow.ComponentModel.Token;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    /// <summary>
    /// Implements a simple input control for editing a SharePoint field's value.
    /// </summary>
    public class SharePointChoiceFieldControl : TokenComboBoxControl, IValueControl
    {
        private MultivaluedItem parent = null;
        /// <summary>
        /// Text as of the last change or Value assignment; it supplies the old value in the next
        /// ValueCommitted.
        /// </summary>
        private string prevValue;

        #region Public Properties

        // MultivaluedItem's Parent property
        MultivaluedItem IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// The value is the combo box text itself, with no conversion.
        /// </summary>
        public string Value
        {
            get { return this.Text; }
            set
            {
                Text = value;
                // Recorded after Text is assigned, so the next edit reports the assigned text as
                // its old value.
                prevValue = Value;
            }
        }

        #endregion Public Properties

        public SharePointChoiceFieldControl()
            : base()
        {
        }

        // IValueControl Events

        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;
        public event EventHandler ValueModified;
        public event KeyEventHandler KeyPressed;

        #region IValueControl Event Triggers

        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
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

        #endregion IValueControl Event Triggers

        #region Event Overrides

        protected override void OnEnterKeyPressed(KeyEventArgs e)
        {
            base.OnEnterKeyPressed(e);

            OnKeyPressed(e);
        }


        #region Manage triggering of control events

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The old value comes from prevValue. For example, a change from "Red" to "Blue"
            // commits ("Red", "Blue"). Listeners see the commit before ValueModified.
            OnValueCommitted(new ChangedEventArgs<string>(this.prevValue, this.Value));
            OnValueModified();
            // Updated last, so handlers of both events still see the old prevValue until they
            // return.
            prevValue = Value;
        }

        /// <summary>
        /// Only exact Return or Shift+Return reach KeyPressed here; any other key, including other
        /// modifier combinations, goes straight to the base handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Specialized key handling for Return and Shift+Return keys.
            if (keyData == Keys.Return)
            {
                // Create the event args, and pass the data to KeyPressed event
                KeyEventArgs e = new KeyEventArgs(keyData);
                OnKeyPressed(e);
                // A KeyPressed listener that sets Handled stops the combo box's own processing of
                // the key.
                if (e.Handled)
                {
                    return true; // don't do base processing if we handled the event
                }
            }
            else if (keyData == (Keys.Shift | Keys.Return))
            {
                // Create the event args, and pass the data to KeyPressed event
                KeyEventArgs e = new KeyEventArgs(keyData);
                OnKeyPressed(e);
                if (e.Handled)
                {
                    return true; // don't do base processing if we handled the event
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion Manage triggering of control events
        #endregion Event Overrides
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharePointChoiceFieldControl));
            this.SuspendLayout();
            // 
            // SharePointChoiceFieldControl
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "SharePointChoiceFieldControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
