/*
 * Lets the designer edit a journal note: a token text box for the message above a list holding the
 * two entry types. Every edit in either input calls Save, which builds new options from both
 * inputs. Loading reads the current value back into the inputs, and the message box's tokens are
 * refreshed from the context activity whenever the base asks.
 */
using System.Windows.Forms;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>Edit control of <see cref="AddJournalEntryOptions"/>: the note's message (with tokens) and whether it is text or HTML.</summary>
    public class AddJournalEntryEditControl : ActivityEditPanelControl
    {
        private readonly TokenTextboxWithMenu uxMessage = new TokenTextboxWithMenu { Dock = DockStyle.Top };
        private readonly ComboBox uxType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        /// <param name="multiline">Whether the message box takes several lines.</param>
        public AddJournalEntryEditControl(bool multiline)
        {
            if (multiline)
            {
                this.uxMessage.SupportsAcceptsReturn = true;
                // Five visible lines, and Return is accepted as input only in multiline mode.
                this.uxMessage.MultilineCount = 5;
            }
            this.uxType.Items.AddRange(new object[] { JournalEntryType.PlainText, JournalEntryType.Html });
            // Docked at the top in reverse order: the message above the type.
            this.Controls.Add(this.uxType);
            this.Controls.Add(this.uxMessage);
            this.uxMessage.ValueChanged += (sender, e) => this.Save();
            this.uxType.SelectedIndexChanged += (sender, e) => this.Save();
        }

        protected override void OnLoadValue()
        {
            // A missing value, or one of another type, shows as a new options object: no message
            // and that object's initial type.
            AddJournalEntryOptions options = this.Value as AddJournalEntryOptions ?? new AddJournalEntryOptions();
            this.uxMessage.Value = options.Message;
            this.uxType.SelectedItem = options.JournalEntryType;
        }

        protected override void OnSaveValue()
        {
            // With no type selected, plain text is stored.
            this.Value = new AddJournalEntryOptions { Message = this.uxMessage.Value, JournalEntryType = this.uxType.SelectedItem is JournalEntryType ? (JournalEntryType)this.uxType.SelectedItem : JournalEntryType.PlainText };
        }

        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();
            // The old tokens are cleared before the context activity's are set, so the message box
            // offers only the current activity's tokens.
            this.uxMessage.ClearProxyTokens();
            this.uxMessage.SetProxyTokens(this.ContextActivity);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxMessage.ReadOnly = this.ReadOnly;
            // The type list is disabled rather than made read-only, since a combo box has no
            // read-only state.
            this.uxType.Enabled = !this.ReadOnly;
        }
    }
}
