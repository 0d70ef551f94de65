using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A message a designer job reports for the user: shown in a message box (as an error when asked) once dispatched.</summary>
    public class MessageBoxNotification : DesignerNotification
    {
        public MessageBoxNotification(string message, string caption, bool isError = false)
        {
            this.Message = message;
            this.Caption = caption;
            this.IsError = isError;
        }

        public string Message { get; private set; }

        public string Caption { get; private set; }

        public bool IsError { get; private set; }

        /// <summary>Shows the message unless a processor has handled it.</summary>
        internal void Show()
        {
            if (this.Handled)
                return;
            this.Handled = true;
            RtlMessageBox.Show(null, this.Message, this.Caption, MessageBoxButtons.OK, this.IsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }
    }
}
