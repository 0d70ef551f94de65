/*
 * Edit control that opens the item-selection dialog in iCalendar mode. It hands the current
 * options to the dialog and replaces Value only when the user confirms and the returned options
 * differ from the current ones. Any exception is shown in a short error dialog rather than
 * propagated.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class CreateICalItemEditControl : CreateExchangeItemEditControl
    {
        protected override void ShowEditor()
        {
            // Shows a wait cursor while the dialog is being built.
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();
            try
            {
                CreateExchangeItemOptions options = (CreateExchangeItemOptions)this.Value;

                using (CreateExchangeItemSelectionDialog form = new CreateExchangeItemSelectionDialog(this.Context, CreateItemType.ICal))
                {
                    // Fill in form data
                    form.ReadOnly = this.ReadOnly;
                    // The dialog receives the current options object itself, not a copy.
                    form.Options = options;
                    
                    // Open the dialog
                    if (form.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // Only assign Value if the options has changed
                        CreateExchangeItemOptions newOptions = form.Options;
                        // Comparing with Equals means that confirming without changes leaves Value
                        // untouched, so no change is assigned.
                        if (!newOptions.Equals(options))
                        {
                            this.Value = form.Options;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the cast, the dialog or the assignment is reported here instead
                // of escaping the control.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateICalItemEditControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "CreateICalItemEditControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
