using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.Workflow.Objects.DirectoryServices;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Searches a trustee directory of the workflow server for users and groups: the text typed is
    /// looked up by display name ("*" for any text) and the user picks one of the results. A
    /// repository directory is searched through one of the connection profiles given to the dialog.
    /// </summary>
    public class WorkflowUserSearchDialog : Form
    {
        private readonly TextBox uxSearchValue = new TextBox { Dock = DockStyle.Fill };
        private readonly Button uxSearch = new Button { Text = CommonWorkflowStrings.Search, Dock = DockStyle.Right };
        private readonly ComboBox uxProfiles = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox uxProviders = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private readonly TextBox uxFolderPath = new TextBox { Dock = DockStyle.Fill };
        private readonly Button uxBrowse = new Button { Text = CommonWorkflowStrings.BrowseDDD, Dock = DockStyle.Right };
        private readonly LfListView uxResults = new LfListView { Dock = DockStyle.Fill, View = View.List, MultiSelect = false, FullRowSelect = true };
        private bool singleProfileMode = true;
        private Trustee preselected;

        public WorkflowUserSearchDialog()
        {
            Width = 420;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;
            var search = new Panel { Dock = DockStyle.Top, Height = 24 };
            search.Controls.Add(uxSearchValue);
            search.Controls.Add(uxSearch);
            var folder = new Panel { Dock = DockStyle.Top, Height = 24 };
            folder.Controls.Add(uxFolderPath);
            folder.Controls.Add(uxBrowse);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(uxResults);
            Controls.Add(search);
            Controls.Add(folder);
            Controls.Add(uxProfiles);
            Controls.Add(uxProviders);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            uxSearch.Click += (s, e) => RunSearch();
            uxBrowse.Click += (s, e) => FolderBrowse?.Invoke(this, EventArgs.Empty);
            uxProfiles.Visible = false;
            uxProviders.SelectedIndexChanged += (s, e) => SelectedProvider = (TrusteeDirectory)uxProviders.SelectedItem;
        }

        /// <summary>Raised when the user asks to pick a folder (the browse button); the handler sets <see cref="FolderPath"/>.</summary>
        public event EventHandler FolderBrowse;

        public TrusteeDirectory SelectedProvider { get; set; }

        /// <summary>Which kinds of trustees a search lists: users, groups, or both (also when browsing a group's tree).</summary>
        public enum SearchMode
        {
            Users,
            Groups,
            Both,
            Tree,
            /// <summary>Users of the workflow server's directories, which the user picks among (SetProviders).</summary>
            ObnevioUserSearch,
        }

        /// <summary>Which further properties of the trustees the dialog shows at first.</summary>
        public enum AdditionalPropertyTypes
        {
            None,
            UsersInGroup,
        }

        public AdditionalPropertyTypes ShowAdditionalProperties { get; set; }

        /// <summary>Whether the dialog opens showing the selected trustee where it stands.</summary>
        public bool ViewInPlace { get; set; }

        /// <summary>Whether the user can only look (no new search, no other profile).</summary>
        public bool ReadOnly
        {
            get { return !uxSearch.Enabled; }
            set { uxSearch.Enabled = !value; uxProfiles.Enabled = !value && AllowChangeConnectionProfile; }
        }

        public bool AllowChangeConnectionProfile
        {
            get { return uxProfiles.Enabled; }
            set { uxProfiles.Enabled = value; }
        }

        public SearchMode SearchModeSetting { get; set; }

        /// <summary>The text searched for when the dialog opens.</summary>
        public string SearchValue
        {
            get { return uxSearchValue.Text; }
            set { uxSearchValue.Text = value; }
        }

        /// <summary>Whether the user may pick another connection profile to search with.</summary>
        public bool AllowChanges
        {
            get { return uxProfiles.Enabled; }
            set { uxProfiles.Enabled = value; }
        }

        /// <summary>The user or group picked (at first, the one given, searched for by its name); null when none is.</summary>
        public Trustee SelectedUser
        {
            get { return uxResults.SelectedItems.Count == 0 ? preselected : ((TrusteeSearchResult)uxResults.SelectedItems[0].Tag).GetTrustee(); }
            set { preselected = value; SearchValue = value == null ? null : value.DisplayName; }
        }

        /// <summary>Whether the directory is searched with the one profile given (else the user picks among them).</summary>
        public bool SingleProfileMode
        {
            get { return singleProfileMode; }
            set { singleProfileMode = value; uxProfiles.Visible = !value && uxProfiles.Items.Count > 0; }
        }

        public ConnectionProfile SelectedProfile
        {
            get { return uxProfiles.SelectedItem as ConnectionProfile; }
            set
            {
                if (value != null && !uxProfiles.Items.Contains(value))
                    uxProfiles.Items.Add(value);
                uxProfiles.SelectedItem = value;
            }
        }

        public string FolderPath
        {
            get { return uxFolderPath.Text; }
            set { uxFolderPath.Text = value; }
        }

        /// <summary>The directories the user may search (a list to pick from when there are several).</summary>
        public void SetProviders(IEnumerable<TrusteeDirectory> providers)
        {
            uxProviders.Items.Clear();
            uxProviders.Items.AddRange(providers.Cast<object>().ToArray());
            uxProviders.Visible = uxProviders.Items.Count > 1;
        }

        /// <summary>Gives the dialog the connection profiles a directory can be searched with.</summary>
        public static void ProcessProfilesForSingleDirectoryConfiguration(WorkflowUserSearchDialog dialog, TrusteeDirectory directory, List<ConnectionProfile> profiles, ConnectionProfile selectedProfile)
        {
            dialog.uxProfiles.Items.Clear();
            dialog.uxProfiles.Items.AddRange(profiles.Cast<object>().ToArray());
            if (selectedProfile != null || profiles.Count > 0)
                dialog.uxProfiles.SelectedItem = selectedProfile ?? profiles[0];
            dialog.SelectedProvider = directory;
            dialog.SingleProfileMode = dialog.SingleProfileMode;
        }

        /// <summary>Gives the dialog the connection profile of the activity (when it has one) to search the directory with.</summary>
        public static void ProcessProfilesForSingleDirectoryConfiguration(WorkflowUserSearchDialog dialog, TrusteeDirectory directory, Obnevio.Workflow.ComponentModel.IActivityProxyEx activity)
        {
            Obnevio.Workflow.ComponentModel.IConnectionProfile source = activity as Obnevio.Workflow.ComponentModel.IConnectionProfile;
            List<ConnectionProfile> profiles = new List<ConnectionProfile>();
            if (source != null && source.ConnectionProfile != null)
                profiles.Add(source.ConnectionProfile);
            ProcessProfilesForSingleDirectoryConfiguration(dialog, directory, profiles, null);
        }

        /// <summary>Lets the user pick a folder of this machine as the dialog's folder.</summary>
        public static void DefaultFolderBrowserHandler(object sender, EventArgs e)
        {
            var dialog = (WorkflowUserSearchDialog)sender;
            using (var browser = new FolderBrowserDialog { SelectedPath = dialog.FolderPath })
            {
                if (browser.ShowDialog(dialog) == DialogResult.OK)
                    dialog.FolderPath = browser.SelectedPath;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Text = SelectedProvider == null ? string.Empty : SelectedProvider.DisplayName;
            if (uxProviders.Items.Contains(SelectedProvider))
                uxProviders.SelectedItem = SelectedProvider;
        }

        private void RunSearch()
        {
            uxResults.Items.Clear();
            if (SelectedProvider == null)
                return;
            try
            {
                TrusteeDirectoryProperties properties = SelectedProvider.Properties;
                TrusteeProperty[] required = new[] { properties.IdProperty, properties.AccountNameProperty, properties.EmailProperty, properties.FolderProperty }.Where(p => p != null).ToArray();
                foreach (TrusteeSearchResult found in SelectedProvider.Search(null, string.IsNullOrEmpty(uxSearchValue.Text) ? "*" : uxSearchValue.Text, required))
                {
                    bool isGroup = found.GetTrustee().IsGroup;
                    if ((SearchModeSetting != SearchMode.Users && SearchModeSetting != SearchMode.ObnevioUserSearch || !isGroup) && (SearchModeSetting != SearchMode.Groups || isGroup))
                        uxResults.Items.Add(new ListViewItem(found.ToString()) { Tag = found });
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }
    }

    /// <summary>Lets the user pick one of the users and groups that a name matched in several directories.</summary>
    public class WorkflowUserSelectionForm : Form
    {
        private readonly LfListView uxResults = new LfListView { Dock = DockStyle.Fill, View = View.Details, MultiSelect = false, FullRowSelect = true };

        public WorkflowUserSelectionForm()
        {
            Width = 420;
            Height = 300;
            StartPosition = FormStartPosition.CenterParent;
            uxResults.Columns.Add(CommonWorkflowStrings.Name, 200);
            uxResults.Columns.Add(CommonWorkflowStrings.TrusteeDirectory, 180);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(uxResults);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            uxResults.DoubleClick += (s, e) => { if (SelectedUser != null) DialogResult = DialogResult.OK; };
        }

        /// <summary>The user or group picked; null when none is.</summary>
        public TrusteeSearchResult SelectedUser
        {
            get { return uxResults.SelectedItems.Count == 0 ? null : (TrusteeSearchResult)uxResults.SelectedItems[0].Tag; }
        }

        /// <summary>Lists the matches, each with the directory it is in (the one whose qualified name starts its own).</summary>
        public void SetFormInformation(IEnumerable<TrusteeDirectory> directories, IEnumerable<TrusteeSearchResult> results)
        {
            uxResults.Items.Clear();
            foreach (TrusteeSearchResult found in results)
            {
                TrusteeDirectory directory = directories.FirstOrDefault(d => found.QualifiedName != null && found.QualifiedName.StartsWith(d.Properties.BackingObject.QualifiedName ?? "\0", StringComparison.OrdinalIgnoreCase));
                uxResults.Items.Add(new ListViewItem(new[] { found.ToString(), directory == null ? string.Empty : directory.DisplayName }) { Tag = found });
            }
            if (uxResults.Items.Count > 0)
                uxResults.Items[0].Selected = true;
        }
    }
}
