/*
 * Edits a PDFFormFieldOptions value in an edit panel: the user picks a PDF attachment of the
 * workflow's root activity, and the control downloads it to a temp file, reads its form fields and
 * first-page thumbnail, and lists the selected fields and groups in a record list. Load decides
 * whether to reload the PDF or only redraw the list; ReloadPDFFile runs ReloadPDFInternal on the
 * thread pool or inline, and that worker uses Invoke to update the list, loading label, thumbnail
 * and error on the UI thread. A ManualResetEventSlim marks the end of a load so EditPDFFields can
 * wait before opening PDFFormFieldsDialog, an interlocked flag stops a second load from starting
 * while one runs, and a static seed drops results from superseded downloads. Changes from the
 * dialog, the record list or the attachment combo box are written back as new options objects
 * through Value, and OnValueChanged answers a value change by calling Load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel.PDF;
using iTextSharp.text.pdf;
using O2S.Components.PDFRender4NET.Exceptions;
using Obnevio.ComponentModel;
using System.Drawing;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public partial class PDFFormFieldsEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Starts unsignalled. ReloadPDFInternal resets it when a load begins and sets it once the
        /// fields are read or the load fails; OnContextChanged and the Escape key also set it.
        /// EditPDFFields polls it before opening the dialog.
        /// </summary>
        private ManualResetEventSlim loadingEvent = new ManualResetEventSlim();
        /// <summary>
        /// True for reader mode, false for writer mode; EditMode is derived from it and SetEditMode
        /// flips it.
        /// </summary>
        private bool forFieldReader = true;
        /// <summary>
        /// Passed to PDFFieldCollection in LoadPdfFields so fields of these types are left out when
        /// the PDF is read; SetEditMode fills it.
        /// </summary>
        private List<PDFFieldType> fieldTypesToIgnore = new List<PDFFieldType>();

        /// <summary>
        /// The attachment whose PDF was last loaded. Load compares the current attachment against
        /// it with IsEquivlantTo to decide whether a reload is needed, and uses it to build the
        /// combo box item.
        /// </summary>
        private WorkflowAttachmentFile attachmentFile;
        /// <summary>
        /// Receives the page count from GetFirstPageImage when the thumbnail is rendered.
        /// </summary>
        private int? pageCount = null;

        /// <summary>
        /// Temp copy of the PDF that the dialog and thumbnail read. SetLastDownloadFile deletes the
        /// previous copy when a new path replaces it, and Dispose passes null so the last copy is
        /// deleted too.
        /// </summary>
        private string downloadedFilePath;
        /// <summary>
        /// True only while Load runs; HandleRecordContentChanged and the click handlers ignore
        /// events during that time, so rebuilding the list does not write back to Value.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Failure from the last PDF load, or null; write it through the LoadingError property so
        /// the message also reaches the UI.
        /// </summary>
        private Exception loadingError;
        /// <summary>
        /// Either 0 or 1, changed only with Interlocked. ReloadPDFInternal switches it from 0 to 1
        /// for the length of a load, so a call that finds it at 1 does nothing.
        /// </summary>
        private int pdfSetInProgress;

        #region Constructors

        /// <summary>
        /// The standard constructor for Fields Editor control
        /// </summary>
        public PDFFormFieldsEditControl()
            : this(PDFFormFieldEditMode.ForFieldReader)
        { }

        /// <summary>
        /// InitializeComponent has to run first because every later line changes controls it
        /// creates; values set here override the designer's.
        /// </summary>
        public PDFFormFieldsEditControl(PDFFormFieldEditMode editMode)
        {
            InitializeComponent();

            // Limit the combo-box delay to just a tenth of a second
            this.uxAttachments.ValueChangedTimerTick = 100;

            // Button text and tooltip come from the workflow resources rather than from the
            // designer resource file.
            this.uxFields.AddButtonText = Workflow.Resources.PDFFieldActivity_AddButtonText;
            this.uxToolTip.SetToolTip(this.uxBrowseButton, Workflow.Resources.PDFFieldActivity_BrowseToolTip);

            // set up listview
            this.uxFields.HeightChanged += HandleRecordsHeightChanged;
            this.uxFields.ContentsChanged += HandleRecordContentChanged;
            this.uxFields.HandleEditRecord += HandleEditRecords;
            // The add button and copy/paste are turned off; fields are added only through the PDF
            // field dialog.
            this.uxFields.ShowAddNew = false;
            this.uxFields.AllowCopyPaste = false;
            // One default per subject column: an empty value for the value column and null for the
            // page column.
            this.uxFields.DefaultValues = new object[] { string.Empty, null };

            // The refresh button is a child of uxFields, so this puts it just right of the list's
            // Add button, leaving that button's right margin plus the refresh button's left margin
            // between them.
            this.uxRefreshPDF.Left = uxFields.AddButtonBounds.Right + uxFields.AddButtonMargin.Right + uxRefreshPDF.Margin.Left;

            // set up the subjects and the ignored field types
            this.SetEditMode(editMode);

            // A new label height changes what GetHeight returns, so the control is resized.
            this.uxLoadingFieldsLabel.HeightChanged += uxLoadingFieldsLabel_HeightChanged;
        }

        #endregion

        #region Overriden Members and Event Handlers

        /// <summary>
        /// Sealed, so subclasses cannot change how the theme is applied.
        /// </summary>
        public sealed override IEditPanelTheme Theme
        {
            get { return base.Theme; }
            set
            {
                // Colors are applied only when a different theme object is assigned; assigning the
                // same theme again does nothing.
                if (this.Theme != value)
                {
                    base.Theme = value;

                    // Set our local colors to the theme's colors.
                    this.BackColor = this.Theme.PanelBackColor;
                    this.uxFields.BackColor = this.Theme.PanelBackColor;
                    this.uxFields.NormalColor = Color.Transparent;
                    this.uxFields.HotColor = Color.Transparent;
                    // Alpha 0x7D is 125 of 255, so a pressed record shows a roughly
                    // half-transparent cornflower blue over the panel color.
                    this.uxFields.PressedColor = Color.FromArgb(0x7D, Color.CornflowerBlue);
                }
            }
        }

        /// <summary>
        /// Null when there is no Context or when Context.Instance does not implement
        /// IActivityProxyEx; callers such as EditPDFFields stop in that case.
        /// </summary>
        protected IActivityProxyEx ContextActivity
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                {
                    return this.Context.Instance as IActivityProxyEx;
                }
                return null;
            }
        }

        private PDFFormFieldEditMode EditMode
        {
            get { return this.forFieldReader ? PDFFormFieldEditMode.ForFieldReader : PDFFormFieldEditMode.ForFieldWriter; }
        }

        /// <summary>
        /// Casts Value directly, so Value must be a PDFFormFieldOptions for Options, Fields and
        /// Groups to work.
        /// </summary>
        private PDFFormFieldOptions Options
        {
            get { return (PDFFormFieldOptions)this.Value; }
        }

        private PDFFieldProxyCollection Fields
        {
            get { return this.Options.PDFFields; }
        }

        private List<PDFFieldGroup> Groups
        {
            get { return this.Options.PDFGroups; }
        }

        /// <summary>
        /// Name of the field or group behind the selected record, passed to the dialog as the
        /// starting selection; empty when nothing is selected or the tag is some other type.
        /// </summary>
        private string SelectedFieldName
        {
            get
            {
                object tag = this.uxFields.SelectedRecord == null ? null : this.uxFields.SelectedRecord.Tag;
                if (tag == null)
                {
                    return string.Empty;
                }
                else if (tag is PDFFieldProxy)
                {
                    return (tag as PDFFieldProxy).Name;
                }
                else if (tag is PDFFieldGroup)
                {
                    return (tag as PDFFieldGroup).Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }



        /// <summary>
        /// The root activity of the context proxy, when it holds attached properties; null if
        /// either is missing.
        /// </summary>
        private IAttachedPropertyContainer PropertyContainer
        {
            get
            {
                IActivityProxyEx pxy = this.ContextActivity;
                return pxy == null ? null : pxy.RootActivity as IAttachedPropertyContainer;
            }
        }

        /// <summary>
        /// Attachments of the root activity; null when there is no container, which makes
        /// GetAttachmentFile return null.
        /// </summary>
        private WorkflowAttachmentFileCollection PropertyCollection
        {
            get
            {
                IAttachedPropertyContainer container = this.PropertyContainer;
                return container == null ? null : AttachedPropertyUtils.GetAttachments(container);
            }
        }

        private Exception LoadingError
        {
            get
            {
                return this.loadingError;
            }
            // The setter may run on the thread-pool worker of ReloadPDFInternal, so the field is
            // stored at once and the display update is marshalled to the UI thread with Invoke.
            set
            {
                this.loadingError = value;
                if (InvokeRequired)
                {
                    Invoke(new Action<Exception>(SetError), value);
                }
                else
                {
                    SetError(value);
                }
            }
        }

        /// <summary>
        /// Only a non-null error changes the display: its message replaces the list in the loading
        /// label. Clearing the error leaves the label as is; a later SetShowLoading call hides it.
        /// </summary>
        void SetError(Exception error)
        {
            if (error != null)
            {
                SetShowLoading(string.Format(
                    CultureInfo.CurrentCulture,
                    Workflow.Resources.PDFFieldActivity_LoadError,
                    error.Message));
            }
        }

        /// <summary>
        /// Populates the Fields List.
        /// </summary>
        public override void Load()
        {
            // The public entry point always loads on the thread pool and never forces a reload.
            Load(true);
        }

        /// <summary>
        /// Chooses one of three paths: no attachment clears the view, a changed attachment, an
        /// earlier error or forceReload reloads the PDF, and otherwise the list is only redrawn
        /// from Options. async picks thread-pool or inline loading, and forceReload reloads even
        /// when the attachment is unchanged.
        /// </summary>
        private void Load(bool async, bool forceReload = false)
        {
            // isLoading keeps HandleRecordContentChanged and the click handlers from reacting
            // while the list and combo box are changed below; the label link is disabled for the
            // same span.
            this.isLoading = true;
            this.uxLoadingFieldsLabel.Enabled = false;
            try
            {
                PDFFormFieldOptions options = (PDFFormFieldOptions)this.Value;
                string selectedFileId = options.AttachmentId;
                // Null when AttachmentId is empty, when there is no attachment collection, or when
                // the collection has no such id.
                WorkflowAttachmentFile file = GetAttachmentFile(options.AttachmentId);
                if (file == null)
                {
                    // A 48x48 "no PDF" icon is shown centered instead of a page thumbnail; the
                    // icon is disposed after the bitmap is copied from it.
                    using (Icon icon = new Icon(Workflow.Resources.noPDFFile, 48, 48))
                    {
                        SetThumbnailImage(icon.ToBitmap(), PictureBoxSizeMode.CenterImage);
                    }
                    this.uxAttachments.SelectedItem = null;
                    this.uxFields.ClearRecords();
                    attachmentFile = null;
                    SetShowLoading(Workflow.Resources.PDFFieldActivity_SelectAMasterForm);
                }
                else if (!file.IsEquivlantTo(attachmentFile) || LoadingError != null || forceReload)
                {
                    // Reached when the attachment differs from attachmentFile, when the previous
                    // load failed, or when forceReload is set.
                    ReloadPDFFile(selectedFileId, file, false, async);
                }
                else
                {
                    // Same attachment and no error: the fields already in Options are shown again
                    // without reading the PDF.
                    UpdateListView();
                }
                // The Add button is enabled only when a PDF is selected.
                this.uxFields.AddButtonEnabled = file != null;
                if (file != null)
                {
                    // Uses the attachmentFile field, not the local file: ReloadPDFFile assigns it
                    // before any work is queued, and in the redraw path it already matches file.
                    var item = new Display<WorkflowAttachmentFile>(attachmentFile, attachmentFile.ToString());
                    this.uxAttachments.SelectItem(item, true);
                }
                else
                {
                    this.uxAttachments.SelectedItem = null;
                }
            }
            catch (Exception error)
            {
                // Load never throws to its caller; any failure goes to a message box and the
                // finally block still clears the loading state.
                Obnevio.Project.BaseProject.ShowErrorMessage(error, false);
            }
            finally
            {
                this.uxLoadingFieldsLabel.Enabled = true;
                this.isLoading = false;
            }
        }

        /// <summary>
        /// After the user is finished editing, call save.
        /// </summary>
        public override void Save()
        {
        }

        /// <summary>
        /// Gets the appropriate height for the control based on the proposed width
        /// </summary>
        /// <param name="proposedWidth">The width that the control will be expected to fit inside of</param>
        /// <returns>A integer representing the appropriate height, in pixels</returns>
        public override int GetHeight(int proposedWidth)
        {
            // Height reaches the bottom of whichever of the label and the list is visible. For
            // example, a visible label at Top 30 that needs 18 pixels at this width gives 48.
            return this.uxLoadingFieldsLabel.Visible
                ? this.uxLoadingFieldsLabel.Top + this.uxLoadingFieldsLabel.GetHeight(proposedWidth)
                : this.uxFields.Top + this.uxFields.GetHeight(proposedWidth);
        }

        /// <summary>
        /// Handle read-only changes by disabling our controls.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxBrowseButton.Enabled = !this.ReadOnly;
            this.uxAttachments.Enabled = !this.ReadOnly;
            // The list gets the read-only flag itself; the browse button and combo box are simply
            // disabled.
            this.uxFields.ReadOnly = this.ReadOnly;
        }

        /// <summary>
        /// When the context changes, the attachment list has to be loaded again.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // Marks the combo box's attachment list as not loaded, because the new context may
            // belong to another workflow with other attachments.
            this.uxAttachments.IsDataLoaded = false;
            // Releases any EditPDFFields call still waiting, since a load for the old context may
            // never signal.
            this.loadingEvent.Set();
        }

        /// <summary>
        /// When our property value changes, we reload our data.
        /// </summary>
        /// <param name="e">the arguments passed into this event</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Every value change, including those made by this control, runs a thread-pool Load.
            this.Load();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Escape releases the wait loop in EditPDFFields so the dialog can open without
                // the load finishing.
                this.loadingEvent.Set();
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Waits for a running load, makes sure the PDF fields have been read, hands copies of
        /// fields and groups to PDFFormFieldsDialog, and on OK writes new options to Value only
        /// when they differ from the current ones.
        /// </summary>
        private void EditPDFFields()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Wait for the PDF data to finish loading.
                DateTime loadingStart = DateTime.Now;
                // Each pass waits up to 50 ms for the event, sleeps 25 ms and pumps messages, so
                // the UI keeps repainting and Escape can be handled while a load runs.
                while (!this.loadingEvent.Wait(50))
                {
                    Thread.Sleep(25);
                    Application.DoEvents();

                    // 30s have passed since we started loading, see if the 
                    // user wants to break out of the loop and keep waiting
                    if (DateTime.Now - loadingStart > TimeSpan.FromSeconds(30))
                    {
                        // After 30 seconds of waiting the user is asked whether to keep waiting:
                        // No leaves without showing the dialog, Yes starts another 30 seconds.
                        string message = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.InfiniteLoopWarning,
                            Environment.NewLine);

                        DialogResult result = RtlMessageBox.Show(
                            this,
                            message,
                            Workflow.CommonWorkflowStrings.Error,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                        {
                            return;
                        }
                        else
                        {
                            // Start the infinite loop timer over
                            loadingStart = DateTime.Now;
                        }
                    }
                }

                var activityProxy = this.ContextActivity;
                // Without an activity proxy the dialog is not opened; if RealFields is still null
                // after this, a forced synchronous Load follows before the dialog.
                if (activityProxy == null) return;

                // If the fields have not been read from the PDF yet, reload them.
                if (Options.RealFields == null) this.Load(false, true);

                // Sort just in case some of the TAB Order didn't make it.
                PDFFieldProxyCollection pdfFieldsClone = this.Fields.Clone();
                // The clone is sorted, not this.Fields, so the stored order changes only if the
                // user confirms the dialog.
                pdfFieldsClone.Sort(PDFFieldProxyCompareOptions.FieldTabOrder);

                // Groups are cloned one by one so edits made in the dialog do not reach the
                // current options unless the user presses OK.
                var groups = new List<Obnevio.Workflow.Activities.PDF.Field.PDFFieldGroup>();
                foreach (var group in this.Groups)
                {
                    groups.Add(group.Clone());
                }

                // The attachment id for the new options comes from the combo box selection; with
                // nothing selected the dialog is not shown.
                var file = this.uxAttachments.SelectedItem as Display<WorkflowAttachmentFile>;
                if (file != null)
                {
                    // Then provide the Field Editor Control to the user to use!
                    string pdfFile = this.downloadedFilePath;
                    byte[] passwordBytes = this.Options.PasswordBytes;
                    // The dialog opens read-only when the selected record is a group.
                    bool readOnly = this.uxFields.SelectedRecord != null &&
                        this.uxFields.SelectedRecord.Tag is PDFFieldGroup;

                    using (var initialImages = new PDFFormImages())
                    {
                        try
                        {
                            using (var dlg = new PDFFormFieldsDialog(pdfFile, passwordBytes, initialImages, Options.RealFields,
                                pdfFieldsClone, groups, readOnly, SelectedFieldName, ContextActivity, EditMode))
                            {
                                // The control's own read-only state is also passed on, apart from
                                // the group-based flag above.
                                dlg.ReadOnly = this.ReadOnly;
                                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                                {
                                    // user hit OK, so use the new output fields.
                                    var newOptions = new PDFFormFieldOptions(file.Value.InternalId,
                                        dlg.PDFFields, null, dlg.PDFGroups,
                                        this.Options.FlattenFields, this.Options.GenerateAppearances,
                                        this.Options.ReplaceNonBreakingSpaces,this.Options.Password);

                                    // Update Read Standard Metadata and RealFields
                                    var currentValue = this.Value as PDFFormFieldOptions;
                                    // RealFields and ReadStandardMetadata are copied from the
                                    // current value so the Equals check below only sees what the
                                    // dialog changed.
                                    newOptions.RealFields = currentValue.RealFields;
                                    newOptions.ReadStandardMetadata = currentValue.ReadStandardMetadata;

                                    // If they are different, save out off the data
                                    if (!newOptions.Equals(currentValue))
                                    {
                                        // Assigning Value runs OnValueChanged, which reloads the
                                        // list.
                                        this.Value = newOptions;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the dialog, such as a failed forced Load, are shown in a short
                // error dialog.
                ShortErrorDialog.ShowDialog(ex, Workflow.CommonWorkflowStrings.Error, this);
            }
            finally
            {
                // A forced full collection runs after every call, including the early returns
                // above.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            }
        }

        /// <summary>
        /// The PDF counts as changed when the field counts differ, or when any new field has no old
        /// field of the same name or has a different type. For example, old {A: Text, B: CheckBox}
        /// and new {A: Text, B: Text} return true at B. With duplicate names only the first match
        /// is compared.
        /// </summary>
        private bool HasPdfChanged(PDFFieldProxyCollection oldFields, PDFFieldCollection newFields)
        {
            if (oldFields.Count != newFields.Count)
            {
                return true;
            }

            foreach (var newField in newFields)
            {
                var oldField = oldFields.FirstOrDefault(x => x.Name == newField.Name);
                if (oldField == null)
                {
                    return true;
                }

                if (oldField.Type != newField.Type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clicks are ignored during Load. An earlier error starts the error flow, a selected
        /// attachment opens the field editor, and otherwise the attachment manager opens.
        /// </summary>
        private void HandleThumbnailClicked(object sender, EventArgs e)
        {
            if (this.isLoading == false)
            {
                if (this.LoadingError != null)
                {
                    HandleShowingError();
                }
                else if (this.uxAttachments.SelectedItem != null)
                {
                    EditPDFFields();
                }
                else
                {
                    ShowAttachmentManager();
                }
            }
        }

        /// <summary>
        /// Only password failures count here; HandleShowingError keeps asking for a password for
        /// these and shows every other error once.
        /// </summary>
        private bool IsLoadingError(Exception error)
        {
            return error != null && (
                error is InvalidPasswordException ||
                error is BadPasswordException);
        }

        /// <summary>
        /// Loops on password errors, asking for a password until the user cancels, the password
        /// works, or another kind of error appears; a server-not-found error triggers a forced
        /// reload and any other error is shown in a dialog.
        /// </summary>
        private void HandleShowingError()
        {
            bool addingPassword = true;
            bool firstError = true;
            // ShowPasswordDialog reloads synchronously on OK, so loadingError already holds the
            // new result when the condition is checked again.
            while (addingPassword && IsLoadingError(this.loadingError))
            {
                // When the error carries "IsOwnerPassword" data, the first prompt shows the
                // error's own message instead of the generic "enter a password" title, because
                // firstError is turned off before ShowPasswordDialog is called.
                if (firstError && this.loadingError != null && this.loadingError.Data.Contains("IsOwnerPassword"))
                {
                    firstError = false;
                }
                addingPassword = ShowPasswordDialog(firstError);
                firstError = false;
                // If they entered a password and clicked Ok, forward them onto the Edit mode.
                if (addingPassword && uxAttachments.SelectedItem != null && this.loadingError == null)
                {
                    // The password worked: the loop ends and the field editor opens.
                    addingPassword = false;
                    EditPDFFields();
                }
            }

            if (this.loadingError != null && this.loadingError is WorkflowServerNotFoundException)
            {
                // A forced synchronous reload; if it fails again, the new error is handled by the
                // check below.
                this.Load(false, true);
            }

            if (this.loadingError != null && !IsLoadingError(this.loadingError))
            {
                // Shown only for errors the password loop does not handle.
                ShortErrorDialog.ShowDialog(this.LoadingError, CommonWorkflowStrings.Error, this);
            }
        }

        /// <summary>
        /// Always cancels the record list's own editing, so every edit request goes to the PDF
        /// field dialog or, after a failed load, to the error flow.
        /// </summary>
        private void HandleEditRecords(object sender, RecordList.EditRecordEventArgs e)
        {
            if (this.loadingError != null)
            {
                HandleShowingError();
            }
            else
            {
                EditPDFFields();
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Fires when the contents of the the recordList changed
        /// by either a checkbox toggle or a reorder.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRecordContentChanged(object sender, EventArgs e)
        {
            // Ignored during Load, because the list is rebuilt then and would write back the same
            // data.
            if (this.isLoading == false)
            {
                // Groups are rebuilt from the records, so a group removed from the list is dropped
                // from the options.
                PDFFormFieldOptions newOptions = Options.Clone();
                newOptions.PDFGroups.Clear();

                IList<RecordList.Record> records = this.uxFields.Records;
                // Names of the fields still present in the list.
                HashSet<string> selectedFields = new HashSet<string>();
                foreach (var record in records)
                {
                    if (record.Tag is PDFFieldProxy) selectedFields.Add((record.Tag as PDFFieldProxy).Name);
                    else if (record.Tag is PDFFieldGroup) newOptions.PDFGroups.Add(record.Tag as PDFFieldGroup);
                }
                // A field is selected exactly when its record remains, so removing a record clears
                // its Selected flag without deleting the field.
                foreach (var field in newOptions.PDFFields)
                {
                    field.Selected = selectedFields.Contains(field.Name);
                }

                // Value is reassigned only on a real difference; assignment triggers a reload.
                if (!newOptions.Equals(this.Options))
                {
                    this.Value = newOptions;
                }
            }
        }

        /// <summary>
        /// Handles when the records change height.  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRecordsHeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // The control's height follows the list so the panel can lay out the next property
            // below it.
            this.Height = this.GetHeight(this.Width);
        }


        private void uxLoadingFieldsLabel_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            this.Height = this.GetHeight(this.Width);
        }

        /// <summary>
        /// A new attachment resets the options: the fields start empty, the previous fields are
        /// kept in the third constructor argument, and the password is cleared; flatten,
        /// appearance, space and metadata settings are carried over.
        /// </summary>
        private void HandleAttachmentSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var selectedItem = this.uxAttachments.SelectedItem as Display<WorkflowAttachmentFile>;
                var options = (PDFFormFieldOptions)this.Value;

                // Choosing the attachment that is already stored changes nothing.
                if (selectedItem != null && selectedItem.Value.InternalId != options.AttachmentId)
                {
                    // Set this as false to force a reload
                    Interlocked.Exchange(ref this.pdfSetInProgress, 0);
                    // Assigning Value runs OnValueChanged and so Load, which sees a new attachment
                    // and reloads the PDF.
                    this.Value = new PDFFormFieldOptions(
                        selectedItem.Value.InternalId,
                        new PDFFieldProxyCollection(),
                        options.PDFFields,
                        options.PDFGroups,
                        options.FlattenFields,
                        options.GenerateAppearances,
                        options.ReplaceNonBreakingSpaces,
                        null)
                    {
                        ReadStandardMetadata = options.ReadStandardMetadata,
                    };
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, CommonWorkflowStrings.Error, this);
            }
        }

        private void HandleBrowseClicked(object sender, EventArgs e)
        {
            ShowAttachmentManager();
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Flips forFieldReader only when the requested mode differs, then sets the subject
        /// captions and the ignored field types for the mode; the constructor calls it once.
        /// </summary>
        private void SetEditMode(PDFFormFieldEditMode editMode)
        {
            if (this.EditMode != editMode)
            {
                this.forFieldReader = !forFieldReader;
            }
            if (forFieldReader)
            {
                // Reader mode shows a default-value column; writer mode shows an assign-value
                // column. Both have a page column.
                this.uxFields.Subjects = new string[] { string.Format("{0}:", Workflow.Resources.PDFFields_DefaultValue), Workflow.Resources.PDFFields_PageValue };
            }
            else
            {
                this.uxFields.Subjects = new string[] { Workflow.Resources.PDFFields_AssignValue, Workflow.Resources.PDFFields_PageValue };
            }


            // Always types to ignore, not supported by this activity.
            fieldTypesToIgnore.Add(PDFFieldType.Unknown);
            // Unknown and push-button fields are skipped in both modes.
            fieldTypesToIgnore.Add(PDFFieldType.PushButton);

            // Additional types to ignore, depending on mode.
            if (!forFieldReader)
            {
                // Writer mode also skips signature fields.
                fieldTypesToIgnore.Add(PDFFieldType.Signature);
            }
        }

        /// <summary>
        /// May be called from the loading worker, so it marshals itself to the UI thread; a failure
        /// while swapping images becomes the loading error.
        /// </summary>
        private void SetThumbnailImage(Image image, PictureBoxSizeMode sizeMode = PictureBoxSizeMode.StretchImage)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Image, PictureBoxSizeMode>(SetThumbnailImage), image, sizeMode);
                return;
            }
            try
            {
                this.uxThumbnail.SizeMode = sizeMode;
                var oldImage = this.uxThumbnail.Image;
                // The old image is detached before it is disposed so the picture box never holds a
                // disposed image.
                this.uxThumbnail.Image = null;
                if (oldImage != null)
                {
                    oldImage.Dispose();
                }
                this.uxThumbnail.Image = image;
            }
            catch (Exception ex)
            {
                this.LoadingError = ex;
            }
        }

        /// <summary>
        /// Fills the combo box on demand with PDF attachments of the root activity, synchronized
        /// first so the list is current; attachments with other extensions are left out.
        /// </summary>
        private void HandleDelayLoadAttachments(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // When the attachment manager would normally be displayed, we will update our local list instead.
            IActivityProxyEx pxyActivity = this.Context.Instance as IActivityProxyEx;
            IAttachedPropertyContainer container = pxyActivity.RootActivity as IAttachedPropertyContainer;
            if (container != null)
            {
                var options = new PropertyDesignerOptions(this);
                options.ContextActivity = pxyActivity;
                IAttachedPropertyCollection collection = AttachedPropertyUtils.SynchronizeAttachments(container, options, true);
                if (collection != null)
                {
                    foreach (WorkflowAttachmentFile file in collection)
                    {
                        // The extension check ignores case, so ".PDF" is also listed.
                        if (string.Equals(file.Extension, ".pdf", StringComparison.OrdinalIgnoreCase))
                        {
                            var item = new Display<WorkflowAttachmentFile>(file, file.ToString());
                            e.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from Options: selected fields first, then all groups. records and tags
        /// grow together, so record i gets tag i, which SelectedFieldName and
        /// HandleRecordContentChanged rely on.
        /// </summary>
        private void UpdateListView()
        {
            this.uxFields.ClearRecords(false);
            if (this.Fields != null)
            {
                var records = new List<Pair<string, object[]>>();
                var tags = new List<object>();
                foreach (PDFFieldProxy field in this.Fields)
                {
                    if (field.Selected)
                    {
                        // Reader mode shows the field's token name and writer mode its caption;
                        // PDFUtility supplies the displayed value for the mode.
                        string subject = this.forFieldReader ? field.TokenName : field.Caption;
                        string value = PDFUtility.GetFieldDisplayValue(field, this.forFieldReader);
                        string page = field.Page.ToString();

                        records.Add(new Pair<string, object[]>(subject, new string[]
                        {
                            value,
                            page,
                        }));
                        tags.Add(field);
                    }
                }

                foreach (PDFFieldGroup group in this.Groups)
                {
                    string subject = string.Format(Resources.PDFFields_GroupCaptionFormat, group.Name, group.Regex);
                    string value = group.Value;
                    // A group page of -1 is shown as all pages.
                    string page = group.Page != -1 ? group.Page.ToString() : Resources.PDFFields_AllPages;
                    records.Add(new Pair<string, object[]>(subject, new string[]
                    {
                        value,
                        page,
                    }));
                    tags.Add(group);
                }

                this.uxFields.AddRecordRange(records.ToArray(), tags.ToArray());
            }

            // Layout is updated even when Fields is null, so an empty list is still laid out.
            this.uxFields.UpdateLayout(true);
        }

        /// <summary>
        /// Called when the user is done adding their attachment and is ready to browse for a PDF file.
        /// </summary>
        private void ShowAttachmentManager()
        {
            // Opens the attachment manager limited to PDF files, refills the combo box from the
            // attachments that remain afterwards, selects the chosen or current file, and reloads
            // the PDF when the file stays the same.
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    IAttachedPropertyContainer container = this.PropertyContainer;

                    if (container != null)
                    {
                        PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                        options.ContextActivity = this.Context.Instance as IActivityProxyEx;
                        // Attachments are synchronized before the manager opens so it shows the
                        // current list.
                        IAttachedPropertyCollection collection = AttachedPropertyUtils.SynchronizeAttachments(container, options, true);
                        IAttachedProperty isSelectedFile = null;

                        options.ReadOnly = this.ReadOnly;
                        options.DesignerOptions = new WorkflowAttachmentOptions(
                            ".pdf",
                            CommonWorkflowSR.Files.PDFFileFilter,
                            Resources.PDFFileBrowse);
                        isSelectedFile = AttachedPropertyUtils.ShowManager(
                            container,
                            ContextActivity,
                            options,
                            new GenericManagerOptions(Resources.PDFAttachmentInstructionText),
                            collection);
                        // Read again because the user may have added or removed attachments in the
                        // manager.
                        collection = AttachedPropertyUtils.GetAttachments(container);
                        this.uxAttachments.Items.Clear();
                        // The list was filled here, so it is marked loaded and the delayed load is
                        // not repeated.
                        this.uxAttachments.IsDataLoaded = true;
                        foreach (WorkflowAttachmentFile property in collection)
                        {
                            if (string.Equals(property.Extension, ".pdf", StringComparison.OrdinalIgnoreCase))
                            {
                                WorkflowAttachmentFile file = property;
                                var item = new Display<WorkflowAttachmentFile>(file, file.ToString());
                                this.uxAttachments.Items.Add(item);
                            }
                        };

                        IAttachedPropertyActivity<WorkflowAttachmentFile> activity = options.ContextActivity as IAttachedPropertyActivity<WorkflowAttachmentFile>;
                        WorkflowAttachmentFile selectedFile = isSelectedFile as WorkflowAttachmentFile;
                        // The file the activity currently points to, or null when it has no id.
                        WorkflowAttachmentFile oldFile = string.IsNullOrEmpty(activity.AttachedPropertyId) ? null : collection.GetProperty(activity.AttachedPropertyId) as WorkflowAttachmentFile;
                        if (oldFile != null && !string.Equals(oldFile.Extension, ".pdf", StringComparison.OrdinalIgnoreCase))
                        {
                            oldFile = null;
                        }
                        // Neither a chosen nor a current PDF: the combo box is cleared.
                        if (oldFile == null && selectedFile == null)
                        {
                            this.uxAttachments.SelectedItem = null;
                        }
                        else
                        {
                            var reloadFile = false;
                            // A non-null choice that differs from the current file, or has another
                            // Version, switches the selection to it. Otherwise the current file
                            // stays and is reloaded: for example, a null choice with a current PDF
                            // reloads that PDF.
                            if ((selectedFile != oldFile && selectedFile != null) || (selectedFile != null && selectedFile.Version != oldFile.Version))
                            {

                                // The selection was changed, so we need to reload our form fields
                                oldFile = selectedFile;
                            }
                            else
                            {
                                reloadFile = true;
                            }

                            var item = new Display<WorkflowAttachmentFile>(oldFile, oldFile.ToString());
                            this.uxAttachments.SelectItem(item, true);
                            if (reloadFile)
                            {
                                // Synchronous, and without the equivalence check in Load, so a
                                // file updated in the manager is downloaded again.
                                ReloadPDFFile(oldFile.InternalId, oldFile, false, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, CommonWorkflowStrings.Error, this);
            }
        }

        /// <summary>
        /// Virtual so subclasses can supply the attachment another way; returns null for an empty
        /// id or when there is no attachment collection.
        /// </summary>
        protected virtual WorkflowAttachmentFile GetAttachmentFile(string attachmentId)
        {
            if (!string.IsNullOrEmpty(attachmentId))
            {
                WorkflowAttachmentFileCollection collection = this.PropertyCollection;
                if (collection != null)
                {
                    return collection.GetProperty(attachmentId);
                }
            }
            return null;
        }

        /// <summary>
        /// With a PDF attached, opens the field editor, or the error flow after a failed load;
        /// without one, focus goes to the attachment combo box.
        /// </summary>
        public override void EditProperty()
        {
            PDFFormFieldOptions options = (PDFFormFieldOptions)this.Value;
            WorkflowAttachmentFile file = this.GetAttachmentFile(options.AttachmentId);
            if (file != null)
            {
                if (loadingError != null)
                {
                    this.HandleShowingError();
                }
                else
                {
                    EditPDFFields();
                }
            }
            else
            {
                this.uxAttachments.Select();
            }

            base.EditProperty();
        }

        /// <summary>
        /// Moves focus on each call: from the combo box or browse button to the list, from the list
        /// to the next property, and from anywhere else to the combo box.
        /// </summary>
        public override void EditValue()
        {
            if (uxAttachments.ContainsFocus || uxBrowseButton.ContainsFocus)
            {
                uxFields.Focus();
            }
            else if (uxFields.ContainsFocus)
            {
                SelectNextProperty();
            }
            else
            {
                uxAttachments.Select();
            }
        }

        /// <summary>
        /// Always treats the proposed value as equivlant.
        /// </summary>
        /// <param name="currentValue">The Current Options Object</param>
        /// <param name="equivlantValue">The Proposed Options Object</param>
        /// <returns></returns>
        protected override bool OnEquivlantValueSet(object currentValue, object equivlantValue)
        {
            // Returning true for every proposed value.
            return true;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // This shouldn't happen, however, we could
            // accidentally cause problems.
            if (this.uxFields != null && this.uxFields.Width != this.Width)
            {
                // The list is kept exactly as wide as the control.
                this.uxFields.Width = this.Width;
            }
        }

        /// <summary>
        /// Clears the error, shows the loading message and progress animation, then runs
        /// ReloadPDFInternal inline or on the thread pool. onlyReloadThumbnail skips the field
        /// reload and leaves the loading message alone.
        /// </summary>
        private void ReloadPDFFile(string attachmentId, WorkflowAttachmentFile file, bool onlyReloadThumbnail, bool async = true)
        {
            // Cleared first so a stale error does not remain if this load succeeds.
            this.LoadingError = null;
            try
            {
                if (!onlyReloadThumbnail)
                {
                    SetShowLoading(Resources.PDFFieldActivity_LoadingFields);
                }
                // Assigned before loading starts, so Load can build its combo box item from it
                // right after this returns.
                this.attachmentFile = file;
                this.SetThumbnailImage(WorkflowResources.CircularProgressAnimation, PictureBoxSizeMode.CenterImage);
                if (async)
                {
                    // Exceptions on the worker are caught inside ReloadPDFInternal and stored in
                    // LoadingError, not thrown here.
                    ThreadPool.QueueUserWorkItem(
                        (param) => { ReloadPDFInternal(attachmentId, onlyReloadThumbnail); });
                }
                else
                {
                    ReloadPDFInternal(attachmentId, onlyReloadThumbnail);
                }

            }
            catch
            {
                // loadingEvent gets set in ReloadPDFInternal. If that was skipped, release anyone
                // waiting on it, otherwise EditPDFFields would keep waiting for it.
                if (!loadingEvent.IsSet)
                {
                    try
                    {
                        loadingEvent.Set();
                    }
                    catch
                    {

                    }
                }
                // The caller, such as Load or ShowAttachmentManager, handles the exception after
                // the event is released.
                throw;
            }
        }

        /// <summary>
        /// Downloads the attachment, reads its fields into Options, refreshes the list, then
        /// renders the first-page thumbnail; any failure becomes LoadingError with an error icon.
        /// </summary>
        private void ReloadPDFInternal(string attachmentId, bool onlyReloadThumbnail)
        {
            // Only one load runs at a time: if the flag is already 1 this call does nothing and
            // leaves the event to the running load.
            if (Interlocked.CompareExchange(ref this.pdfSetInProgress, 1, 0) == 0)
            {
                // From here until it is set again, EditPDFFields waits.
                this.loadingEvent.Reset();
                bool loadingEventSet = false;
                try
                {
                    {
                        var collection = this.PropertyCollection;
                        if (collection == null)
                        {
                            // These checks throw into the catch below, so a missing collection, a
                            // missing attachment or an Id of zero or less ends as a loading error.
                            throw new ArgumentNullException("collection");
                        }
                        var attachment = collection.GetProperty(attachmentId);
                        if (attachment == null)
                        {
                            throw new ArgumentNullException("attachment");
                        }
                        if (attachment.Id <= 0)
                        {
                            throw new ArgumentOutOfRangeException(
                                "Id", attachment.Id, "The attachment id is out of range.");
                        }

                        int seed;
                        // Each download gets a new seed; the seed is compared below to detect a
                        // newer download.
                        string pdfFile = DownloadAttachedPDF(attachment.Id, out seed);
                        // Deletes the previous temp PDF unless the path is the same.
                        SetLastDownloadFile(pdfFile);

                        if (pdfFile == null)
                        {
                            throw WER.NewInvalidOperationException(Workflow.WER.DocumentToDownloadForTemplateFileNotFound);
                        }
                        if (!File.Exists(pdfFile))
                        {
                            throw new FileNotFoundException(null, pdfFile);
                        }

                        // Load up the fields
                        if (!onlyReloadThumbnail)
                        {
                            // Changes Options directly: RealFields, and PDFFields when the fields
                            // differ.
                            this.LoadPdfFields(pdfFile, this.Options.PasswordBytes);
                            // tempFileSeed is static and shared by every instance. If this load
                            // got seed 4 and another download has since raised it to 5, this load
                            // stops here; the finally block still sets the event and clears the
                            // flag.
                            if (tempFileSeed != seed)
                            {
                                // Abort, this is not the latest PDF file the seed is now on
                                return;
                            }
                            if (InvokeRequired)
                            {
                                // Record list changes have to run on the UI thread.
                                Invoke(new Action(UpdateListView));
                            }
                            else
                            {
                                UpdateListView();
                            }
                            // An empty message hides the label and shows the list again.
                            this.SetShowLoading(string.Empty);
                        }
                        // Set before the thumbnail is rendered, so EditPDFFields can open the
                        // dialog without waiting for rendering.
                        this.loadingEvent.Set();
                        loadingEventSet = true;

                        if (tempFileSeed != seed)
                        {
                            // Abort, this is not the latest PDF file the seed is now on
                            return;
                        }

                        // The first page is rendered at 96 dpi and the page count comes back
                        // through the out argument.
                        using (Bitmap bitmap = PDFPageImages<PDFFieldCollection>.GetFirstPageImage(out this.pageCount, pdfFile, this.Options.PasswordBytes, !this.forFieldReader, 96f))
                        {
                            if (tempFileSeed != seed)
                            {
                                // Abort, this is not the latest PDF file the seed is now on
                                return;
                            }
                            if (bitmap == null && !File.Exists(pdfFile))
                            {
                                throw new FileNotFoundException(null, pdfFile);
                            }
                            if (bitmap != null)
                            {
                                // The thumbnail is a new image scaled to the picture box size; the
                                // full bitmap is disposed when the using block ends.
                                this.SetThumbnailImage(bitmap.GetThumbnailImage(this.uxThumbnail.Width, this.uxThumbnail.Height, null, IntPtr.Zero));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is stored first, which shows its message in the loading label;
                    // then the error icon replaces the thumbnail.
                    this.LoadingError = ex;
                    using (Icon icon = new Icon(Workflow.WorkflowResources.ErrorIcon, 48, 48))
                    {
                        SetThumbnailImage(icon.ToBitmap(), PictureBoxSizeMode.CenterImage);
                    }
                }
                finally
                {
                    // The event is released on every path, including errors and seed aborts, so
                    // waiters are not held.
                    if (!loadingEventSet)
                    {
                        try
                        {
                            loadingEvent.Set();
                        }
                        catch
                        {

                        }
                    }
                    // Cleared last, allowing the next load.
                    Interlocked.Exchange(ref this.pdfSetInProgress, 0);
                }
            }
        }

        /// <summary>
        /// Reads the PDF fields into RealFields and merges them with the user's earlier data:
        /// OldFields, left after an attachment change, when present, otherwise the current
        /// PDFFields.
        /// </summary>
        private void LoadPdfFields(string pdfFile, byte[] passwordBytes)
        {
            // Get the current field data:
            PDFFieldProxyCollection oldFields = (this.Options.OldFields == null ? this.Options.PDFFields : this.Options.OldFields);

            // Reload the PDFField data:
            this.Options.RealFields = new PDFFieldCollection(pdfFile, this.fieldTypesToIgnore, passwordBytes);

            PDFFieldProxyCollection newFields;
            // Nothing to keep yet: the proxies are built from the PDF fields alone.
            if (oldFields.Count == 0)
            {
                // This is the first time the data was loaded
                newFields = new PDFFieldProxyCollection(this.Options.RealFields, null);
            }
            else if (this.Options.OldFields != null || this.HasPdfChanged(oldFields, this.Options.RealFields))
            {
                // The fields did change, so we need to update
                newFields = new PDFFieldProxyCollection(this.Options.RealFields, oldFields);
            }
            else
            {
                // Same names and types as before and no OldFields: the existing PDFFields stay as
                // they are.
                return;
            }
            // Merged proxies are stored in tab order and OldFields is cleared, so later reloads
            // merge with PDFFields.
            newFields.Sort(PDFFieldProxyCompareOptions.FieldTabOrder);
            this.Options.PDFFields = newFields;
            this.Options.OldFields = null;
        }

        /// <summary>
        /// An empty or null message shows the list and hides the label; any other text hides the
        /// list and shows the text. It runs on the UI thread and resizes the control afterwards.
        /// </summary>
        private void SetShowLoading(string message)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string>(SetShowLoading), message);
                return;
            }

            bool isDone = string.IsNullOrEmpty(message);
            this.uxFields.Visible = isDone;
            // The label gets a single space instead of an empty string while hidden.
            this.uxLoadingFieldsLabel.Text = string.IsNullOrEmpty(message) ? " " : message;
            this.uxLoadingFieldsLabel.Visible = !isDone;
            this.uxFields.UpdateLayout(true);
            this.Height = GetHeight(this.Width);
        }

        /// <summary>
        /// Shared by all instances and raised once per download; ReloadPDFInternal compares it with
        /// its own seed to find superseded loads.
        /// </summary>
        private static int tempFileSeed;
        /// <summary>
        /// Accepts "pdf" with or without a dot, in any case, and downloads into the designer temp
        /// folder, which is created with makeEmpty set. The name joins version, UUID and seed, so
        /// version 3 with seed 7 gives "3_&lt;UUID&gt;_7.pdf". Other extensions throw.
        /// </summary>
        private string DownloadAttachedPDF(int attachmentId, out int seed)
        {
            var attachment = Actions.ActivityActions.GetAttachment(attachmentId);

            if (string.Equals(attachment.Extension, ".pdf", StringComparison.OrdinalIgnoreCase) || string.Equals(attachment.Extension, "pdf", StringComparison.OrdinalIgnoreCase))
            {
                string folder = CommonWorkflowSR.Files.CreateDesignerTempFolder("PDFEditControl", createChildFolder: true, makeEmpty: true);
                seed = Interlocked.Increment(ref tempFileSeed);
                string tempFile = string.Format("{0}_{1}_{2}.pdf", attachment.Version, attachment.UUID, seed);
                string path = Path.Combine(folder, tempFile);
                attachment.Connection.Application.Cache.DownloadAttachmentFile(attachment, path, true);
                return path;
            }
            else
            {
                throw WER.NewInvalidOperationException(Workflow.WER.InvalidFileTypeForThisPropertyEditor);
            }
        }

        /// <summary>
        /// Sets the last downloaded file.  Usually this would be called in the dispose of the PDFPages... Action. However, the Thumbnail also uses the file and does not have an RemovePDFDocument function you can call.
        /// </summary>
        /// <param name="pdfFile">The file that was recently downloaded.</param>
        private void SetLastDownloadFile(string pdfFile = null)
        {
            // The previous file is deleted unless it has the same path, compared without case;
            // deletion failures are ignored and the new path is stored anyway. Passing null
            // deletes the last file and clears the path.
            if (!string.IsNullOrEmpty(this.downloadedFilePath) && File.Exists(this.downloadedFilePath))
            {
                if (string.Equals(pdfFile, this.downloadedFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    // It's the same file, so don't waste time deleting and readding
                    return;
                }

                try
                {
                    File.Delete(this.downloadedFilePath);
                }
                catch
                { }
            }
            this.downloadedFilePath = pdfFile;
        }

        /// <summary>
        /// Returns whether the user pressed OK. On OK the password is stored in Options and a
        /// synchronous Load runs; that Load reloads because LoadingError is still set, so the
        /// caller sees the new result.
        /// </summary>
        private bool ShowPasswordDialog(bool isFirstError)
        {
            using (PasswordDialog dlg = new PasswordDialog(false))
            {
                // Help keyword for the dialog's help lookup.
                dlg.HelpKeyword = "Passwords for PDFs";
                if (isFirstError)
                {
                    dlg.Text = Resources.PDFFieldActivity_EnterAPassword;
                }
                else if (this.loadingError != null)
                {
                    dlg.Text = this.loadingError.Message;
                }

                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    this.Options.Password = dlg.Password;
                    this.Load(false, false);
                }

                return dlg.DialogResult == DialogResult.OK;
            }
        }


        private void uxRefreshPDF_Click(object sender, EventArgs e)
        {
            // A forced reload on the thread pool downloads and reads the PDF again even when the
            // attachment has not changed.
            this.Load(true, true);
        }

        #endregion

        private void uxLoadingFieldsLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only a failed load, and not one still running, makes the loading label act as a link
            // into the error flow.
            if (this.isLoading == false && this.LoadingError != null)
            {
                HandleShowingError();
            }
        }
    }
}
