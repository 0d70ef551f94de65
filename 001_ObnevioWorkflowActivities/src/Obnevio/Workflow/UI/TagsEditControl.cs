using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Project;
using Obnevio.Workflow;

namespace Obnevio.Workflow.UI
{
    public class TagsEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagsEditControl"/> class.
        /// </summary>
        public TagsEditControl()
        {
            InitializeComponent();

            this.uxTags.StandardEnterKeyBehavior = false;
            this.uxTags.EnterKeyPressed += new EventHandler(HandleTagsEnterKeyPressed);
            this.uxTags.UseNarrowMode = true;
        }

        /// <summary>
        /// Returns tags data from server.
        /// </summary>
        /// <param name="profile">The connection profile to use to retrieve tags.</param>
        /// <returns>An enumeration of tag informations.</returns>
        public static IEnumerable<TagInformation> GetTags(ConnectionProfile profile)
        {
            var tags = new List<TagInformation>();
            if (profile == null)
                return tags;

            ConnectionInfo conn = profile.ToConnectionInfo();
            // Connections made from background or thread-pool threads get a fixed instance id, so
            // they are kept separate from connections made on the UI thread.
            if (System.Threading.Thread.CurrentThread.IsBackground ||
                System.Threading.Thread.CurrentThread.IsThreadPoolThread)
                conn.SetInstanceId("{CD440D0A-C966-4B7B-9743-EAFF788CC900}");

            // The connection is opened and disposed on every call, so each call goes to the
            // server. ShowTagsDialog calls this on the UI thread, under a wait cursor.
            using (Obnevio.Connection.Lfso.LFConnection lfconn
                = Obnevio.Connection.Lfso.LFConnection.OpenConnection(conn, conn.Version))
            {
                Obnevio.Connection.Lfso.LFCollection<Obnevio.Connection.Lfso.LFTag> tempTags
                    = lfconn.Repository.Connection.GetAuthorizedTags();

                foreach (Obnevio.Connection.Lfso.LFTag lfTag in tempTags)
                {
                    // Tags from the server carry no id or extra text here. The -1 and the empty
                    // string are the values passed for those positions.
                    TagInformation tagInformation = new TagInformation(lfTag.Name, -1, string.Empty);
                    tagInformation.IsSecure = lfTag.IsSecure;
                    tagInformation.Description = lfTag.Description;
                    tags.Add(tagInformation);
                }
            }

            return tags;
        }

        /// <summary>
        /// Work on the property content with a large control that has more space.
        /// </summary>
        public override void EditProperty()
        {
            this.ShowTagsDialog();
        }

        /// <summary>
        /// Update the property value - typically this opens a dialog to allow the user to edit the value.
        /// </summary>
        public override void EditValue()
        {
            // The first Enter only focuses the tag list. A second Enter, once it has focus, opens
            // the dialog and then moves to the next property.
            if (this.uxTags.ContainsFocus)
            {
                this.ShowTagsDialog();
                this.SelectNextProperty();
            }
            else
            {
                this.uxTags.Focus();
            }
        }

        /// <summary>
        /// Load the property value.
        /// </summary>
        public override void Load()
        {
            var options = this.Value as AssignTagOptions;
            if (options != null)
            {
                this.uxTags.InitializeTags(options.SetTagData, options.RemoveTagData);
            }
            else
            {
                // With no AssignTagOptions value, the control is reset to empty lists, so tags
                // from a previous instance do not remain.
                this.uxTags.InitializeTags(null, Context.Instance as IActivityProxyEx, false);
                this.uxTags.TagsToSet = null;
                this.uxTags.TagsToRemove = null;
            }
        }

        /// <summary>
        /// Update the property value after user is one with the editor.
        /// </summary>
        public override void Save()
        {
            var options = new AssignTagOptions();
            // Both lists are copied, so the stored options do not share list instances with the
            // control.
            options.SetTagData = new List<TagValue>(this.uxTags.TagsToSet);
            options.RemoveTagData = new List<TagValue>(this.uxTags.TagsToRemove);
            this.Value = options;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // The display is reloaded on every value change, including changes made by
            // ShowTagsDialog and Save.
            Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxTags.EnableHotTracking = !this.ReadOnly;
            uxTags.Cursor = this.ReadOnly ? Cursors.Default : Cursors.Hand;
            uxTags.NoTagsMessage = this.ReadOnly ?
                Obnevio.Workflow.Resources.AssignTags_NoTagsConfiguredReadOnly
                : Obnevio.Workflow.Resources.AssignTags_NoTagsConfigured;
        }

        /// <summary>
        /// Handles the activated event.
        /// </summary>
        /// <param name="sender">The Object sender.</param>
        /// <param name="e">Event parameters.</param>
        private void HandleTagsActivated(object sender, EventArgs e)
        {
            this.ShowTagsDialog();
        }

        /// <summary>
        /// Handles the enter key pressed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleTagsEnterKeyPressed(object sender, EventArgs e)
        {
            this.SelectNextProperty();
        }

        /// <summary>
        /// Displays the tags dialog.
        /// </summary>
        private void ShowTagsDialog()
        {
            if (this.ReadOnly)
                return;

            try
            {
                // Without a connection profile, no tags can be loaded, so the dialog is not shown
                // and nothing happens.
                IConnectionProfile connProfile = Context == null ? null : Context.Instance as IConnectionProfile;
                if (connProfile != null)
                {
                    IEnumerable<TagInformation> tags = null;
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        // get tags from server
                        tags = GetTags(connProfile.ConnectionProfile);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }

                    using (TagActivityDialog dlg = new TagActivityDialog(tags, Context.Instance as IActivityProxyEx))
                    {
                        dlg.TagsToAdded = uxTags.TagsToSet;
                        dlg.TagsToRemove = uxTags.TagsToRemove;
                        dlg.NoTagsMessage = Obnevio.Workflow.Resources.NoTagsConfiguredForRepo;

                        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            List<TagValue> newSetTags = new List<TagValue>(dlg.TagsToAdded);
                            List<TagValue> newRemoveTags = new List<TagValue>(dlg.TagsToRemove);
                            // Don't do anything if not different.
                            if (!newSetTags.HasSameContents(this.uxTags.TagsToSet, false)
                                || !newRemoveTags.HasSameContents(this.uxTags.TagsToRemove, false))
                            {
                                AssignTagOptions options = new AssignTagOptions();
                                options.SetTagData = newSetTags;
                                options.RemoveTagData = newRemoveTags;
                                this.Value = options;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        #region Designer Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TagsControl uxTags;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagsEditControl));
            this.uxTags = new Obnevio.Workflow.Activities.AssignTag.TagsControl();
            this.SuspendLayout();
            // 
            // uxTags
            // 
            resources.ApplyResources(this.uxTags, "uxTags");
            this.uxTags.EnableHotTracking = true;
            this.uxTags.HideTagsThatAreNotSetOrRemoved = false;
            this.uxTags.Name = "uxTags";
            this.uxTags.ReadOnly = true;
            this.uxTags.Activated += new System.EventHandler(this.HandleTagsActivated);
            // 
            // TagsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxTags);
            this.Name = "TagsEditControl";
            this.ResumeLayout(false);

        }

        #endregion Designer Code

    }
}
