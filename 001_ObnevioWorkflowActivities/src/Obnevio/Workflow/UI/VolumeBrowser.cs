/*
 * Modal dialog that lists the writable volumes of a repository and returns the one the user picks.
 * On load or F5 it disables the list, shows a loading panel, and queues a thread-pool job that
 * opens a connection from Profile, reads the writable volumes and builds list items tagged with
 * VolumeInformation. The results, or any error, are marshalled back to the UI thread with Invoke.
 * Profile and any SelectVolume name must be set before the dialog loads, since the worker reads
 * them. OK is enabled only while an item is selected, and SelectedVolume reads the first selected
 * item's tag.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Obnevio.Workflow.UI
{
	/// <summary>
	/// Displays to the user a list of volumes in the repository, and allows the
	/// user to select a volume by name.
	/// </summary>
	public class VolumeBrowser : Form
	{
        #region fields
        /// <summary>
        /// Read on the worker thread during refresh, so it must be set before the dialog loads.
        /// </summary>
        private ConnectionProfile profile;
        /// <summary>
        /// Compared with == against each volume's name during refresh, so the case must match.
        /// </summary>
        private string volumeToSelect;
        private IContainer components;
        private ListView uxVolumes;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelp;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader4;
        private RtlPanel uxLoadingPanel;
        private PictureBox uxLoadingBar;
        private Label label1;
        /// <summary>
        /// Default topic, which callers replace through HelpTopic.
        /// </summary>
        private string helpTopic = "Target Volume";
        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="VolumeBrowser"/>.
        /// </summary>
		public VolumeBrowser()
		{
			InitializeComponent();

            uxLoadingBar.Image = WorkflowResources.CircularProgressAnimation;
		}

        /// <summary>
        /// Gets the selected volume, or null if none is selected.
        /// </summary>
		public VolumeInformation SelectedVolume 
		{
			get 
			{
				if (uxVolumes.SelectedItems.Count > 0)
				{
					// Items built by the refresh always carry a VolumeInformation tag.
					return uxVolumes.SelectedItems[0].Tag as VolumeInformation;
				}
				else
				{
					return null;
				}
			}
		}

        /// <summary>
        /// Gets or sets what help topic will be displayed for this dialog.
        /// </summary>
		public string HelpTopic
		{
			get { return helpTopic; }
			set { helpTopic = value; }
		}

        /// <summary>
        /// Gets or sets the connection used to query the volumes in the repository.
        /// </summary>
        public ConnectionProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Specifies a volume to select, or null if no volume should be selected. Must be set prior to showing the dialog.
        /// </summary>
        /// <param name="volumeName"></param>
        public void SelectVolume(string volumeName)
        {
            volumeToSelect = volumeName;
        }

		#region event handlers and helpers
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            RefreshVolumes();
		}

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // F5 queues a new refresh but still lets the base class handle the key.
            if (keyData == Keys.F5)
            {
                RefreshVolumes();
            }
            return base.ProcessDialogKey(keyData);
        }
        private void ShowError(Exception error)
        {
            // Runs on the UI thread through Invoke; hides the loading panel and re-enables the
            // list before the error dialog so the form is usable again.
            uxLoadingPanel.Visible = false;
            uxVolumes.Enabled = true;
            ShortErrorDialog.ShowDialog(error, this);
        }

        private void RefreshVolumes()
        {
            // The list stays disabled, with the loading panel shown, until UpdateVolumes or
            // ShowError runs on the UI thread.
            uxVolumes.Enabled = false;
            uxLoadingPanel.Visible = true;

            // Runs the object-parameter overload on a thread-pool thread so the connection work
            // does not block the form.
            ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshVolumes));
        }

        void UpdateVolumes(List<ListViewItem> items)
        {
            // remove the old items
            uxVolumes.Items.Clear();
            uxLoadingPanel.Visible = false;

            // add all the real items and reenable the control
            uxVolumes.Enabled = true;
            uxVolumes.Items.AddRange(items.ToArray());
            // Keeps a selection made for volumeToSelect; otherwise selects the first item, which
            // also enables OK through the selection handler. An empty list leaves OK as it was.
            if (items.Count > 0 && uxVolumes.SelectedItems.Count == 0)
            {
                uxVolumes.Items[0].Selected = true;
            }
        }

        private void RefreshVolumes(object state)
        {
            try
            {
                // call into BaseProject on the correct thread to initialize ActiveCultures
                BaseProject.SetActiveCulture(BaseProject.ActiveCultureName);

                List<ListViewItem> results = new List<ListViewItem>();
                // Profile must be non-null here; a failure anywhere in the try, including opening
                // the connection, is routed to ShowError.
                ConnectionInfo info = profile.ToConnectionInfo();
                info.SetInstanceId("{CD440D0A-C966-4B7B-9743-EAFF788CC900}");
                // The using block closes the connection before the UI is updated.
                using (LFConnection conn = LFConnection.OpenConnection(info))
                {
                    LFDatabase repo = conn.Repository;

                    // we don't want the entire control flashing back and forth to the old cursor
                    // so we update Cursor.Current instead of this.Cursor.
                    Cursor.Current = Cursors.WaitCursor;
                    LFCollection<LFVolume> volumes = repo.GetWritableVolumes();
                    foreach (LFVolume vol in volumes)
                    {
                        VolumeInformation info2 = new VolumeInformation(vol.Name, vol.ID);
                        ListViewItem item = new ListViewItem();
                        item.Tag = info2;
                        item.Text = info2.Name;
                        item.SubItems.Add(info2.Id.ToString());
                        results.Add(item);
                        if (info2.Name == volumeToSelect)
                        {
                            // Selecting the item before it is added to the list lets UpdateVolumes
                            // keep that selection.
                            item.Selected = true;
                        }
                    }
                }
                // Skips the UI update when the form was closed while the worker ran.
                if (!IsDisposed)
                {
                    this.Invoke(new Action<List<ListViewItem>>(UpdateVolumes), results);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (!IsDisposed && !Disposing)
                    {
                        // Invoke marshals the error to the UI thread; if the form is gone or
                        // Invoke itself fails, the original exception is logged instead.
                        this.Invoke(new Action<Exception>(ShowError), ex);
                    }
                }
                catch
                {
                    ExceptionHandler.DiagnosticException(ex);
                }
            }
        }

		private void HandleVolumeSelectionChanged(object sender, EventArgs e)
		{
			// OK is usable only while a volume is selected.
			uxOK.Enabled = uxVolumes.SelectedItems.Count > 0;
		}

		private void VolumeBrowser_Load(object sender, EventArgs e)
		{
			
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Marks F1 as handled and shows the topic before the base handler runs.
			hevent.Handled = true;
			ShowHelp(false);

			base.OnHelpRequested (hevent);
		}

		private void HandleHelpClicked(object sender, EventArgs e)
		{
			ShowHelp(true);
		}

		/// <summary>
		/// Displays the help window to the user.
		/// </summary>
		private void ShowHelp(bool fromButton)
		{
			// F1 and the Help button open the same HelpTopic; only the reported event source
			// differs.
			LfHelpProvider.ShowHelp(this, System.Windows.Forms.HelpNavigator.Topic, HelpTopic, true, fromButton ? HelpEventSource.PushButton : HelpEventSource.F1Key, null);
		}
		#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VolumeBrowser));
            this.uxVolumes = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelp = new Button();
            this.uxLoadingPanel = new RtlPanel();
            this.uxLoadingBar = new PictureBox();
            this.label1 = new Label();
            this.uxLoadingPanel.SuspendLayout();
            ((ISupportInitialize)(this.uxLoadingBar)).BeginInit();
            this.SuspendLayout();
            // 
            // uxVolumes
            // 
            resources.ApplyResources(this.uxVolumes, "uxVolumes");
            this.uxVolumes.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader4});
            this.uxVolumes.FullRowSelect = true;
            this.uxVolumes.HideSelection = false;
            this.uxVolumes.Name = "uxVolumes";
            this.uxVolumes.UseCompatibleStateImageBehavior = false;
            this.uxVolumes.View = View.Details;
            this.uxVolumes.SelectedIndexChanged += new EventHandler(this.HandleVolumeSelectionChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.HandleHelpClicked);
            // 
            // uxLoadingPanel
            // 
            resources.ApplyResources(this.uxLoadingPanel, "uxLoadingPanel");
            this.uxLoadingPanel.BackColor = SystemColors.Window;
            this.uxLoadingPanel.Controls.Add(this.uxLoadingBar);
            this.uxLoadingPanel.Controls.Add(this.label1);
            this.uxLoadingPanel.Name = "uxLoadingPanel";
            this.uxLoadingPanel.RightToLeftLayout = false;
            // 
            // uxLoadingBar
            // 
            resources.ApplyResources(this.uxLoadingBar, "uxLoadingBar");
            this.uxLoadingBar.Name = "uxLoadingBar";
            this.uxLoadingBar.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // VolumeBrowser
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxLoadingPanel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxVolumes);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VolumeBrowser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.VolumeBrowser_Load);
            this.uxLoadingPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.uxLoadingBar)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
	}
}
