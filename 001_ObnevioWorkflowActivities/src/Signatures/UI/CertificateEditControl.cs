/*
 * Edits a CertificateOptions value for a signing activity: a certificate picked from a drop-down
 * that fills itself on demand, an optional signature image attachment with a thumbnail, and an
 * optional comment that can hold tokens. OnLoadValue copies the value into the controls, and each
 * control handler calls Save; OnSaveValue builds a new CertificateOptions from the controls and
 * assigns it only when it differs from the current one. Thumbnails load off the UI thread:
 * ReloadThumbnail shows a progress animation and queues LoadImage, which downloads the attachment
 * to a temp file and hands a scaled copy back through SetThumbnailImage, which uses Invoke when
 * called off the UI thread. The fields attachmentFile, loadingError, loadingEvent and
 * downloadedFilePath are shared between the UI thread and that worker.
 */
namespace Obnevio.Workflow.Activities.Signatures.UI
{
    using Obnevio.Workflow;
    using Obnevio.Workflow.Actions;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;
    using Obnevio.Workflow.UI;
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Obnevio;
    using Obnevio.Collections;
    using Obnevio.Project;
    using Obnevio.UI;

    public class CertificateEditControl :
        ActivityEditPanelControl
    {
        /// <summary>
        /// Shared by all instances and raised with Interlocked.Increment, so downloads running at
        /// the same time still get distinct temp file names.
        /// </summary>
        private static int tempFileSeed;

        /// <summary>
        /// True only while HandleCertificatesDelayLoaded fills the certificate list; OnSaveValue
        /// returns at once while it is set, so filling the list writes nothing back.
        /// </summary>
        private bool isRefreshingDropDown = false;
        /// <summary>
        /// Reset when a thumbnail load starts, and set once the download finishes, when Escape is
        /// pressed or when the context changes.
        /// </summary>
        private ManualResetEvent loadingEvent = new ManualResetEvent(false);
        /// <summary>
        /// Last exception from loading or showing a thumbnail. When it is not null, OnLoadValue
        /// reloads even an unchanged attachment, and a double-click on the thumbnail shows it.
        /// </summary>
        private Exception loadingError;
        /// <summary>
        /// Attachment whose thumbnail was last requested; OnLoadValue compares against it to skip
        /// reloading the same file.
        /// </summary>
        private WorkflowAttachmentFile attachmentFile;
        /// <summary>
        /// Temp file from the latest download, deleted by SetLastDownloadFile when a newer one
        /// replaces it.
        /// </summary>
        private string downloadedFilePath;
        private HashSet<string> allowedAttachmentExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private System.ComponentModel.IContainer components;
        private Obnevio.UI.ComboBoxEx uxCertificates;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxSignatureComment;
        private System.Windows.Forms.Button uxBrowseButton;
        private Obnevio.UI.ComboBoxEx uxAttachments;
        private System.Windows.Forms.PictureBox uxThumbnail;
        private System.Windows.Forms.CheckBox uxIncludeComment;
        private System.Windows.Forms.CheckBox uxIncludeImage;
        private Obnevio.UI.FlatButton uxRefresh;

        public CertificateEditControl()
        {
            InitializeComponent();

            // Turns the image filter into a set of extensions by removing asterisks and spaces and
            // splitting on semicolons; a filter written as "*.png; *.jpg" would give ".png" and
            // ".jpg", which are compared case-insensitively with attachment extensions.
            var allowedExtensions = CommonWorkflowSR.Files.AllImagesExtensionFilter;
            allowedExtensions = allowedExtensions.Replace("*", string.Empty);
            allowedExtensions = allowedExtensions.Replace(" ", string.Empty);
            this.allowedAttachmentExtensions = new HashSet<string>(allowedExtensions.Split(';'), StringComparer.OrdinalIgnoreCase);

            uxSignatureComment.ValueChanged += this.HandleSignatureCommentChanged;

            // The designer checks both boxes. Clearing them here raises CheckedChanged, so the
            // handlers hide the image and comment sections and recompute the height until
            // OnLoadValue applies the stored flags.
            if (!this.DesignMode)
            {
                this.uxIncludeImage.Checked = false;
                this.uxIncludeComment.Checked = false;
            }

            // The 16x16 bitmap is a copy, so the icon can be disposed here; Dispose releases the
            // bitmap later.
            using (var icon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Null when there is no property container.
        /// </summary>
        public Obnevio.Workflow.ComponentModel.AttachedProperties.X509CertificateReferenceCollection CertificateContainer
        {
            get
            {
                var container = this.PropertyContainer;
                if (container != null)
                    return AttachedPropertyUtils.GetCertificates(container, true);
                return null;
            }
        }

        public X509CertificateReference SelectedReference
        {
            get
            {
                var selectedItem = this.uxCertificates.SelectedItem as Display<X509CertificateReference>;
                if (selectedItem != null)
                    return selectedItem.Value;
                return null;
            }
        }

        protected HashSet<string> AllowedAttachmentExtensions
        {
            get { return this.allowedAttachmentExtensions; }
        }

        /// <summary>
        /// Each read synchronizes the attachments again; LoadImage also reads it on the worker
        /// thread.
        /// </summary>
        private WorkflowAttachmentFileCollection PropertyCollection
        {
            get
            {
                IAttachedPropertyContainer container = this.PropertyContainer;
                if (container != null)
                    return AttachedPropertyUtils.SynchronizeAttachments(container, new PropertyDesignerOptions(this), false);
                return null;
            }
        }

        /// <summary>
        /// Both the progress animation and the error icon use CenterImage, so a refresh while
        /// either is shown starts a new thumbnail load for the stored image.
        /// </summary>
        public override void RefreshValue()
        {
            if (this.uxThumbnail.SizeMode == PictureBoxSizeMode.CenterImage)
            {
                var noImageText = Resources.NoImageSelected;
                var attachmentId = ((CertificateOptions)this.Value).SignatureImage;
                var attachmentFile = this.GetAttachmentFile(attachmentId);
                if (attachmentFile != null)
                    this.ReloadThumbnail(attachmentId, attachmentFile);
            }
            base.RefreshValue();
        }

        public override void EditProperty()
        {
            this.uxCertificates.Focus();
        }

        /// <summary>
        /// Moves focus in a cycle: certificate list, then include-image box, then include-comment
        /// box, then the next property; focus anywhere else returns to the certificate list.
        /// </summary>
        public override void EditValue()
        {
            if (this.uxCertificates.ContainsFocus)
            {
                this.uxIncludeImage.Focus();
            }
            else if (
                this.uxIncludeImage.Focused || 
                this.uxAttachments.Focused || 
                this.uxBrowseButton.Focused || 
                this.uxThumbnail.Focused
            ) {
                this.uxIncludeComment.Focus();
            }
            else if (this.uxIncludeComment.Focused)
            {
                SelectNextProperty();
            }
            else
            {
                this.uxCertificates.Focus();
            }
        }

        protected override void OnLoadValue()
        {
            var options = (CertificateOptions)this.Value;
            var list = this.CertificateContainer;
            X509CertificateReference certificateReference = null;
            // An empty certificate id or a missing container leaves the reference null, which
            // clears the selection below.
            if (list != null && !String.IsNullOrEmpty(options.CertificateId))
            {
                certificateReference = list.GetProperty(options.CertificateId);
            }
            if (certificateReference != null)
            {
                Display<X509CertificateReference> item = new Display<X509CertificateReference>(certificateReference, certificateReference.Name);
                this.uxCertificates.SelectItem(item, true);
            }
            else
            {
                this.uxCertificates.SelectedItem = null;
                this.uxCertificates.SelectedIndex = -1;
            }
            this.uxIncludeImage.Checked = options.IncludeImage;
            try
            {
                string noImageText = Resources.NoImageSelected;
                var attachmentFile = GetAttachmentFile(options.SignatureImage);
                // No image attachment: dispose the current thumbnail, clear it and forget the
                // tracked attachment.
                if (attachmentFile == null) 
                {
                    var image = this.uxThumbnail.Image;
                    this.uxThumbnail.Image = null;
                    if (image != null)
                        ((IDisposable)image).Dispose();
                    this.uxAttachments.SelectedItem = null;
                    this.attachmentFile = null;
                }
                else if (!attachmentFile.IsEquivlantTo(this.attachmentFile) || loadingError != null)
                {
                    this.ReloadThumbnail(options.SignatureImage, attachmentFile);
                }
                if (attachmentFile != null) 
                {
                    // Uses the field, not the local: ReloadThumbnail has just set it, or it
                    // already matched the local in the check above.
                    var item = new Display<WorkflowAttachmentFile>(this.attachmentFile, this.attachmentFile.ToString());
                    this.uxAttachments.SelectItem(item, true);
                }
                else
                {
                    this.uxAttachments.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                // Errors here are reported without a dialog so the comment settings below still
                // load.
                ExceptionHandler.ReportSilentUIError(ex);
            }
            this.uxIncludeComment.Checked = options.IncludeComment;
            this.uxSignatureComment.Value = options.SignatureComment;
        }

        protected override void OnSaveValue()
        {
            if (this.isRefreshingDropDown)
                return;
            // No selection in a drop-down is stored as an empty string id.
            var oldValue = (CertificateOptions)this.Value;

            var ref1 = this.SelectedReference;
            var cacheRecord = this.uxAttachments.SelectedItem as Display<WorkflowAttachmentFile>;
            var newValue = new CertificateOptions(
                ref1 != null ? ref1.InternalId : string.Empty,
                this.uxIncludeImage.Checked,
                cacheRecord != null ? cacheRecord.Value.InternalId : string.Empty,
                this.uxIncludeComment.Checked,
                this.uxSignatureComment.Value);

            // Assigning only on a real change keeps repeated handler calls from writing an
            // identical value.
            if (!newValue.Equals(oldValue))
                this.Value = newValue;
        }

        /// <summary>
        /// Read-only hides the refresh button and widens the certificate list to its right edge;
        /// editable stops the list 6 pixels short of the button's left edge.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxCertificates.Enabled = !this.ReadOnly;
            this.uxRefresh.Visible = !this.ReadOnly;
            this.uxCertificates.Width = this.ReadOnly ?
                this.uxRefresh.Right - this.uxCertificates.Left :
                this.uxRefresh.Left - this.uxCertificates.Left - 6;
            this.uxIncludeImage.Enabled = !this.ReadOnly;
            this.uxBrowseButton.Enabled = !this.ReadOnly;
            this.uxAttachments.Enabled = !this.ReadOnly;
            this.uxIncludeComment.Enabled = !this.ReadOnly;
            this.uxSignatureComment.ReadOnly = this.ReadOnly;
        }

        /// <summary>
        /// Marks both drop-downs as not loaded so their lists are fetched again for the new
        /// context, clears the refresh flag and sets loadingEvent to release any load in progress.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.isRefreshingDropDown = false;
            this.uxCertificates.IsDataLoaded = false;
            this.uxAttachments.IsDataLoaded = false;
            // Abort any remaining loading events
            this.loadingEvent.Set();
        }

        /// <summary>
        /// Rebuilds the comment box's proxy tokens for the current context activity and reparses
        /// its text against them.
        /// </summary>
        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();
            this.uxSignatureComment.ClearProxyTokens();
            this.uxSignatureComment.SetProxyTokens(this.ContextActivity);
            this.uxSignatureComment.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Escape sets loadingEvent and is consumed here, so the base class never sees it.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.loadingEvent.Set();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns null for an empty id or when there is no attachment collection.
        /// </summary>
        protected virtual WorkflowAttachmentFile GetAttachmentFile(string attachmentId)
        {
            if (!string.IsNullOrEmpty(attachmentId))
            {
                var collection = this.PropertyCollection;
                if (collection != null)
                    return collection.GetProperty(attachmentId);
            }
            return null;
        }

        /// <summary>
        /// Null fails; otherwise the attachment's extension must be in the set built by the
        /// constructor.
        /// </summary>
        protected virtual bool IsValidAttachment(WorkflowAttachmentFile attachmentFile)
        {
            if (attachmentFile == null)
                return false;
            return AllowedAttachmentExtensions.Contains(attachmentFile.Extension);
        }

        /// <summary>
        /// Synchronizes certificates with the container; with updateUI set, the drop-down is also
        /// marked for reloading. The delay-load handler passes false because it is already filling
        /// the list.
        /// </summary>
        private X509CertificateReferenceCollection RefreshCertificates(bool updateUI = true)
        {
            var container = this.PropertyContainer;
            if (container == null)
                return null;
            var propertyCollection = AttachedPropertyUtils.SynchronizeCertificates(container, new PropertyDesignerOptions(this), true);
            if (updateUI)
                this.uxCertificates.IsDataLoaded = false;
            return propertyCollection;
        }

        private void HandleCertificatesDelayLoaded(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            var propertyCollection = RefreshCertificates(false);

            // Indicate that we are refreshing the dropdown and we don't need to save it yet
            // We don't need to save now because this only is about loading the dropdown menu, not settings its value.
            // We MAY call save later, when the value is actually changed.
            this.isRefreshingDropDown = true;
            // Read before the list is refilled so the same certificate can be reselected.
            var selectedRef = this.SelectedReference;
            try
            {
                foreach (var certReference in propertyCollection)
                {
                    var display = new Display<X509CertificateReference>(certReference, certReference.Name);
                    e.Add(display);
                    // Matched by Name, not by reference, so a refreshed reference with the same
                    // name stays selected; if several share a name, the last one wins.
                    if (selectedRef != null && selectedRef.Name == certReference.Name)
                        e.SelectedItem = display;
                }
            }
            finally
            {
                this.isRefreshingDropDown = false;
            }
        }

        /// <summary>
        /// Wired to the ValueChanged event of both the certificate and the attachment drop-downs.
        /// </summary>
        private void HandleSelectedCertificateIndexChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void HandleRefreshClicked(object sender, EventArgs e)
        {
            // The list is only marked stale; the data is fetched again through the delay-load
            // handler.
            this.uxCertificates.IsDataLoaded = false;
        }

        private void HandleSignatureCommentChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

        private void HandleAttachmentSelectedIndexChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void HandleBrowseClicked(object sender, EventArgs e)
        {
            ShowAttachmentManager();
        }

        private void HandleIncludeImageCheckedChanged(object sender, EventArgs e)
        {
            // UpdateLayout reads the Checked state, which is already updated here; the three image
            // controls are shown or hidden as one group.
            if (this.uxIncludeImage.Checked)
            {
                this.UpdateLayout();
                this.uxAttachments.Visible = true;
                this.uxBrowseButton.Visible = true;
                this.uxThumbnail.Visible = true;
            }
            else
            {
                this.uxAttachments.Visible = false;
                this.uxBrowseButton.Visible = false;
                this.uxThumbnail.Visible = false;
                this.UpdateLayout();
            }
            this.Save();
        }

        private void HandleIncludeCommentCheckedChanged(object sender, EventArgs e)
        {
            // Same pattern as the image box, for the comment text box.
            if (this.uxIncludeComment.Checked)
            {
                this.UpdateLayout();
                this.uxSignatureComment.Visible = true;
            }
            else
            {
                this.uxSignatureComment.Visible = false;
                this.UpdateLayout();
            }
            this.Save();
        }

        /// <summary>
        /// Opens the attachment manager, then fills the attachment drop-down itself and marks it
        /// loaded, so the delay-load handler does not replace the list.
        /// </summary>
        private void ShowAttachmentManager()
        {
            try
            {
                using (WorkflowConnection.CreateDefaultConnection())
                {
                    var container = this.PropertyContainer;
                    if (container == null)
                        return;
                    var options = new PropertyDesignerOptions(this);
                    options.ContextActivity = this.Context.Instance as IActivityProxyEx;
                    IAttachedPropertyCollection collection = AttachedPropertyUtils.SynchronizeAttachments(container, options, true);
                    IAttachedProperty selectedAttachment = null;

                    options.ReadOnly = this.ReadOnly;
                    options.DesignerOptions = new WorkflowAttachmentOptions(
                        CommonWorkflowSR.Files.AllImagesExtensionFilter,
                        CommonWorkflowSR.Files.AllImagesFileFilter,
                        Resources.ChooseASignatureImage);
                    selectedAttachment = AttachedPropertyUtils.ShowManager(container, this.ContextActivity, options, new GenericManagerOptions(Resources.ChooseASignatureImage), collection);

                    // Read again after the dialog closes, since attachments may have been added or
                    // removed there.
                    collection = AttachedPropertyUtils.GetAttachments(container);

                    this.uxAttachments.Items.Clear();
                    this.uxAttachments.IsDataLoaded = true;
                    foreach (WorkflowAttachmentFile file in collection)
                    {
                        if (IsValidAttachment(file))
                        {
                            var display = new Display<WorkflowAttachmentFile>(file, file.ToString());
                            this.uxAttachments.Items.Add(display);
                        }
                    }

                    var activity = options.ContextActivity as IAttachedPropertyActivity<WorkflowAttachmentFile>;
                    var selectedFile = selectedAttachment as WorkflowAttachmentFile;
                    var existingFile = collection.GetProperty(activity.AttachedPropertyId) as WorkflowAttachmentFile;
                    // An attachment with a disallowed extension is treated as none.
                    if (!IsValidAttachment(existingFile))
                        existingFile = null;
                    if (existingFile == null && selectedFile == null)
                    {
                        this.uxAttachments.SelectedItem = null;
                    }
                    else
                    {
                        // The dialog's choice wins when it is a different object or a different
                        // version of the same one. With no existing file and a chosen file B, the
                        // first test is true and the second is never evaluated; with no choice,
                        // the existing file stays.
                        if (
                            (!ReferenceEquals(selectedFile, existingFile) && selectedFile != null) || 
                            (selectedFile != null && selectedFile.Version != existingFile.Version)
                        ) {
                            existingFile = selectedFile;
                        }

                        var item = new Display<WorkflowAttachmentFile>(existingFile, existingFile.ToString());
                        this.uxAttachments.SelectItem(item, true);
                        // Loads the chosen image's thumbnail on a worker thread.
                        this.ReloadThumbnail(existingFile.InternalId, existingFile);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including in the dialog, is shown in an error dialog.
                ShortErrorDialog.ShowDialog(e, CommonWorkflowStrings.Error, this);
            }
        }

        /// <summary>
        /// Off the UI thread, it calls itself through Invoke and returns. It swaps the image in
        /// before disposing the old one, and stores any failure in loadingError.
        /// </summary>
        private void SetThumbnailImage(
            Image image,
            PictureBoxSizeMode sizeMode = PictureBoxSizeMode.StretchImage)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<Image, PictureBoxSizeMode>(SetThumbnailImage), image, sizeMode);
                return;
            }

            try
            {
                this.uxThumbnail.SizeMode = sizeMode;
                var oldImage = this.uxThumbnail.Image;
                this.uxThumbnail.Image = image;
                if (oldImage != null)
                    ((IDisposable)oldImage).Dispose();
            }
            catch (Exception ex)
            {
                this.loadingError = ex;
            }
        }

        /// <summary>
        /// Fills the attachment drop-down on demand from the root activity of the context instance,
        /// listing only attachments that pass IsValidAttachment.
        /// </summary>
        private void HandleDelayLoadAttachments(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // Update the attachment list
            var activity = this.Context.Instance as IActivityProxyEx;
            var container = activity.RootActivity as IAttachedPropertyContainer;
            if (container != null)
            {
                var options = new PropertyDesignerOptions(this);
                options.ContextActivity = activity;
                var collection = AttachedPropertyUtils.SynchronizeAttachments(container, options, true);
                if (collection != null)
                {
                    foreach (WorkflowAttachmentFile file in collection)
                    {
                        if (IsValidAttachment(file))
                        { 
                            var display = new Display<WorkflowAttachmentFile>(file, file.ToString());
                            e.Add(display);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: clear the old error, reset the event and record the file before showing
        /// the progress animation and starting the load. The attachment id reaches LoadImage as its
        /// state object.
        /// </summary>
        private void ReloadThumbnail(string attachmentId, WorkflowAttachmentFile file, bool async = true)
        {
            this.loadingError = null;
            this.loadingEvent.Reset();
            this.attachmentFile = file;
            this.SetThumbnailImage(WorkflowResources.CircularProgressAnimation, PictureBoxSizeMode.CenterImage);
            if (async)
                ThreadPool.QueueUserWorkItem(LoadImage, attachmentId);
            else
                LoadImage(attachmentId);
        }

        /// <summary>
        /// Downloads into the designer temp folder under a name built from version, UUID and a
        /// counter. Version 3, UUID U, counter 7 and extension "png" give "3_U_7.png"; a null
        /// extension adds nothing.
        /// </summary>
        private string DownloadAttachedFile(int attachmentId) 
        {
            var attachment = ActivityActions.GetAttachment(attachmentId);

            var tempFolder = CommonWorkflowSR.Files.CreateDesignerTempFolder(this.Name, true, true);
            var extension = attachment.Extension;
            // Adds a leading dot when the extension lacks one.
            if (extension != null && !extension.StartsWith("."))
                extension = "." + extension;
            var fileName = string.Format(
                "{0}_{1}_{2}{3}",
                attachment.Version,
                attachment.UUID,
                Interlocked.Increment(ref tempFileSeed),
                extension);
            var targetFileName = Path.Combine(tempFolder, fileName);
            attachment.Connection.Application.Cache.DownloadAttachmentFile(attachment, targetFileName, true);
            return targetFileName;
        }

        /// <summary>
        /// Deletes the previous temp file unless the new path names the same file, compared
        /// case-insensitively, then records the new path. Delete errors are ignored and the path is
        /// replaced anyway; passing null deletes and forgets the old file.
        /// </summary>
        private void SetLastDownloadFile(string pdfFile = null)
        {
            if (!string.IsNullOrEmpty(this.downloadedFilePath) &&
                File.Exists(this.downloadedFilePath))
            {
                if (string.Equals(pdfFile, this.downloadedFilePath, StringComparison.OrdinalIgnoreCase))
                    return;
                try
                {
                    File.Delete(this.downloadedFilePath);
                }
                catch
                {
                    // ignore UNC file or file lock issues
                }
            }
            this.downloadedFilePath = pdfFile;
        }

        /// <summary>
        /// Runs on a thread-pool thread or on the caller's thread. Any exception, including the two
        /// thrown for a missing collection or attachment, ends in the catch block, which shows the
        /// error icon.
        /// </summary>
        private void LoadImage(object state)
        {
            try
            {
                // Sets the culture of the current thread before any work.
                BaseProject.SetThreadCulture();
                string attachmentId = (string)state;
                var collection = this.PropertyCollection;
                if (collection == null)
                {
                    throw new ArgumentNullException("collection");
                }
                var attachment = collection.GetProperty(attachmentId);
                if (attachment == null)
                {
                    throw new ArgumentNullException("attachment");
                }
                string tempFile = this.DownloadAttachedFile(attachment.Id);
                this.SetLastDownloadFile(tempFile);
                // Set right after the download, before the image is decoded.
                this.loadingEvent.Set();
                // The bitmap is disposed at the end of the using block, and GDI+ keeps its source
                // file locked until then, so the thumbnail shown is a separate copy sized to the
                // picture box.
                using (var image = new Bitmap(tempFile))
                {
                    if (tempFile == null)
                    {
                        throw WER.NewInvalidOperationException(WFErr.ErrorDownloadingCertificateImage);
                    }
                    if (image == null && !File.Exists(tempFile))
                    {
                        throw new FileNotFoundException(null, tempFile);
                    }
                    if (image != null)
                    {
                        this.SetThumbnailImage(image.GetThumbnailImage(this.uxThumbnail.Width, this.uxThumbnail.Height, null, IntPtr.Zero), PictureBoxSizeMode.StretchImage);
                    }
                }
            }
            catch (Exception e)
            {
                // The error icon is shown in CenterImage mode, so a later RefreshValue retries the
                // load.
                this.loadingError = e;
                using (Icon icon = new Icon(WorkflowResources.ErrorIcon, 48, 48))
                {
                    this.SetThumbnailImage(icon.ToBitmap(), PictureBoxSizeMode.CenterImage);
                }
            }
        }

        /// <summary>
        /// Stacks controls below the include-image box and sets the panel height. With the image
        /// box's Bottom at 40, all margins 3 and a 17-pixel comment checkbox, both boxes unchecked:
        /// top 43, checkbox Top 46, top 66, comment box Top 69, Height 66.
        /// </summary>
        private void UpdateLayout()
        {
            var top = this.uxIncludeImage.Bottom + this.uxIncludeImage.Margin.Bottom;
            if (this.uxIncludeImage.Checked)
            {
                top += this.uxAttachments.Height + this.uxAttachments.Margin.Vertical;
                top += this.uxThumbnail.Height + this.uxThumbnail.Margin.Vertical;
            }
            this.uxIncludeComment.Top = top + this.uxIncludeComment.Margin.Top;
            top += this.uxIncludeComment.Height + this.uxIncludeComment.Margin.Vertical;
            this.uxSignatureComment.Top = top + this.uxSignatureComment.Margin.Top;
            if (this.uxIncludeComment.Checked)
            {
                // Only the top margin of the comment box is added here.
                top += this.uxSignatureComment.Height + this.uxSignatureComment.Margin.Top;
            }
            this.Height = top;
        }

        private void uxThumbnail_DoubleClick(object sender, EventArgs e)
        {
            // Shows the stored load error; with no error a double-click does nothing.
            if (this.loadingError != null)
            {
                ShortErrorDialog.ShowDialog(this.loadingError, this);
            }
        }

        /// <summary>
        /// Besides the designer components, disposes the refresh button bitmap made in the
        /// constructor and the current thumbnail image.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (this.uxRefresh.Image != null)
                this.uxRefresh.Image.Dispose();
            if (this.uxThumbnail.Image != null)
                this.uxThumbnail.Image.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateEditControl));
            this.uxCertificates = new Obnevio.UI.ComboBoxEx();
            this.uxSignatureComment = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxBrowseButton = new System.Windows.Forms.Button();
            this.uxAttachments = new Obnevio.UI.ComboBoxEx();
            this.uxThumbnail = new System.Windows.Forms.PictureBox();
            this.uxIncludeComment = new System.Windows.Forms.CheckBox();
            this.uxIncludeImage = new System.Windows.Forms.CheckBox();
            this.uxRefresh = new Obnevio.UI.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.uxThumbnail)).BeginInit();
            this.SuspendLayout();
            // 
            // uxCertificates
            // 
            resources.ApplyResources(this.uxCertificates, "uxCertificates");
            this.uxCertificates.DropDownMaxExtraWidth = 39;
            this.uxCertificates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxCertificates.DropDownWidth = 194;
            this.uxCertificates.FormattingEnabled = true;
            this.uxCertificates.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxCertificates.IsDataLoaded = false;
            this.uxCertificates.Name = "uxCertificates";
            this.uxCertificates.UserDelayLoadData = null;
            this.uxCertificates.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleCertificatesDelayLoaded);
            this.uxCertificates.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleSelectedCertificateIndexChanged);
            // 
            // uxSignatureComment
            // 
            resources.ApplyResources(this.uxSignatureComment, "uxSignatureComment");
            this.uxSignatureComment.BackColor = System.Drawing.Color.Transparent;
            this.uxSignatureComment.CacheTokensForTextBox = false;
            this.uxSignatureComment.LoadChildrentActivityTokens = false;
            this.uxSignatureComment.MultilineCount = 3;
            this.uxSignatureComment.Name = "uxSignatureComment";
            this.uxSignatureComment.RightToLeftLayout = false;
            this.uxSignatureComment.ShowTokenDialogItem = true;
            this.uxSignatureComment.SupportsAcceptsReturn = true;
            this.uxSignatureComment.SupportsGoToDefinition = false;
            this.uxSignatureComment.SupportsTokenEditor = true;
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new System.EventHandler(this.HandleBrowseClicked);
            // 
            // uxAttachments
            // 
            resources.ApplyResources(this.uxAttachments, "uxAttachments");
            this.uxAttachments.DropDownMaxExtraWidth = 42;
            this.uxAttachments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxAttachments.DropDownWidth = 212;
            this.uxAttachments.DropDownWidthAutoSize = false;
            this.uxAttachments.FormattingEnabled = true;
            this.uxAttachments.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxAttachments.IsDataLoaded = false;
            this.uxAttachments.Name = "uxAttachments";
            this.uxAttachments.ShouldDelayLoad = true;
            this.uxAttachments.ShowMessageBoxOnDelayLoadError = true;
            this.uxAttachments.UserDelayLoadData = null;
            this.uxAttachments.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadAttachments);
            this.uxAttachments.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleSelectedCertificateIndexChanged);
            // 
            // uxThumbnail
            // 
            resources.ApplyResources(this.uxThumbnail, "uxThumbnail");
            this.uxThumbnail.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxThumbnail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uxThumbnail.Name = "uxThumbnail";
            this.uxThumbnail.TabStop = false;
            this.uxThumbnail.DoubleClick += new System.EventHandler(this.uxThumbnail_DoubleClick);
            // 
            // uxIncludeComment
            // 
            resources.ApplyResources(this.uxIncludeComment, "uxIncludeComment");
            this.uxIncludeComment.Checked = true;
            this.uxIncludeComment.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxIncludeComment.Name = "uxIncludeComment";
            this.uxIncludeComment.UseVisualStyleBackColor = true;
            this.uxIncludeComment.CheckedChanged += new System.EventHandler(this.HandleIncludeCommentCheckedChanged);
            // 
            // uxIncludeImage
            // 
            resources.ApplyResources(this.uxIncludeImage, "uxIncludeImage");
            this.uxIncludeImage.Checked = true;
            this.uxIncludeImage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxIncludeImage.Name = "uxIncludeImage";
            this.uxIncludeImage.UseVisualStyleBackColor = true;
            this.uxIncludeImage.CheckedChanged += new System.EventHandler(this.HandleIncludeImageCheckedChanged);
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.BorderColor = System.Drawing.Color.Black;
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.DisabledImage = null;
            this.uxRefresh.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Accessible;
            this.uxRefresh.DrawBorder = true;
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Image = null;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.StretchImage = false;
            this.uxRefresh.TreatDoubleClicksAsTwoSingleClicks = true;
            this.uxRefresh.Click += new System.EventHandler(this.HandleRefreshClicked);
            // 
            // CertificateEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxIncludeImage);
            this.Controls.Add(this.uxIncludeComment);
            this.Controls.Add(this.uxBrowseButton);
            this.Controls.Add(this.uxAttachments);
            this.Controls.Add(this.uxThumbnail);
            this.Controls.Add(this.uxSignatureComment);
            this.Controls.Add(this.uxCertificates);
            this.Name = "CertificateEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxThumbnail)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
