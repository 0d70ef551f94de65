using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Asks how the run command starts a workflow of the server: the workflow, its starting entry (browsed in a
    /// repository the owner names), the initiator, the parameter values, debug mode, showing the new instances and
    /// running on each entry of a folder. It asks its owner, by its events, for the options saved for the workflow,
    /// for a connection profile, for an entry and for what is known of the workflow open in the designer.
    /// OK (Run or Save) leaves the choices in <see cref="Options"/>; <see cref="RunClicked"/> tells Run from Save.
    /// </summary>
    public class RunWorkflowDialog : AbstractDialogForm
    {
        /// <summary>Multivalued parameter values are edited in one cell, separated by this.</summary>
        private const char ValueSeparator = ';';

        private readonly ComboBox uxWorkflow = new ComboBox();
        private readonly Label uxCurrentWorkflow = new Label();
        private readonly TextBox uxEntryId = new TextBox();
        private readonly Label uxEntryPath = new Label();
        private readonly CheckBox uxRunOnEachDocument = new CheckBox();
        private readonly TextBox uxInitiatorName = new TextBox();
        private readonly TextBox uxInitiatorSID = new TextBox();
        private readonly System.Windows.Forms.DataGridView uxParameters = new System.Windows.Forms.DataGridView();
        private readonly CheckBox uxDebugMode = new CheckBox();
        private readonly CheckBox uxViewInstances = new CheckBox();
        private readonly List<PublishedWorkflow> workflows = new List<PublishedWorkflow>();
        private string entryServer;
        private string entryRepository;
        private string entryFullPath;
        private Guid entryGuid;

        public RunWorkflowDialog()
        {
            this.Text = "Run Workflow";
            this.ClientSize = new System.Drawing.Size(480, 470);
            this.uxWorkflow.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxWorkflow.SetBounds(110, 12, 358, 21);
            this.uxWorkflow.SelectedIndexChanged += (s, e) => this.OnWorkflowSelected();
            this.uxCurrentWorkflow.SetBounds(12, 40, 456, 30);
            this.uxEntryId.SetBounds(110, 78, 277, 20);
            this.uxEntryId.TextChanged += (s, e) => { if (this.uxEntryId.Focused) this.entryServer = this.entryRepository = this.entryFullPath = null; };
            Button browse = new Button { Text = "Browse...", Left = 393, Top = 76, Width = 75 };
            browse.Click += (s, e) => this.BrowseForEntry();
            this.uxEntryPath.SetBounds(110, 102, 358, 18);
            this.uxEntryPath.AutoEllipsis = true;
            this.uxRunOnEachDocument.Text = "Run on each entry of the folder";
            this.uxRunOnEachDocument.SetBounds(110, 122, 358, 20);
            this.uxInitiatorName.SetBounds(110, 150, 358, 20);
            this.uxInitiatorSID.SetBounds(110, 176, 358, 20);
            this.uxParameters.SetBounds(12, 206, 456, 170);
            this.uxParameters.AllowUserToAddRows = false;
            this.uxParameters.AllowUserToDeleteRows = false;
            this.uxParameters.RowHeadersVisible = false;
            this.uxParameters.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.uxParameters.Columns.Add("Name", "Parameter");
            this.uxParameters.Columns.Add("Value", "Value");
            this.uxParameters.Columns[0].ReadOnly = true;
            this.uxDebugMode.Text = "Debug mode";
            this.uxDebugMode.SetBounds(12, 384, 200, 20);
            this.uxViewInstances.Text = "Show the instances started";
            this.uxViewInstances.SetBounds(220, 384, 248, 20);
            Button run = new Button { Text = "Run", Left = 231, Top = 435, Width = 75 };
            run.Click += (s, e) => this.Accept(true);
            Button save = new Button { Text = "Save", Left = 312, Top = 435, Width = 75 };
            save.Click += (s, e) => this.Accept(false);
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 393, Top = 435, Width = 75, DialogResult = DialogResult.Cancel };
            this.Controls.AddRange(new Control[]
            {
                new Label { Text = "Workflow:", Left = 12, Top = 15, Width = 95 }, this.uxWorkflow, this.uxCurrentWorkflow,
                new Label { Text = "Starting entry id:", Left = 12, Top = 81, Width = 95 }, this.uxEntryId, browse, this.uxEntryPath, this.uxRunOnEachDocument,
                new Label { Text = "Initiator:", Left = 12, Top = 153, Width = 95 }, this.uxInitiatorName,
                new Label { Text = "Initiator SID:", Left = 12, Top = 179, Width = 95 }, this.uxInitiatorSID,
                this.uxParameters, this.uxDebugMode, this.uxViewInstances, run, save, cancel
            });
            this.AcceptButton = run;
            this.CancelButton = cancel;
        }

        /// <summary>Asks for an entry of the profile's repository; the owner sets EntryId (0: none chosen).</summary>
        public event EventHandler<BrowseForEntryEventArgs> BrowseForEntryEvent;

        /// <summary>Asks for the connection profile of the starting entry's repository.</summary>
        public event EventHandler<NeedConnectionProfileEventArgs> NeedConnectionProfileEvent;

        /// <summary>Asks for the options saved for the workflow selected; handled, they fill the dialog.</summary>
        public event EventHandler<NeedWorkflowOptionsEventArgs> NeedWorkflowOptionsEvent;

        /// <summary>Asks about the workflow open in the designer, which the dialog tells of.</summary>
        public event EventHandler<GetCurrentworkflowInfoEventArgs> GetCurrentworkflowInfoEvent;

        /// <summary>The name of the workflow selected first: the one open in the designer, published or not.</summary>
        public string InitiallySelectedWorkflow { get; set; }

        /// <summary>The parameters of the workflow open in the designer with their design values.</summary>
        public List<InstanceParameter> InstanceParameters { get; set; }

        /// <summary>The server's id of the workflow selected; 0 for the open workflow when it is not published.</summary>
        public int SelectedWorkflowId { get; set; }

        /// <summary>The workflow server the dialog lists the workflows of (the designer's default connection).</summary>
        public WorkflowConnection Connection { get; private set; }

        public RunWorkflowOptions Options { get; private set; }

        /// <summary>Whether the dialog closed by Run (else by Save: the options only are kept).</summary>
        public bool RunClicked { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Connection = WorkflowConnection.CreateDefaultConnection();
            this.workflows.AddRange(this.Connection.Database.GetPublishedWorkflows().OrderBy(workflow => workflow.Name, StringComparer.CurrentCultureIgnoreCase));
            this.uxWorkflow.Items.AddRange(this.workflows.Select(workflow => (object)workflow.Name).ToArray());
            if (!string.IsNullOrEmpty(this.InitiallySelectedWorkflow) && !this.uxWorkflow.Items.Contains(this.InitiallySelectedWorkflow))
                this.uxWorkflow.Items.Insert(0, this.InitiallySelectedWorkflow);

            GetCurrentworkflowInfoEventArgs info = new GetCurrentworkflowInfoEventArgs();
            this.GetCurrentworkflowInfoEvent?.Invoke(this, info);
            if (info.CurrentWorkflowInfo != null)
                this.uxCurrentWorkflow.Text = !info.CurrentWorkflowInfo.HasBeenPublished ? string.Format("\"{0}\" is not published yet: running it publishes it first.", info.CurrentWorkflowInfo.WorkflowDisplayName)
                    : info.CurrentWorkflowInfo.HasBeenModified ? string.Format("\"{0}\" has changes that are not published: running it offers to publish them first.", info.CurrentWorkflowInfo.WorkflowDisplayName)
                    : string.Empty;

            if (!string.IsNullOrEmpty(this.InitiallySelectedWorkflow))
                this.uxWorkflow.SelectedItem = this.InitiallySelectedWorkflow;
            else if (this.uxWorkflow.Items.Count > 0)
                this.uxWorkflow.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Connection != null)
                this.Connection.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Shows the parameters of the workflow selected, then the options saved for it.</summary>
        private void OnWorkflowSelected()
        {
            string name = (string)this.uxWorkflow.SelectedItem;
            PublishedWorkflow published = this.workflows.Find(workflow => workflow.Name == name);
            this.SelectedWorkflowId = published == null ? 0 : published.Id;
            this.uxParameters.Rows.Clear();
            if (name == this.InitiallySelectedWorkflow && this.InstanceParameters != null)
                foreach (InstanceParameter parameter in this.InstanceParameters)
                    this.SetParameterRow(parameter);

            NeedWorkflowOptionsEventArgs args = new NeedWorkflowOptionsEventArgs(this.Connection.ServerId, this.SelectedWorkflowId.ToString());
            this.NeedWorkflowOptionsEvent?.Invoke(this, args);
            RunWorkflowOptions options = args.Handled && args.Options != null ? args.Options : new RunWorkflowOptions();
            this.uxEntryId.Text = options.StartingEntryId ?? string.Empty;
            this.entryServer = options.StartingEntryServerName;
            this.entryRepository = options.StartingEntryRepositoryName;
            this.entryFullPath = options.StartingEntryFullPath;
            this.entryGuid = options.StartingEntryGuid;
            this.uxEntryPath.Text = this.entryFullPath ?? string.Empty;
            this.uxRunOnEachDocument.Checked = options.RunOnEachDocument;
            this.uxInitiatorName.Text = options.InitiatorName ?? string.Empty;
            this.uxInitiatorSID.Text = options.InitiatorSID ?? string.Empty;
            this.uxDebugMode.Checked = options.DebugMode;
            this.uxViewInstances.Checked = options.ViewInstances;
            foreach (InstanceParameter parameter in options.Parameters)
                this.SetParameterRow(parameter);
        }

        private void SetParameterRow(InstanceParameter parameter)
        {
            DataGridViewRow row = this.uxParameters.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == parameter.TokenName);
            if (row == null)
                row = this.uxParameters.Rows[this.uxParameters.Rows.Add(parameter.TokenName, null)];
            string[] values = parameter.Value as string[];
            row.Cells[1].Value = values != null ? string.Join(ValueSeparator.ToString(), values) : Convert.ToString(parameter.Value);
            row.Tag = values != null;
        }

        /// <summary>Asks the owner for a profile (choosing one if need be), then for an entry of its repository.</summary>
        private void BrowseForEntry()
        {
            ConnectionProfile profile = this.AskForConnectionProfile(true);
            if (profile == null)
                return;
            BrowseForEntryEventArgs args = new BrowseForEntryEventArgs(profile);
            this.BrowseForEntryEvent?.Invoke(this, args);
            if (args.EntryId > 0)
                this.SetStartingEntry(profile, args.EntryId);
        }

        private ConnectionProfile AskForConnectionProfile(bool showProfileSelector)
        {
            NeedConnectionProfileEventArgs args = new NeedConnectionProfileEventArgs(showProfileSelector);
            this.NeedConnectionProfileEvent?.Invoke(this, args);
            if (!args.Handled && !string.IsNullOrEmpty(args.Error))
                RtlMessageBox.ShowError(this, args.Error, CommonWorkflowStrings.Error);
            return args.Handled ? args.ConnectionProfile : null;
        }

        /// <summary>Takes the entry's path and id from the profile's repository.</summary>
        private bool SetStartingEntry(ConnectionProfile profile, int entryId)
        {
            try
            {
                using (Obnevio.Connection.Lfso.LFConnection connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(profile.ToConnectionInfo()))
                {
                    Obnevio.Connection.Lfso.ILFEntry entry = connection.Repository.GetEntryById(entryId);
                    this.entryFullPath = entry.FullPath;
                    this.entryGuid = new Guid(entry.EntryGUID);
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
                return false;
            }
            this.entryServer = profile.Server;
            this.entryRepository = profile.Repository;
            this.uxEntryId.Text = entryId.ToString();
            this.uxEntryPath.Text = this.entryFullPath;
            return true;
        }

        private void Accept(bool run)
        {
            int entryId;
            // An id typed rather than browsed is looked up in the repository of the workflow's profile.
            if (int.TryParse(this.uxEntryId.Text, out entryId) && this.entryServer == null)
            {
                ConnectionProfile profile = this.AskForConnectionProfile(false);
                if (profile == null || !this.SetStartingEntry(profile, entryId))
                    return;
            }
            RunWorkflowOptions options = new RunWorkflowOptions();
            options.WorkflowName = (string)this.uxWorkflow.SelectedItem;
            options.StartingEntryId = this.uxEntryId.Text.Trim();
            options.StartingEntryFullPath = this.entryFullPath;
            options.StartingEntryGuid = this.entryGuid;
            options.StartingEntryServerName = this.entryServer;
            options.StartingEntryRepositoryName = this.entryRepository;
            options.RunOnEachDocument = this.uxRunOnEachDocument.Checked;
            options.InitiatorName = this.uxInitiatorName.Text;
            options.InitiatorSID = this.uxInitiatorSID.Text;
            options.DebugMode = this.uxDebugMode.Checked;
            options.ViewInstances = this.uxViewInstances.Checked;
            foreach (DataGridViewRow row in this.uxParameters.Rows)
            {
                string text = Convert.ToString(row.Cells[1].Value);
                object value = true.Equals(row.Tag) ? text.Split(new[] { ValueSeparator }, StringSplitOptions.RemoveEmptyEntries) : (object)text;
                options.Parameters.Add(new InstanceParameter((string)row.Cells[0].Value, value));
            }
            this.Options = options;
            this.RunClicked = run;
            this.DialogResult = DialogResult.OK;
        }

        public class BrowseForEntryEventArgs : EventArgs
        {
            public BrowseForEntryEventArgs(ConnectionProfile connectionProfile)
            {
                this.ConnectionProfile = connectionProfile;
            }

            public ConnectionProfile ConnectionProfile { get; private set; }

            public int EntryId { get; set; }
        }

        public class NeedConnectionProfileEventArgs : EventArgs
        {
            public NeedConnectionProfileEventArgs(bool showProfileSelector)
            {
                this.ShowProfileSelector = showProfileSelector;
            }

            /// <summary>Whether the owner may ask the user to choose among several profiles.</summary>
            public bool ShowProfileSelector { get; private set; }

            public bool Handled { get; set; }

            /// <summary>Why no profile can be had, when the owner knows.</summary>
            public string Error { get; set; }

            public ConnectionProfile ConnectionProfile { get; set; }
        }

        public class NeedWorkflowOptionsEventArgs : EventArgs
        {
            public NeedWorkflowOptionsEventArgs(string workflowServerId, string workflowId)
            {
                this.WorkflowServerId = workflowServerId;
                this.WorkflowId = workflowId;
            }

            public string WorkflowServerId { get; private set; }

            /// <summary>The server's id of the workflow; "0" when it is not published.</summary>
            public string WorkflowId { get; private set; }

            public bool Handled { get; set; }

            public RunWorkflowOptions Options { get; set; }
        }

        public class GetCurrentworkflowInfoEventArgs : EventArgs
        {
            /// <summary>Null when no workflow is open in the designer.</summary>
            public CurrentlyOpenWorkflowInfo CurrentWorkflowInfo { get; set; }
        }

        public class CurrentlyOpenWorkflowInfo
        {
            public bool HasBeenModified { get; set; }

            public bool HasBeenPublished { get; set; }

            public string WorkflowDisplayName { get; set; }
        }
    }
}
