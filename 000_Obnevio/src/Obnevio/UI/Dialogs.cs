/*
 * Puts up the product's modal windows: a base form that every dialog here derives from, a message
 * box with a "do not show again" box, a wrapper that remembers per key when the user turned a
 * message off, and a brief error window whose details open on demand. MessageBoxPrompt.Show builds
 * a MessagePromptDialog from its stored buttons, icon and default button, copies its own switches
 * onto it, shows it modally and reads ShowAgain back afterwards. A key turned off goes into a
 * static table shared by every prompt for the rest of the process, so later prompts with the same
 * key skip the dialog and answer their default result. ShortErrorDialog's static ShowDialog
 * builds, shows and disposes the window in one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Project;

namespace Obnevio.UI
{
    /// <summary>
    /// The base of the product's dialogs: centred on their owner, out of the task bar, with a help
    /// button (HelpButton) that opens HelpTopic, as F1 does, and a ReadOnly mode that derived
    /// dialogs follow in OnReadOnlyChanged.
    /// </summary>
    public class AbstractDialogForm : Form
    {
        /// <summary>
        /// Kept so the setter can unhook Click from the old button before hooking the new one;
        /// otherwise a replaced button would still open help.
        /// </summary>
        private Button helpButton;
        private bool readOnly;

        public AbstractDialogForm()
        {
            // Derived constructors run after this one, so they may change any of these settings,
            // as MessagePromptDialog and ShortErrorDialog do with the border style.
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        /// <summary>The button that opens the dialog's help topic.</summary>
        [DefaultValue(null)]
        public new Button HelpButton
        {
            get { return this.helpButton; }
            set
            {
                // Assigning the same button again unhooks and then rehooks it, so the handler
                // stays attached once, not twice.
                if (this.helpButton != null)
                    this.helpButton.Click -= this.HandleHelpClick;
                this.helpButton = value;
                // Null only clears the button; no handler is left on the old one.
                if (value != null)
                    value.Click += this.HandleHelpClick;
            }
        }

        /// <summary>
        /// When null or empty, F1 is left to the base handling (see OnHelpRequested), while the
        /// help button still calls ShowHelp with whatever this holds.
        /// </summary>
        [DefaultValue(null)]
        public virtual string HelpTopic { get; set; }

        [DefaultValue(false)]
        public virtual bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                // Setting the current value again returns early, so OnReadOnlyChanged runs only on
                // a real change.
                if (this.readOnly == value)
                    return;
                this.readOnly = value;
                this.OnReadOnlyChanged();
            }
        }

        /// <summary>
        /// Hook for derived dialogs, called after the field is updated, so overrides read the new
        /// ReadOnly value.
        /// </summary>
        protected virtual void OnReadOnlyChanged()
        {
        }

        /// <summary>Opens the dialog's help topic.</summary>
        protected virtual void ShowHelp(bool fromButton)
        {
            // fromButton only chooses the HelpEventSource passed along: Button for a click, F1 for
            // the key.
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.HelpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.F1, null);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Does nothing when an earlier handler already took the request or there is no topic.
            if (!hevent.Handled && !string.IsNullOrEmpty(this.HelpTopic))
            {
                this.ShowHelp(false);
                hevent.Handled = true;
            }
            // The base raises HelpRequested, so subscribers still receive it, with Handled already
            // true when the topic was shown here.
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClick(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }
    }

    /// <summary>
    /// A message with a "do not show again" box. ShowAgain tells whether the user left it
    /// unchecked; AllowKeyboardCancel lets Escape answer Cancel (or No).
    /// </summary>
    public class MessagePromptDialog : AbstractDialogForm
    {
        private readonly Label message = new Label();
        private readonly CheckBox doNotShowAgain = new CheckBox();
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();
        /// <summary>
        /// Kept for Escape: with no cancel button given, YesNo answers No and every other set
        /// answers Cancel.
        /// </summary>
        private readonly MessageBoxButtons buttonSet;
        /// <summary>
        /// Set only by the constructors that take cancelButton; null means the fallback in
        /// ProcessDialogKey applies.
        /// </summary>
        private DialogResult? cancelResult;

        public MessagePromptDialog(string message, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, MessageBoxIcon icon)
        {
            this.buttonSet = buttons;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ClientSize = new Size(380, 150);
            this.Text = Application.ProductName;
            PictureBox picture = new PictureBox { Size = new Size(32, 32), Location = new Point(12, 12) };
            Icon image = IconOf(icon);
            if (image != null)
                picture.Image = image.ToBitmap();
            this.message.Text = message;
            // The text starts at x 52, beside the 32-pixel icon at x 12, or at x 12 when there is
            // no icon.
            this.message.Location = new Point(image == null ? 12 : 52, 12);
            // The width runs to a 12-pixel right margin: 380 − 52 − 12 = 316 with an icon, 356
            // without.
            this.message.Size = new Size(this.ClientSize.Width - this.message.Left - 12, 80);
            this.message.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.doNotShowAgain.Text = "Do not show this message again";
            this.doNotShowAgain.AutoSize = true;
            // y 96 puts the box just under the message, which ends at 12 + 80 = 92.
            this.doNotShowAgain.Location = new Point(12, 96);
            this.doNotShowAgain.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttons.FlowDirection = FlowDirection.RightToLeft;
            this.buttons.Dock = DockStyle.Bottom;
            this.buttons.Height = 34;
            List<Button> made = new List<Button>();
            // Results gives the buttons in reading order, for example OK then Cancel.
            foreach (DialogResult result in Results(buttons))
            {
                Button button = new Button { Text = result.ToString(), DialogResult = result };
                made.Add(button);
            }
            // The flow panel lays out right to left, so adding the last result first puts the
            // first result leftmost: OK, Cancel reads left to right.
            for (int i = made.Count - 1; i >= 0; i--)
                this.buttons.Controls.Add(made[i]);
            // Button1 → 0, Button2 → 1, Button3 → 2, an index into made, which is in Results
            // order, not the order added to the panel.
            int defaultIndex = defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0;
            // A default past the set, such as Button3 with OKCancel, leaves AcceptButton unset.
            if (defaultIndex < made.Count)
                this.AcceptButton = made[defaultIndex];
            if (image != null)
                this.Controls.Add(picture);
            this.Controls.Add(this.message);
            this.Controls.Add(this.doNotShowAgain);
            this.Controls.Add(this.buttons);
            // The box is shown by default; MessageBoxPrompt hides it through this property.
            this.AllowDoNotShowAgain = true;
        }

        /// <summary>As above; Escape (where allowed) answers the (first) button given as cancelButton.</summary>
        public MessagePromptDialog(string message, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, MessageBoxIcon icon, params MessageBoxDefaultButton[] cancelButton)
            : this(message, buttons, defaultButton, icon)
        {
            // Only the first entry is read, mapped as defaultButton is: with YesNoCancel and
            // Button3 that picks Cancel. An index past the set yields default(DialogResult), which
            // is None, not null.
            this.cancelResult = Results(buttons).ElementAtOrDefault(cancelButton[0] == MessageBoxDefaultButton.Button3 ? 2 : cancelButton[0] == MessageBoxDefaultButton.Button2 ? 1 : 0);
        }

        /// <summary>As above, the message set off by the padding.</summary>
        public MessagePromptDialog(string message, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, MessageBoxIcon icon, Padding messagePadding, MessageBoxDefaultButton[] cancelButton)
            : this(message, buttons, defaultButton, icon, cancelButton)
        {
            // Applied after the chained constructors have placed and sized the label.
            this.message.Padding = messagePadding;
        }

        public bool ShowAgain
        {
            // The check box holds the inverse: checked means do not show again, so ShowAgain is
            // true while it is clear.
            get { return !this.doNotShowAgain.Checked; }
            set { this.doNotShowAgain.Checked = !value; }
        }

        public bool AllowDoNotShowAgain
        {
            get { return this.doNotShowAgain.Visible; }
            set { this.doNotShowAgain.Visible = value; }
        }

        /// <summary>
        /// Off unless set; while off, Escape is swallowed and the dialog stays open.
        /// </summary>
        public bool AllowKeyboardCancel { get; set; }

        public string Message
        {
            get { return this.message.Text; }
            set { this.message.Text = value; }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                if (!this.AllowKeyboardCancel)
                    return true;
                // Setting DialogResult on a modal form closes it with that result; with no cancel
                // button given, YesNo gives No and OKCancel gives Cancel.
                this.DialogResult = this.cancelResult ?? (this.buttonSet == MessageBoxButtons.YesNo ? DialogResult.No : DialogResult.Cancel);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// This order is the one both the default and the cancel indexes count in; OK and any set
        /// not listed give a single OK button.
        /// </summary>
        internal static IEnumerable<DialogResult> Results(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// Hand and Stop share Error's value, Exclamation shares Warning's and Asterisk shares
        /// Information's, so they map too; None gives null, and the dialog then leaves out the
        /// picture and moves the text left.
        /// </summary>
        internal static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }

    /// <summary>The answer to a MessageBoxPrompt.</summary>
    public class PromptResult
    {
        public PromptResult(DialogResult result)
        {
            this.Result = result;
        }

        public DialogResult Result { get; private set; }
    }

    /// <summary>
    /// A message box that the user can turn off: once "do not show again" is chosen for its key,
    /// Show answers the default result without showing it. Silent does so for every prompt (for
    /// programs without a user).
    /// </summary>
    public class MessageBoxPrompt : IDisposable
    {
        /// <summary>
        /// Shared by every instance for the life of the process and never cleared here; keys
        /// compare ordinally, so case matters. Only a key's presence is read.
        /// </summary>
        private static readonly Dictionary<string, bool> turnedOff = new Dictionary<string, bool>(StringComparer.Ordinal);
        private readonly string key;
        private readonly DialogResult defaultResult;
        private readonly MessageBoxIcon icon;
        private readonly MessageBoxButtons buttons;
        private readonly MessageBoxDefaultButton defaultButton;

        /// <summary>
        /// caption becomes Text, the title used when Show gets none; showAgain sets the check box's
        /// starting state.
        /// </summary>
        public MessageBoxPrompt(string key, string caption, DialogResult defaultResult, bool showAgain, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            this.key = key;
            this.Text = caption;
            this.defaultResult = defaultResult;
            this.ShowAgain = showAgain;
            this.icon = icon;
            this.buttons = buttons;
            this.defaultButton = defaultButton;
        }

        /// <summary>Answers every prompt with its default result, showing nothing.</summary>
        public static bool Silent { get; set; }

        public string Text { get; set; }

        public bool ShowAgain { get; set; }

        public bool HideDoNotShowAgainCheckbox { get; set; }

        public bool AllowKeyboardCancel { get; set; }

        public PromptResult Show(IWin32Window owner, string message, string caption)
        {
            // Silent wins over everything; a null or empty key is never remembered, so such a
            // prompt always shows unless Silent is on.
            if (Silent || (!string.IsNullOrEmpty(this.key) && turnedOff.ContainsKey(this.key)))
                return new PromptResult(this.defaultResult);
            using (MessagePromptDialog dialog = new MessagePromptDialog(message, this.buttons, this.defaultButton, this.icon))
            {
                dialog.Text = string.IsNullOrEmpty(caption) ? this.Text : caption;
                dialog.AllowDoNotShowAgain = !this.HideDoNotShowAgainCheckbox;
                dialog.AllowKeyboardCancel = this.AllowKeyboardCancel;
                // Seeds the box from this prompt's last state: ShowAgain true leaves it unchecked.
                dialog.ShowAgain = this.ShowAgain;
                DialogResult result = dialog.ShowDialog(owner);
                // Read back whichever button closed the dialog, including Cancel, so the box
                // counts on every answer.
                this.ShowAgain = dialog.ShowAgain;
                // Remembered only when the box was checked and a key exists; e.g. after the box is
                // checked once for key "x", every later Show with key "x" returns defaultResult at
                // once.
                if (!this.ShowAgain && !string.IsNullOrEmpty(this.key))
                    turnedOff[this.key] = true;
                return new PromptResult(result);
            }
        }

        /// <summary>
        /// Nothing is released here; each dialog is already disposed at the end of Show.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Obnevio.Workflow
{
    /// <summary>Shows an error briefly: its message, with its details behind a button.</summary>
    public class ShortErrorDialog : Obnevio.UI.AbstractDialogForm
    {
        private readonly Label message = new Label();
        private readonly TextBox details = new TextBox();
        private readonly Button detailsButton = new Button();
        private Exception error;

        public ShortErrorDialog()
        {
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ClientSize = new Size(420, 150);
            this.Text = Application.ProductName;
            this.message.Dock = DockStyle.Top;
            this.message.Height = 70;
            this.message.Padding = new Padding(8);
            this.details.Multiline = true;
            this.details.ReadOnly = true;
            this.details.ScrollBars = ScrollBars.Both;
            this.details.Dock = DockStyle.Fill;
            // Hidden until Details is pressed.
            this.details.Visible = false;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            this.detailsButton.Text = "Details";
            // Each press toggles the details and grows or shrinks the window by 150 pixels, so two
            // presses give back the starting height.
            this.detailsButton.Click += (s, e) => { this.details.Visible = !this.details.Visible; this.Height += this.details.Visible ? 150 : -150; };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(this.detailsButton);
            // OK is both accept and cancel button, so Enter and Escape both close the window with
            // OK.
            this.AcceptButton = ok;
            this.CancelButton = ok;
            // The fill control is added first and the docked ones after; WinForms docks in reverse
            // order of the collection, so the buttons and message take their strips before details
            // fills what is left.
            this.Controls.Add(this.details);
            this.Controls.Add(this.message);
            this.Controls.Add(buttons);
        }

        public ShortErrorDialog(Exception error)
            : this()
        {
            this.Error = error;
        }

        public Exception Error
        {
            get { return this.error; }
            set
            {
                this.error = value;
                // Null shows empty texts; otherwise the message goes above and the full ToString,
                // with type and stack trace, into the details.
                this.message.Text = value == null ? string.Empty : value.Message;
                this.details.Text = value == null ? string.Empty : value.ToString();
            }
        }

        public static DialogResult ShowDialog(Exception error)
        {
            return ShowDialog(error, null, null);
        }

        public static DialogResult ShowDialog(Exception error, IWin32Window owner)
        {
            return ShowDialog(error, null, owner);
        }

        /// <summary>Shows the error over the owner; the caption is the product name unless given.</summary>
        public static DialogResult ShowDialog(Exception error, string caption, IWin32Window owner)
        {
            using (ShortErrorDialog dialog = new ShortErrorDialog(error))
            {
                if (!string.IsNullOrEmpty(caption))
                    dialog.Text = caption;
                // Only a Control owner can pass on its RightToLeft; any other IWin32Window leaves
                // the dialog's default.
                Control control = owner as Control;
                if (control != null)
                    dialog.RightToLeft = control.RightToLeft;
                // OK comes back for the button, Enter or Escape; closing from the title bar gives
                // Cancel.
                return dialog.ShowDialog(owner);
            }
        }
    }
}
