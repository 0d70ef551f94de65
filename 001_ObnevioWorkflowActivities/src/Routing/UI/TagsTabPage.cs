/*
 * A WinForms tab page edits the tags an activity sets and removes, and fetches the repository's
 * available tags on a background worker. Assigning Context to an IActivityProxyEx instance starts
 * a load that uses the ConnectionProfile read from that context. Until a load succeeds, the
 * pending add and remove lists are kept in fields and returned by TagsToAdd and TagsToRemove.
 * After a successful load, the lists are pushed into the TagsControl, the fields are cleared, and
 * both properties read from the control. A failed load shows the error text in the control and in
 * a dialog.
 */
using Obnevio.Connection;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Routing.UI
{
    public class TagsTabPage : Obnevio.UI.RtlUserControl
    {
        #region Private Fields

        IList<TagValue> tagsToAdd = null; //save these for when tags are first loaded
        IList<TagValue> tagsToRemove = null;  //save these for when tags are first loaded

        private ITypeDescriptorContext context;
        /// <summary>
        /// Holds the worker started for the current context. Completion callbacks whose sender
        /// differs from this field are ignored.
        /// </summary>
        private BackgroundWorker tagLoader;
        private bool readOnly;
        /// <summary>
        /// Chooses where the add and remove lists live: false means in the two fields above, true
        /// means in uxTags. It becomes true only after a successful load and goes back to false
        /// when a new load starts.
        /// </summary>
        private bool tagsAreLoaded;

        private IContainer components;
        private PictureBox uxPageIcon;
        private CheckBox uxHideUnusedTags;
        private TagsControl uxTags;
        private Button uxClearAllTags;

        #endregion

        #region Public Methods

        public TagsTabPage()
        {
            InitializeComponent();

            // The icon is disposed once its 32x32 bitmap has been made. The bitmap stays on
            // uxPageIcon and is disposed in Dispose.
            using (Icon icon = new Icon(Resources.assignTag, 32, 32))
            {
                this.uxPageIcon.Image = icon.ToBitmap(); 
            }
        }

        #endregion

        #region Public Properties

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Obnevio.Connection.ConnectionProfile ConnectionProfile
        {
            get
            {
                // Yields null when there is no context or its instance lacks IConnectionProfile.
                // In that case the tag loader receives a null profile.
                if (context != null &&
                    context.Instance is IConnectionProfile)
                {
                    return (context.Instance as IConnectionProfile).ConnectionProfile;
                }
                else
                {
                    return null;
                }
            }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public IList<TagValue> TagsToAdd
        {
            get 
            {
                // Before loading this returns whatever InitializeTags or Context stored, which may
                // be null.
                if (tagsAreLoaded)
                    return this.uxTags.TagsToSet;
                else
                    return tagsToAdd;
            }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]

        public IList<TagValue> TagsToRemove
        {
            get 
            {
                if (tagsAreLoaded)
                    return this.uxTags.TagsToRemove;
                else
                    return tagsToRemove;
            }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public TagsControl TagsControl
        {
            get
            {
                return this.uxTags;
            }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                // Entering read-only also checks the hide box, so only set or removed tags remain
                // visible. Leaving read-only unchecks it. Either change fires
                // HandleHideUnusedTagsCheckedChanged.
                if (this.readOnly != value)
                {
                    this.readOnly  = value;
                    this.uxTags.ReadOnly = value;
                    this.uxClearAllTags.Enabled = !value;
                    this.uxHideUnusedTags.Checked = value;
                }
            }
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public ITypeDescriptorContext Context
        {
            get { return context; }
            set
            {
                if (this.context != value)
                {
                    this.context = value;
                    // Clearing the worker first means a load still running for the previous
                    // context is discarded when it completes, even if no new load starts here.
                    this.tagLoader = null;
                    if (this.context != null && 
                        context.Instance is IActivityProxyEx)
                    {
                        uxTags.NoTagsMessage = Resources.TagsControl_LoadingTags;
                        // If tags were already loaded, the user's current choices are copied back
                        // into the fields. The reload then reapplies them instead of losing them.
                        if (tagsAreLoaded)
                        {
                            this.tagsToAdd = this.uxTags.TagsToSet;
                            this.tagsToRemove = this.uxTags.TagsToRemove;
                        }
                        tagsAreLoaded = false;

                        //kick off the asynchronous tag loading
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += new DoWorkEventHandler(TagLoader_DoWork);
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TagLoader_RunWorkerCompleted);
                        this.tagLoader = bw;
                        // ConnectionProfile is read now, from the new context, and handed to the
                        // worker as its argument.
                        bw.RunWorkerAsync(this.ConnectionProfile);
                    }
                }
            }
        }

        /// <summary>
        /// This is to set the control's tags BEFORE the activity is added to the 
        /// designer's canvas.  It is used to preserve the tags consistency 
        /// when the TagsControl is moved from the customized ConfigureActivityForm
        /// to the TagsTabPage
        /// </summary>
        public void InitializeTags(List<TagValue> tagsToAdd, List<TagValue> tagsToRemove)
        {
            this.tagsToAdd = tagsToAdd;
            this.tagsToRemove = tagsToRemove;
        }

        #endregion

        #region Private Methods

        private void TagLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread, so the culture is set there. Any exception is stored
                // as the result rather than thrown, which lets the completion handler tell failure
                // apart from a tag list by type.
                Project.BaseProject.SetThreadCulture();
                e.Result = TagsEditControl.GetTags(e.Argument as ConnectionProfile);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        private void TagLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The page may have been closed, or Context reassigned, while the load ran. In either
            // case the result is dropped.
            if (!this.IsDisposed && sender == this.tagLoader)
            {
                if (e.Result is IEnumerable<TagInformation>)
                {
                    IEnumerable<TagInformation> tags = e.Result as IEnumerable<TagInformation>;

                    // Runs on the UI thread after the worker finishes. Only the load started for
                    // the current Context gets here, so context.Instance is the proxy it was started for.
                    this.uxTags.InitializeTags(tags, this.context.Instance as IActivityProxyEx, true);
                    // Restores the pending lists over the freshly initialized control. Either list
                    // may be null.
                    this.uxTags.TagsToSet = this.tagsToAdd;
                    this.uxTags.TagsToRemove = this.tagsToRemove;
                    this.uxTags.NoTagsMessage = Resources.NoTagsConfiguredForRepo;

                    tagsAreLoaded = true;
                    // The fields are cleared because the control now owns the lists.
                    this.tagsToAdd = null;
                    this.tagsToRemove = null;
                } 
                else if (e.Result is Exception)
                { 
                    // The control's empty-list message is replaced with the error text, so the
                    // error stays visible after the dialog closes.
                    uxTags.NoTagsMessage = String.Format(ActivityWarnings.NoTagsDueToError, (e.Result as Exception).Message);
                    Workflow.ShortErrorDialog.ShowDialog(e.Result as Exception, this);
                }
            }
        }

        private void HandleHideUnusedTagsCheckedChanged(object sender, EventArgs e)
        {
            // Hides every tag that is neither being set nor removed, leaving only the ones in use.
            this.uxTags.HideTagsThatAreNotSetOrRemoved = this.uxHideUnusedTags.Checked;
        }

        private void HandleClearAllTagsClick(object sender, EventArgs e)
        {
            // Assigning null to both lists clears every tag choice at once.
            this.uxTags.TagsToSet = null;
            this.uxTags.TagsToRemove = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Disposes the bitmap created in the constructor, which the designer's components
                // container does not own.
                if (uxPageIcon != null && uxPageIcon.Image != null)
                {
                    uxPageIcon.Image.Dispose();
                    uxPageIcon.Image = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Label uxPageCaption;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TagsTabPage));
            this.uxPageIcon = new PictureBox();
            this.uxHideUnusedTags = new CheckBox();
            this.uxTags = new TagsControl();
            this.uxClearAllTags = new Button();
            uxPageCaption = new Label();
            ((ISupportInitialize)this.uxPageIcon).BeginInit();
            this.SuspendLayout();
            // 
            // uxPageCaption
            // 
            resources.ApplyResources(uxPageCaption, "uxPageCaption");
            uxPageCaption.Name = "uxPageCaption";
            // 
            // uxPageIcon
            // 
            resources.ApplyResources(this.uxPageIcon, "uxPageIcon");
            this.uxPageIcon.Name = "uxPageIcon";
            this.uxPageIcon.TabStop = false;
            // 
            // uxHideUnusedTags
            // 
            resources.ApplyResources(this.uxHideUnusedTags, "uxHideUnusedTags");
            this.uxHideUnusedTags.AutoEllipsis = true;
            this.uxHideUnusedTags.Name = "uxHideUnusedTags";
            this.uxHideUnusedTags.UseVisualStyleBackColor = true;
            this.uxHideUnusedTags.CheckedChanged += new EventHandler(this.HandleHideUnusedTagsCheckedChanged);
            // 
            // uxTags
            // 
            resources.ApplyResources(this.uxTags, "uxTags");
            this.uxTags.EnableHotTracking = false;
            this.uxTags.HideTagsThatAreNotSetOrRemoved = false;
            ((Control)this.uxTags).Name = "uxTags";
            this.uxTags.NoTagsMessage = null;
            this.uxTags.ReadOnly = false;
            this.uxTags.RightToLeftLayout = false;
            // 
            // uxClearAllTags
            // 
            resources.ApplyResources(this.uxClearAllTags, "uxClearAllTags");
            this.uxClearAllTags.AutoEllipsis = true;
            this.uxClearAllTags.Name = "uxClearAllTags";
            this.uxClearAllTags.UseVisualStyleBackColor = true;
            this.uxClearAllTags.Click += new EventHandler(this.HandleClearAllTagsClick);
            // 
            // TagsTabPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxClearAllTags);
            this.Controls.Add(this.uxHideUnusedTags);
            this.Controls.Add(this.uxTags);
            this.Controls.Add(uxPageCaption);
            this.Controls.Add(this.uxPageIcon);
            this.Name = "TagsTabPage";
            ((ISupportInitialize)this.uxPageIcon).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
