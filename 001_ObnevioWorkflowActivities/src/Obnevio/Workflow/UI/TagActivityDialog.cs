/*
 * Provides a modal dialog for choosing tags to set and tags to remove on an activity. The
 * constructor gives the embedded tags control the available tags and the activity proxy. The three
 * properties pass straight through to that control, so callers fill them after construction and
 * read them back once the dialog closes with OK. The read-only state is copied onto the control
 * and the Clear All button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    public class TagActivityDialog : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagActivityDialog"/> class.
        /// </summary>
        /// <param name="tags">The tag to set and remove.</param>
        /// <param name="proxy">The activity proxy.</param>
        public TagActivityDialog(IEnumerable<TagInformation> tags, IActivityProxyEx proxy)
        {
            InitializeComponent();

            // This must follow InitializeComponent, because uxTags is created there and is null
            // until then.
            uxTags.InitializeTags(tags, proxy, true);
            // Runs after InitializeComponent, so this topic replaces the one the designer code
            // assigns.
            this.HelpTopic = "Assign and Remove Tags";
        }

        /// <summary>
        /// Initial value for tags to set.
        /// </summary>
        public IList<TagValue> TagsToAdded
        {
            set { uxTags.TagsToSet = value; }
            get { return uxTags.TagsToSet; }
        }

        /// <summary>
        /// Initial value for tags to remove.
        /// </summary>
        public IList<TagValue> TagsToRemove
        {
            set { uxTags.TagsToRemove = value; }
            get { return uxTags.TagsToRemove; }
        }

        /// <summary>
        /// Message shown when there are no items in the list control.
        /// </summary>
        public string NoTagsMessage
        {
            set { uxTags.NoTagsMessage = value; }
            get { return uxTags.NoTagsMessage; }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Disabling Clear All together with the tags control stops a read-only dialog from
            // changing either list by any route.
            uxTags.ReadOnly = this.ReadOnly;
            uxClearAll.Enabled = !this.ReadOnly;
        }

        private void uxClearAll_Click(object sender, EventArgs e)
        {
            // Assigning null to both lists resets the set and remove selections in one click.
            uxTags.TagsToSet = null;
            uxTags.TagsToRemove = null;
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Unregisters from the help provider while the form is still undisposed, before the
            // components and the base form are released.
            Obnevio.Project.LfHelpProvider.UnregisterControl(this);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button Cancel;
        private ImageList TagImages;
        private Button uxHelp;
        private Activities.AssignTag.TagsControl uxTags;
        private Button uxClearAll;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagActivityDialog));
            this.TagImages = new System.Windows.Forms.ImageList(this.components);
            this.OKButton = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxTags = new Obnevio.Workflow.Activities.AssignTag.TagsControl();
            this.uxClearAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TagImages
            // 
            this.TagImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TagImages.ImageStream")));
            this.TagImages.TransparentColor = System.Drawing.Color.Transparent;
            this.TagImages.Images.SetKeyName(0, "tagSecure.ico");
            this.TagImages.Images.SetKeyName(1, "tagInfo.ico");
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
            // uxTags
            // 
            resources.ApplyResources(this.uxTags, "uxTags");
            this.uxTags.EnableHotTracking = false;
            this.uxTags.HideTagsThatAreNotSetOrRemoved = false;
            this.uxTags.Name = "uxTags";
            this.uxTags.NoTagsMessage = "Click here to configure tags.";
            this.uxTags.ReadOnly = false;
            this.uxTags.RightToLeftLayout = false;
            // 
            // uxClearAll
            // 
            resources.ApplyResources(this.uxClearAll, "uxClearAll");
            this.uxClearAll.Name = "uxClearAll";
            this.uxClearAll.UseVisualStyleBackColor = true;
            this.uxClearAll.Click += new System.EventHandler(this.uxClearAll_Click);
            // 
            // TagActivityDialog
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.uxClearAll);
            this.Controls.Add(this.uxTags);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OKButton);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Add and Remove Tags";
            this.Name = "TagActivityDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Designer Code
    }
}
