using System;
using System.Windows.Forms;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>The edit control of an activity's e-mail: its recipients and subject, written as rich text.</summary>
    public class EmailEditControl : RichTextBoxEditControl
    {
        public override Type ExpectedValueType
        {
            get { return typeof(Email); }
        }

        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            Email email = (Email)Value;
            showBlankValueMessage = email.ToAddresses.Count == 0 && string.IsNullOrEmpty(email.Subject);
            writer.Add(string.Join("; ", email.ToAddresses));
            writer.AddLineBreak();
            writer.Add(email.Subject ?? string.Empty);
        }

        /// <summary>Edits a copy of the e-mail in the e-mail editor (the dialog changes what it is given), kept when OK is chosen.</summary>
        protected override void ShowEditor()
        {
            using (EmailEditorDialog dialog = new EmailEditorDialog(this.Context, this.Provider, Actions.ActivityActions.GetTrusteeDirectories()))
            {
                dialog.ReadOnly = this.ReadOnly;
                dialog.EditedEmail = ((Email)Value ?? new Email()).Clone();
                if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    this.Value = dialog.EditedEmail;
            }
        }

        /// <summary>The body as the editor's box can hold it: cut to the box's maximum length.</summary>
        public static string CheckBodySize(string body, Email email, TextBoxBase box)
        {
            return box.MaxLength > 0 && body.Length > box.MaxLength ? body.Substring(0, box.MaxLength) : body;
        }
    }
}
