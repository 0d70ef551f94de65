using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Designer.Properties;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>Runs a method without arguments on a control's thread.</summary>
    public delegate void VoidDelegate();

    /// <summary>
    /// The designer's error log tool window: every error reported through BaseProject.ShowErrorMessage,
    /// newest last, with its time and message; selecting an error id shows that error.
    /// </summary>
    public class ErrorLogView : BackendUserControl
    {
        private readonly List<ErrorLogEntry> entries = new List<ErrorLogEntry>();
        private readonly ListView uxErrors = new ListView();
        private int selectedErrorId = -1;

        public ErrorLogView()
        {
            this.Title = Resources.Command_ErrorLog;
            this.Key = "ErrorLog";
            this.uxErrors.Dock = DockStyle.Fill;
            this.uxErrors.View = View.Details;
            this.uxErrors.FullRowSelect = true;
            this.uxErrors.MultiSelect = false;
            this.uxErrors.Columns.Add(CommonWorkflowStrings.Time, 120);
            this.uxErrors.Columns.Add(CommonWorkflowStrings.Error, 600);
            this.Controls.Add(this.uxErrors);
            BaseProject.ShowError += new ErrorHandler(this.BaseProject_ShowError);
        }

        /// <summary>The errors logged so far, oldest first.</summary>
        public IList<ErrorLogEntry> Entries
        {
            get { return this.entries.AsReadOnly(); }
        }

        /// <summary>The id of the selected error (its newest entry is selected); -1 when none is selected.</summary>
        public int SelectedErrorId
        {
            get { return this.selectedErrorId; }
            set
            {
                this.selectedErrorId = -1;
                this.uxErrors.SelectedItems.Clear();
                for (int i = this.uxErrors.Items.Count - 1; i >= 0; i--)
                {
                    if (((ErrorLogEntry)this.uxErrors.Items[i].Tag).Id == value)
                    {
                        this.selectedErrorId = value;
                        this.uxErrors.Items[i].Selected = true;
                        this.uxErrors.Items[i].EnsureVisible();
                        break;
                    }
                }
            }
        }

        public void Add(ErrorLogEntry entry)
        {
            this.entries.Add(entry);
            ListViewItem item = new ListViewItem(new string[] { entry.Time.ToString("T"), entry.Message });
            item.Tag = entry;
            this.uxErrors.Items.Add(item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                BaseProject.ShowError -= new ErrorHandler(this.BaseProject_ShowError);
            base.Dispose(disposing);
        }

        // Errors may be reported from a worker thread: the entry is added on the window's thread.
        private void BaseProject_ShowError(object source, ErrorEventArgs args)
        {
            ErrorLogEntry entry = new ErrorLogEntry(args.Message, null, null) { Id = args.ErrorId };
            if (this.InvokeRequired)
                this.BeginInvoke(new VoidDelegate(() => this.Add(entry)));
            else
                this.Add(entry);
        }

        /// <summary>One logged error: what failed, the message and the exception behind it.</summary>
        public class ErrorLogEntry
        {
            public ErrorLogEntry(string error, string message, Exception exception)
            {
                this.Error = error;
                this.Message = string.IsNullOrEmpty(message) ? error : message;
                this.Exception = exception;
                this.Time = DateTime.Now;
                this.Id = exception == null ? -1 : exception.HResult;
            }

            public int Id { get; set; }

            public DateTime Time { get; private set; }

            public string Error { get; private set; }

            public string Message { get; private set; }

            public Exception Exception { get; private set; }

            /// <summary>The error, its message when it says more, and the exception's full text.</summary>
            public string Details
            {
                get
                {
                    StringBuilder text = new StringBuilder();
                    if (!string.IsNullOrEmpty(this.Error))
                        text.AppendLine(this.Error);
                    if (!string.IsNullOrEmpty(this.Message) && this.Message != this.Error)
                        text.AppendLine(this.Message);
                    if (this.Exception != null)
                        text.AppendLine(this.Exception.ToString());
                    return text.ToString();
                }
            }
        }
    }
}
