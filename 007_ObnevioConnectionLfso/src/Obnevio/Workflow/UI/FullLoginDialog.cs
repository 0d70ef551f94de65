/*
 * A Windows Forms dialog that collects a server, repository and either Windows or Obnevio
 * credentials, and turns the current control values into a ConnectionProfile on demand. The
 * constructor starts a background worker that reads cached server names while the server list
 * shows a loading placeholder; when it finishes, the real names replace the placeholder. Picking a
 * server, or focusing an empty repository list, fills the repository list synchronously. Every
 * text edit recomputes whether OK is enabled. Clicking OK raises CheckProfile, whose handlers can
 * veto the close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Properties;
using Obnevio.Project;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    using Resources = Obnevio.Connection.Properties.Resources;

    /// <summary>
    /// Dialog that can be used to get a user's full Obnevio Server connection information.
    /// </summary>
    public class FullLoginDialog : AbstractDialogForm
    {
        #region Private Members

        /// <summary>
        /// Server text that last triggered a repository reload, so choosing the same server again
        /// does not query again.
        /// </summary>
        private string lastSelectedServer;
        /// <summary>
        /// Loads server names off the UI thread; Dispose detaches its handlers and sets it to null.
        /// </summary>
        private BackgroundWorker loadServersWorker;

        #endregion

        /// <summary>
        /// Construct a new FullLoginDialog object
        /// </summary>
        public FullLoginDialog()
        {
            //
            // UI initialization
            //
            this.InitializeComponent();

            // Default ComboBoxes
            uxServer.Items.Add(Resources.LoadingServers);

            // Attach Custom Event Handlers
            uxRepository.GotFocus += uxRepository_GotFocus;
            
            // Load Server names
            this.loadServersWorker = new BackgroundWorker();
            // DoWork only sets e.Result; the completed handler, marshalled back to the thread that
            // started the worker, is the only code that touches controls.
            this.loadServersWorker.DoWork += this.LoadServersWorker_DoWork;
            this.loadServersWorker.RunWorkerCompleted += this.LoadServersWorker_RunWorkerCompleted;
            // Started during construction, so the load may finish before the dialog is shown or
            // after it is closed; the completed handler checks for this.
            this.loadServersWorker.RunWorkerAsync();

            this.HelpTopic = "Obnevio Live Event Viewer";
            // Keeps the client area fitted to the auto-sizing container as its height changes.
            uxContainer.HeightChanged += this.uxContainer_HeightChanged;
            // Starts with no instructions; uxInstructions_TextChanged hides the label whenever its
            // text is empty.
            uxInstructions.Text = string.Empty;
        }

        #region Public Events

        /// <summary>
        /// This event is raised when the user hits OK to validate the connection.
        /// </summary>
        public event CancelEventHandler CheckProfile;
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the connection profile for the information that the user has entered.
        /// </summary>
        public ConnectionProfile Profile
        {
            get
            {
                // A new profile is built on every read. User name and password are passed even
                // when Windows authentication is checked, together with that flag.
                return new ConnectionProfile(string.Empty, uxServer.Text, uxRepository.Text, uxUserName.Text, new SecureString(uxUserPassword.Text), uxWindowsAuthentication.Checked);
            }
        }

        /// <summary>
        /// Get/Set the Instruction text
        /// </summary>
        public string Instructions
        {
            get { return this.uxInstructions.Text; }
            set { this.uxInstructions.Text = value; }
        }

        /// <summary>
        /// Sets the user name and password.
        /// </summary>
        /// <param name="user">Name of the user.</param>
        /// <param name="password">The password.</param>
        public void SetUserAndPassword(string user, string password)
        {
            // A null, empty or whitespace user selects Windows authentication and leaves the name
            // and password boxes untouched. For example, "  " gives Windows authentication.
            this.uxWindowsAuthentication.Checked = string.IsNullOrWhiteSpace(user);
            if (!this.uxWindowsAuthentication.Checked)
            {
                // Unchecking one radio button in code does not check the other, so Obnevio
                // authentication is checked explicitly.
                this.uxObnevioAuthentication.Checked = true;
                this.uxUserName.Text = user;
                this.uxUserPassword.Text = password;
            }
        }

        /// <summary>
        /// Sets the server and repository.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="repository">The repository.</param>
        public void SetServerAndRepository(string server, string repository)
        {
            // Both lists are locked so the caller's server and repository cannot be changed, then
            // the given values are selected.
            this.uxServer.Enabled = false;
            this.uxRepository.Enabled = false;

            this.uxServer.SelectItem(server, true);
            this.uxRepository.SelectItem(repository, true);
        }

        #endregion

        #region Event Handlers

        private void LoadServersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Any failure is stored as the result instead of thrown. The completed handler
                // ignores it, so the loading placeholder stays.
                e.Result = ObnevioObjectsCollection.CachedServers.ToArray();
            }
            catch (Exception exception)
            {
                e.Result = exception;
            }
        }

        private void LoadServersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker can outlive the window; touching a disposed form or one with no handle
            // would throw.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                // Window has been closed, don't try to access it.
                return;
            }

            // An Exception result fails the cast and yields null, so nothing is changed.
            var names = e.Result as string[];
            if (names != null)
            {
                // Clearing first removes the loading placeholder before the real names are added.
                this.uxServer.Items.Clear();
                this.uxServer.Items.AddRange(names);
                this.uxServer.AutoCompleteSource = AutoCompleteSource.ListItems;
                this.uxServer.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            }
        }

        private void HandleOKClicked(object sender, System.EventArgs e)
        {
            // Cancel starts false; any CheckProfile handler sets it to true to reject the entered
            // profile.
            CancelEventArgs ce = new CancelEventArgs(false);
            if (CheckProfile != null)
            {
                CheckProfile(this, ce);
            }
            if (ce.Cancel)
            {
                // uxOK carries DialogResult.OK and would close the dialog; None keeps it open so
                // the user can correct the input.
                DialogResult = DialogResult.None;
            }
        }

        private void HandleWindowsAuthenticationChecked(object sender, System.EventArgs e)
        {
            this.UpdateState();
        }

        private void HandleLFAuthenticationChecked(object sender, System.EventArgs e)
        {
            this.UpdateState();
        }

        private void UpdateState()
        {
            // The name and password boxes are editable only under Obnevio authentication. Both
            // radio handlers route here because each radio raises CheckedChanged when toggled.
            uxUserName.Enabled = uxObnevioAuthentication.Checked;
            uxUserPassword.Enabled = uxObnevioAuthentication.Checked;

            this.UpdateOKButtonState();
        }

        private void UpdateOKButtonState()
        {
            // Server and repository text must both be non-empty. Obnevio authentication also needs
            // a user name, but the password may be empty. For example, server "srv" with an empty
            // repository leaves OK disabled.
            bool haveServerInfo = !string.IsNullOrEmpty(uxServer.Text) && !string.IsNullOrEmpty(uxRepository.Text);
            if (uxWindowsAuthentication.Checked)
            {
                uxOK.Enabled = haveServerInfo;
            }
            else
            {
                uxOK.Enabled = haveServerInfo && !string.IsNullOrEmpty(uxUserName.Text);
            }
        }

        private void uxInstructions_TextChanged(object sender, EventArgs e)
        {
            this.uxInstructions.Visible = !string.IsNullOrEmpty(this.uxInstructions.Text);
        }

        private void uxContainer_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // The height is the container bottom, plus its bottom margin, the OK button's top
            // margin and height, and 12 pixels of padding. For example, 200 + 3 + 3 + 23 + 12 =
            // 241.
            this.ClientSize = new Size(this.Width, this.uxContainer.Bottom + this.uxContainer.Margin.Bottom + this.uxOK.Margin.Top + this.uxOK.Height + 12);
        }

        private void uxServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            string server = uxServer.Text;

            // No new server change, exit.
            if (string.IsNullOrWhiteSpace(server) || server == this.lastSelectedServer)
            return;

            // The placeholder is not a real server. Clearing the selection stops it from
            // triggering a repository query, and lastSelectedServer is left unchanged.
            if (server == Resources.LoadingServers)
            {
                uxServer.SelectedItem = null;
                return;
            }

            this.lastSelectedServer = server;
            this.UpdateRepositoryList();
        }

        private void uxRepository_GotFocus(object sender, EventArgs e)
        {
            // Update the Repository list box
            if (uxRepository.Items.Count == 0)
            {
                // An empty list here means no load has run for the current server text yet.
                // Editing the server text clears the list, for example when a name is typed
                // instead of selected.
                this.UpdateRepositoryList();
            }
        }

        private void UpdateRepositoryList()
        {
            // Cleared first so that an empty server or a failed query leaves no stale repositories
            // behind.
            uxRepository.Items.Clear();
            if (string.IsNullOrWhiteSpace(uxServer.Text))
            {
                return;
            }

            try
            {
                // The query runs synchronously on the UI thread. The wait cursor is restored in
                // finally, even on failure.
                Cursor = Cursors.WaitCursor;
                string server = uxServer.Text.Trim();
                string[] repositories = ObnevioObjectsCollection.GetServerRepositories(server).ToArray();
                if (repositories != null && repositories.Length > 0)
                {
                    uxRepository.Items.AddRange(repositories);
                    uxRepository.AutoCompleteSource = AutoCompleteSource.ListItems;
                    uxRepository.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                }
                else
                {
                    // A placeholder shows the empty result; uxRepository_SelectedIndexChanged does
                    // not let it stay selected.
                    uxRepository.Items.Add(Resources.NoRepositoriesFound);
                }
            }
            catch (Exception ex)
            {
                // A failure is reported in a message box and the repository list stays empty.
                BaseProject.ShowErrorMessage(WER.NewException(WFErr.LFServerConnectionError, ex.Message));
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void uxRepository_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (uxRepository.Text == Resources.NoRepositoriesFound)
            {
                uxRepository.SelectedItem = null;
            }
        }

        private void uxServer_TextChanged(object sender, EventArgs e)
        {
            // The repositories belonged to the previous server text, so any edit drops them; the
            // next focus reloads them.
            uxRepository.Items.Clear();
            this.UpdateOKButtonState();
        }

        private void uxRepository_TextChanged(object sender, EventArgs e)
        {
            this.UpdateOKButtonState();
        }

        private void uxUserName_TextChanged(object sender, EventArgs e)
        {
            this.UpdateOKButtonState();
        }

        private void uxUserPassword_TextChanged(object sender, EventArgs e)
        {
            this.UpdateOKButtonState();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when disposing is true, while the worker is
            // released on both paths.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (this.loadServersWorker != null)
            {
                // Detaching first ensures a worker that finishes late cannot call back into this
                // form.
                this.loadServersWorker.DoWork -= this.LoadServersWorker_DoWork;
                this.loadServersWorker.RunWorkerCompleted -= this.LoadServersWorker_RunWorkerCompleted;
                this.loadServersWorker.Dispose();
                this.loadServersWorker = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private IContainer components = null;
        private ComboBoxEx uxServer;
        private ComboBoxEx uxRepository;
        private Label uxRepositoryLabel;
        private RadioButton uxObnevioAuthentication;
        private RadioButton uxWindowsAuthentication;
        private LfTextBox uxUserName;
        private LfTextBox uxUserPassword;
        private Label uxUserPasswordLabel;
        private Label uxUserNameLabel;
        private Button uxHelp;
        private Button uxCancel;
        private Button uxOK;
        private FlowPanelWithLabels uxServerFlowPanel;
        private FlowPanelWithLabels uxUsrPassFlowPanel;
        private Label uxServerLabel;
        private AutoSizingLabel uxInstructions;
        private FlowPanel uxContainer;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FullLoginDialog));
            this.uxServer = new ComboBoxEx();
            this.uxRepository = new ComboBoxEx();
            this.uxRepositoryLabel = new Label();
            this.uxObnevioAuthentication = new RadioButton();
            this.uxWindowsAuthentication = new RadioButton();
            this.uxUsrPassFlowPanel = new FlowPanelWithLabels();
            this.uxUserName = new LfTextBox();
            this.uxUserPassword = new LfTextBox();
            this.uxUserNameLabel = new Label();
            this.uxUserPasswordLabel = new Label();
            this.uxHelp = new Button();
            this.uxCancel = new Button();
            this.uxOK = new Button();
            this.uxServerFlowPanel = new FlowPanelWithLabels();
            this.uxServerLabel = new Label();
            this.uxInstructions = new AutoSizingLabel();
            this.uxContainer = new FlowPanel();
            this.uxUsrPassFlowPanel.SuspendLayout();
            this.uxServerFlowPanel.SuspendLayout();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxServer
            // 
            resources.ApplyResources(this.uxServer, "uxServer");
            this.uxServer.FormattingEnabled = true;
            this.uxServer.InstructionTextColor = SystemColors.GrayText;
            this.uxServer.IsDataLoaded = false;
            this.uxServer.Name = "uxServer";
            this.uxServer.UserDelayLoadData = null;
            this.uxServer.SelectedIndexChanged += this.uxServer_SelectedIndexChanged;
            this.uxServer.TextChanged += this.uxServer_TextChanged;
            // 
            // uxRepository
            // 
            resources.ApplyResources(this.uxRepository, "uxRepository");
            this.uxRepository.FormattingEnabled = true;
            this.uxRepository.InstructionTextColor = SystemColors.GrayText;
            this.uxRepository.IsDataLoaded = false;
            this.uxRepository.Name = "uxRepository";
            this.uxRepository.UserDelayLoadData = null;
            this.uxRepository.SelectedIndexChanged += this.uxRepository_SelectedIndexChanged;
            this.uxRepository.TextChanged += this.uxRepository_TextChanged;
            // 
            // uxRepositoryLabel
            // 
            resources.ApplyResources(this.uxRepositoryLabel, "uxRepositoryLabel");
            this.uxRepositoryLabel.Name = "uxRepositoryLabel";
            // 
            // uxObnevioAuthentication
            // 
            resources.ApplyResources(this.uxObnevioAuthentication, "uxObnevioAuthentication");
            this.uxObnevioAuthentication.Name = "uxObnevioAuthentication";
            this.uxObnevioAuthentication.UseVisualStyleBackColor = true;
            this.uxObnevioAuthentication.CheckedChanged += this.HandleLFAuthenticationChecked;
            // 
            // uxWindowsAuthentication
            // 
            resources.ApplyResources(this.uxWindowsAuthentication, "uxWindowsAuthentication");
            this.uxWindowsAuthentication.Checked = true;
            this.uxWindowsAuthentication.Name = "uxWindowsAuthentication";
            this.uxWindowsAuthentication.TabStop = true;
            this.uxWindowsAuthentication.UseVisualStyleBackColor = true;
            this.uxWindowsAuthentication.CheckedChanged += this.HandleWindowsAuthenticationChecked;
            // 
            // uxUsrPassFlowPanel
            // 
            resources.ApplyResources(this.uxUsrPassFlowPanel, "uxUsrPassFlowPanel");
            this.uxUsrPassFlowPanel.Control1 = this.uxUserName;
            this.uxUsrPassFlowPanel.Control2 = this.uxUserPassword;
            this.uxUsrPassFlowPanel.Controls.Add(this.uxUserName);
            this.uxUsrPassFlowPanel.Controls.Add(this.uxUserPassword);
            this.uxUsrPassFlowPanel.Controls.Add(this.uxUserNameLabel);
            this.uxUsrPassFlowPanel.Controls.Add(this.uxUserPasswordLabel);
            this.uxUsrPassFlowPanel.Label1 = this.uxUserNameLabel;
            this.uxUsrPassFlowPanel.Label2 = this.uxUserPasswordLabel;
            this.uxUsrPassFlowPanel.MinimumControlWidth = 0;
            this.uxUsrPassFlowPanel.Name = "uxUsrPassFlowPanel";
            // 
            // uxUserName
            // 
            resources.ApplyResources(this.uxUserName, "uxUserName");
            this.uxUserName.Name = "uxUserName";
            this.uxUserName.UseInternalContextMenu = true;
            this.uxUserName.TextChanged += this.uxUserName_TextChanged;
            // 
            // uxUserPassword
            // 
            resources.ApplyResources(this.uxUserPassword, "uxUserPassword");
            this.uxUserPassword.Name = "uxUserPassword";
            this.uxUserPassword.UseInternalContextMenu = true;
            this.uxUserPassword.TextChanged += this.uxUserPassword_TextChanged;
            // 
            // uxUserNameLabel
            // 
            resources.ApplyResources(this.uxUserNameLabel, "uxUserNameLabel");
            this.uxUserNameLabel.Name = "uxUserNameLabel";
            // 
            // uxUserPasswordLabel
            // 
            resources.ApplyResources(this.uxUserPasswordLabel, "uxUserPasswordLabel");
            this.uxUserPasswordLabel.Name = "uxUserPasswordLabel";
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += this.HandleOKClicked;
            // 
            // uxServerFlowPanel
            // 
            resources.ApplyResources(this.uxServerFlowPanel, "uxServerFlowPanel");
            this.uxServerFlowPanel.Control1 = this.uxServer;
            this.uxServerFlowPanel.Control2 = this.uxRepository;
            this.uxServerFlowPanel.Controls.Add(this.uxRepository);
            this.uxServerFlowPanel.Controls.Add(this.uxServer);
            this.uxServerFlowPanel.Controls.Add(this.uxServerLabel);
            this.uxServerFlowPanel.Controls.Add(this.uxRepositoryLabel);
            this.uxServerFlowPanel.Label1 = this.uxServerLabel;
            this.uxServerFlowPanel.Label2 = this.uxRepositoryLabel;
            this.uxServerFlowPanel.MinimumControlWidth = 0;
            this.uxServerFlowPanel.Name = "uxServerFlowPanel";
            // 
            // uxServerLabel
            // 
            resources.ApplyResources(this.uxServerLabel, "uxServerLabel");
            this.uxServerLabel.Name = "uxServerLabel";
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.MaximumHeight = 0;
            this.uxInstructions.Name = "uxInstructions";
            this.uxInstructions.TextChanged += this.uxInstructions_TextChanged;
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.ArrangeByTabOrder = true;
            this.uxContainer.AutoSizeHeight = true;
            this.uxContainer.Controls.Add(this.uxObnevioAuthentication);
            this.uxContainer.Controls.Add(this.uxInstructions);
            this.uxContainer.Controls.Add(this.uxWindowsAuthentication);
            this.uxContainer.Controls.Add(this.uxUsrPassFlowPanel);
            this.uxContainer.Controls.Add(this.uxServerFlowPanel);
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.Orientation = Orientation.Vertical;
            // 
            // FullLoginDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxContainer);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = this.uxHelp;
            this.Name = "FullLoginDialog";
            this.uxUsrPassFlowPanel.ResumeLayout(false);
            this.uxUsrPassFlowPanel.PerformLayout();
            this.uxServerFlowPanel.ResumeLayout(false);
            this.uxServerFlowPanel.PerformLayout();
            this.uxContainer.ResumeLayout(false);
            this.uxContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
