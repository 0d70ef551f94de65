/*
 * Lets the user pick a records-management hold from the repository, listed by its reason. The
 * constructor opens a connection, reads the holds into a dictionary keyed by reason with the
 * expected end date as a short date string, fills the list box through the Holds setter, and then
 * preselects the hold whose reason matches the given name. OK stays disabled until a row is
 * selected, and double-clicking a selected row accepts it. The connection opened in the
 * constructor stays open until Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Records;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Dialog to select Freeze.
    /// </summary>
    public class HoldSelectionDialog : AbstractDialogForm
    {
        #region Member Variables

        private IConnectionProfile profile;
        /// <summary>
        /// Opened in the constructor and disposed in Dispose; GetHolds opens and closes a separate
        /// connection of its own.
        /// </summary>
        private LFConnection connection;
        /// <summary>
        /// Key is a hold's reason; value is its expected end date as a short date string.
        /// </summary>
        private Dictionary<string, string> holds = new Dictionary<string, string>();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HoldSelectionDialog"/> class.
        /// </summary>
        public HoldSelectionDialog(IConnectionProfile profile, string selectedHold)
        {
            this.profile = profile;
            OpenConnection(profile.ConnectionProfile);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Setting SelectedIndex below raises SelectedIndexChanged, which enables OK again when
            // a hold is preselected.
            OKButton.Enabled = false;
            // The Holds setter fills uxListBox, so it has to run before the preselection loop
            // below searches the list.
            Holds = GetHolds(profile.ConnectionProfile);
            uxListBox.DisplayMember = "Key"; //shows the Reason
            if (!String.IsNullOrEmpty(selectedHold))
            {
                for (int index = 0; index < uxListBox.Items.Count; index++)
                {
                    // Compares reasons case-sensitively using the current culture and takes the
                    // first match; with no match nothing is selected and OK stays disabled.
                    if (String.Compare(((KeyValuePair<string, string>)uxListBox.Items[index]).Key.ToString(), selectedHold) == 0)
                    {
                        uxListBox.SelectedIndex = index;
                        break;
                    }
                }
            }
            // With no holds, the label stays visible over the empty list box.
            if (uxListBox.Items.Count > 0)
                uxNoValueLabel.Visible = false;
        }

        public Dictionary<string, string> Holds
        {
            get { return holds; }
            set
            {
                // Assigning a new dictionary rebuilds the list box from it, so any earlier
                // selection is lost.
                holds = value;
                PopulateList();
            }
        } // Holds

        public KeyValuePair<string, string> SelectedItem
        {
            get
            {
                // An empty list returns a default pair whose Key and Value are both null.
                if (uxListBox.Items.Count == 0)
                {
                    return new KeyValuePair<string, string>();
                }
                KeyValuePair<string, string> selectedHold = (KeyValuePair<string, string>)uxListBox.SelectedItem;
                return selectedHold;
            } // get
        } // SelectedItem

        public void PopulateList()
        {
            this.uxListBox.Items.Clear();
            foreach (KeyValuePair<string, string> k in Holds)
            {
                this.uxListBox.Items.Add(k);
            }
        } // PopulateList()

        private void HandleItemAccept(object sender, EventArgs e)
        {
            // A double click closes the dialog with OK only when a row is actually selected;
            // otherwise the dialog stays open.
            if (uxListBox.Items.Count > 0 && uxListBox.SelectedItem != null)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            } // if
        } // HandleItemAccept()

        private void uxListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OKButton.Enabled = uxListBox.SelectedItems.Count > 0;
        } // uxListBox_SelectedIndexChanged()

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            // Keeps the empty-list label one pixel inside the list box on every side, so the list
            // box border stays visible around it.
            uxNoValueLabel.Location = new Point(uxListBox.Left + 1, uxListBox.Top + 1);
            uxNoValueLabel.Size = new Size(uxListBox.Width - 2, uxListBox.Height - 2);
        }

        private Dictionary<string, string> GetHolds(ConnectionProfile profile)
        {
            Dictionary<string, string> holds = new Dictionary<string, string>();
            // A null profile returns an empty dictionary without connecting.
            if (profile == null) return holds;
            ConnectionInfo connectionInfo = profile.ToConnectionInfo();
            using (LFConnection connection = LFConnection.OpenConnection(connectionInfo))
            {
                // Freeze enumeration needs the underlying Session, reached through the
                // connection's backing object.
                Session session = (Session)connection.Connection.BackingObject;
                try
                {
                    using (FreezeInfoReader freezeInfoReader = Freeze.EnumAll(session))
                    {
                        foreach (FreezeInfo freezeInfo in freezeInfoReader)
                        {
                            // A repeated Reason keeps the first hold listed with that reason.
                            if (!holds.ContainsKey(freezeInfo.Reason))
                                holds.Add(freezeInfo.Reason, freezeInfo.ExpectedEndDate.ToShortDateString());
                        }
                    }
                }
                catch (ObnevioRepositoryException) //Repository version is less than 9.0
                {
                    //It shouldn't go into this Catch block since the database version is checked before this.
                    throw WER.NewNotSupportedException(WorkflowMessages.RecordsManagementMethodsAreNotSupported);
                }
            }
            return holds;
        }

        private void OpenConnection(ConnectionProfile profile)
        {
            ConnectionInfo connectionInfo = profile.ToConnectionInfo();
            // OpenConnection fails in any background thread without a connection instance ID.
            if (System.Threading.Thread.CurrentThread.IsBackground || System.Threading.Thread.CurrentThread.IsThreadPoolThread)
            {
                // The presence of instance ID allows subsequent operations in the designer to use cache when possible without duplicate authentication.
                connectionInfo.SetInstanceId("{CD440D0A-C966-4B7B-9743-EAFF788CC900}");
            }
            // Kept in a field so Dispose can close it when the dialog goes away.
            connection = LFConnection.OpenConnection(connectionInfo);
        }

        private void CloseConnection()
        {
            connection.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Help registration is removed on every call, but components and the connection are
            // released only when disposing is true.
            Obnevio.Project.LfHelpProvider.UnregisterControl(this);
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (connection != null)
                {
                    CloseConnection();
                }
            } // if

            base.Dispose(disposing);
        } // Dispose()

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HoldSelectionDialog));
            this.OKButton = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxListBox = new System.Windows.Forms.ListBox();
            this.uxInstructionLabel = new System.Windows.Forms.Label();
            this.uxNoValueLabel = new System.Windows.Forms.Label();
            this.uxContainer = new System.Windows.Forms.Panel();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxListBox
            // 
            resources.ApplyResources(this.uxListBox, "uxListBox");
            this.uxListBox.FormattingEnabled = true;
            this.uxListBox.Name = "uxListBox";
            this.uxListBox.SelectedIndexChanged += new System.EventHandler(this.uxListBox_SelectedIndexChanged);
            this.uxListBox.DoubleClick += new System.EventHandler(this.HandleItemAccept);
            // 
            // uxInstructionLabel
            // 
            resources.ApplyResources(this.uxInstructionLabel, "uxInstructionLabel");
            this.uxInstructionLabel.Name = "uxInstructionLabel";
            // 
            // uxNoValueLabel
            // 
            resources.ApplyResources(this.uxNoValueLabel, "uxNoValueLabel");
            this.uxNoValueLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoValueLabel.Name = "uxNoValueLabel";
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.Controls.Add(this.uxNoValueLabel);
            this.uxContainer.Controls.Add(this.uxListBox);
            // 
            // HoldSelectionDialog
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.uxInstructionLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.uxContainer);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/Set-Records-Management-Properties";
            this.Name = "HoldSelectionDialog";
            this.uxContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private Button OKButton;
        private Button Cancel;
        private Button uxHelp;
        private ListBox uxListBox;
        private Label uxInstructionLabel;
        private Label uxNoValueLabel;
        private Panel uxContainer;

    }
}
