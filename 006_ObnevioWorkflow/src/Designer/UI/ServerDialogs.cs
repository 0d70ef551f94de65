using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Asks which workflow server the designer works with: one of the servers offered or a name
    /// typed in; Test lets the caller try the one shown.
    /// </summary>
    public class ChooseWorkflowServerDialog : AbstractDialogForm
    {
        private readonly ComboBox uxServer = new ComboBox();

        /// <summary>Raised when the user asks to test the server shown.</summary>
        public event EventHandler TestHandler;

        public ChooseWorkflowServerDialog()
        {
            this.Text = Resources.Command_ConnectToWorkflowServer;
            this.ClientSize = new System.Drawing.Size(360, 110);
            Label label = new Label { Text = CommonWorkflowStrings.ServerLbl, Left = 12, Top = 15, AutoSize = true };
            this.uxServer.SetBounds(90, 12, 258, 21);
            Button test = new Button { Text = CommonWorkflowStrings.Test, Left = 12, Top = 70 };
            Button ok = new Button { Text = CommonWorkflowStrings.OK, Left = 192, Top = 70, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 273, Top = 70, DialogResult = DialogResult.Cancel };
            test.Click += (sender, e) => this.TestHandler?.Invoke(this, EventArgs.Empty);
            this.Controls.AddRange(new Control[] { label, this.uxServer, test, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>The server shown; null when no name is given.</summary>
        public WorkflowServerRegistration SelectedServer
        {
            get
            {
                string name = this.uxServer.Text.Trim();
                return name.Length == 0 ? null : new WorkflowServerRegistration(name);
            }
            set { this.uxServer.Text = value == null ? string.Empty : value.ToString(); }
        }

        /// <summary>The servers offered, each once.</summary>
        public void SetServerChoices(List<WorkflowServerRegistration> servers)
        {
            this.uxServer.Items.Clear();
            foreach (WorkflowServerRegistration server in servers)
                if (!this.uxServer.Items.Contains(server.ToString()))
                    this.uxServer.Items.Add(server.ToString());
        }
    }

    /// <summary>
    /// Connects to a workflow server while the user waits, who may cancel. The default connection
    /// goes to the application's registered server, else the named server is tried.
    /// </summary>
    public class ConnectingToServerDialog : AbstractDialogForm
    {
        private readonly BackgroundWorker worker = new BackgroundWorker();

        public ConnectingToServerDialog()
        {
            this.ClientSize = new System.Drawing.Size(320, 90);
            Label label = new Label { Left = 12, Top = 15, Width = 296, Name = "uxMessage" };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 233, Top = 55, DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[] { label, cancel });
            this.CancelButton = cancel;
            this.worker.DoWork += this.Connect;
            this.worker.RunWorkerCompleted += this.Connected;
        }

        public string ServerName { get; set; }

        /// <summary>Whether to open the application's default connection rather than one to ServerName.</summary>
        public bool CreateDefaultConnection { get; set; }

        /// <summary>Why the connection failed, or null.</summary>
        public Exception Error { get; private set; }

        /// <summary>The version the server reported.</summary>
        public Version ServerVersion { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.Text = this.ServerName;
            this.Controls["uxMessage"].Text = this.ServerName;
            this.worker.RunWorkerAsync();
        }

        private void Connect(object sender, DoWorkEventArgs e)
        {
            using (WorkflowConnection connection = this.CreateDefaultConnection
                ? WorkflowConnection.CreateDefaultConnection()
                : WorkflowConnection.CreateConnection(this.ServerName, WorkflowApplication.Default.ApplicationName))
            {
                e.Result = connection.ConnectionVersion;
            }
        }

        private void Connected(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.DialogResult == DialogResult.Cancel || this.IsDisposed)
                return;
            if (e.Error != null)
                this.Error = e.Error;
            else
                this.ServerVersion = (Version)e.Result;
            this.DialogResult = DialogResult.OK;
        }
    }
}
