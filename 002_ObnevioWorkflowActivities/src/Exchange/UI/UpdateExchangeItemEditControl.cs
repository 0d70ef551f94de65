/*
 * Edit control for updating an existing Exchange item. It stays disabled and shows a "needs
 * binding" message until its options carry an ExchangeItem. Its editor opens the Exchange-mode
 * selection dialog in edit mode on a clone of the options, and Value is replaced only when the
 * user confirms and the result differs from the original.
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
    public class UpdateExchangeItemEditControl : CreateExchangeItemEditControl
    {
        /// <summary>
        /// With null options or no bound item, the text box is disabled, the cursor is the default
        /// one and the binding-needed message is shown. Otherwise the text box is enabled, shows a
        /// hand cursor and displays the no-field-values message.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();

            CreateExchangeItemOptions options = (CreateExchangeItemOptions)this.Value;
            ExchangeItem exchangeItem = options == null ? null : options.ExchangeItem;

            this.TextBox.Enabled = (exchangeItem != null);
            this.BlankValueMessage = (exchangeItem == null) ? Resources.UpdateExchange_NeedBinding : Resources.ExchangeActivity_NoFieldValuesMessage;
            this.Cursor = exchangeItem != null ? Cursors.Hand : Cursors.Default;
            this.TextBox.Cursor = exchangeItem != null ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // This calls the base implementation directly, so the enabling, cursor and message
            // settings from the override above are not applied by this call.
            base.RefreshContext();
        }

        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();
            try
            {
                CreateExchangeItemOptions options = (CreateExchangeItemOptions)this.Value;
                // Editing is refused without a bound item. The exception is caught below, so its
                // message appears in the error dialog.
                if (options.ExchangeItem == null)
                {
                    throw new Exception(Resources.UpdateExchange_NeedBinding);
                }

                using (CreateExchangeItemSelectionDialog form = new CreateExchangeItemSelectionDialog(this.Context, CreateItemType.Exchange))
                {
                    // Fill in form data
                    form.ReadOnly = this.ReadOnly;
                    // The dialog edits a clone, so the original options stay unchanged for the
                    // comparison below and until the user confirms.
                    form.Options = options.Clone();
                    // Edit mode is set on the dialog, unlike the create control, which never sets
                    // it.
                    form.EditMode = true;

                    // Open the dialog
                    if (form.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // Only assign Value if the options has changed
                        CreateExchangeItemOptions newOptions = form.Options;
                        // When the user confirms without changes, Equals returns true and Value is
                        // left as it was.
                        if (!newOptions.Equals(options))
                        {
                            this.Value = newOptions;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches a null Value, whose access to ExchangeItem above throws before
                // the dialog opens.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateExchangeItemEditControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.Name = "UpdateExchangeItemEditControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
