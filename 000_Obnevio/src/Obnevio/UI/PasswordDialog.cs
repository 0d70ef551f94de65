using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// Asks for a password (typed hidden); with confirmation a second box must repeat it before OK
    /// is taken. The password comes back encrypted.
    /// </summary>
    public class PasswordDialog : AbstractDialogForm
    {
        private readonly TextBox password = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };
        private readonly TextBox confirmation = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };

        public PasswordDialog(bool confirmPassword)
        {
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, this.ok });
            this.confirmation.Visible = confirmPassword;
            this.Controls.AddRange(new Control[] { buttons, this.confirmation, this.password });
            this.Padding = new Padding(8);
            this.ClientSize = new Size(320, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.AcceptButton = this.ok;
            this.CancelButton = cancel;
            EventHandler check = (s, e) => this.ok.Enabled = !confirmPassword || this.password.Text == this.confirmation.Text;
            this.password.TextChanged += check;
            this.confirmation.TextChanged += check;
        }

        /// <summary>The help topic of the dialog.</summary>
        public string HelpKeyword
        {
            get { return this.HelpTopic; }
            set { this.HelpTopic = value; }
        }

        /// <summary>Adds the text at the end of the password (and of its confirmation).</summary>
        protected void AppendToPassword(string text)
        {
            this.password.Text += text;
            this.confirmation.Text += text;
        }

        /// <summary>The password typed in, encrypted.</summary>
        public SecureString Password
        {
            get { return new SecureString(this.password.Text); }
        }
    }
}
