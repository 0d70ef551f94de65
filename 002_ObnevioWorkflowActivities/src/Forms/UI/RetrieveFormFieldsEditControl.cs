namespace Obnevio.Workflow.Activities.Forms.UI
{
    using Obnevio.Collections;
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;
    using Obnevio.Workflow.Objects;
    using Obnevio.Workflow.Objects.Forms;
    using Obnevio.Workflow.UI;
    using Obnevio.UI;
    using Obnevio.UI.EditPanel;
    using Obnevio.UI.Properties;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Edit control for editing RetrieveFormFields Activity Fields.
    /// </summary>
    public class RetrieveFormFieldsEditControl : RichTextBoxEditControl
    {
        private const string FormNameFontKey = "FormNameFontKey";

        /// <summary>
        /// The webservice id at the time data was loaded.
        /// </summary>
        private string webServiceIdAtTimeOfDataLoad = Guid.Empty.ToString();

        /// <summary>
        /// List containing fields to include.
        /// </summary>
        private FormAttributeInfo[] fieldsToInclude = new FormAttributeInfo[0];

        private bool isLoading = false;

        /// <summary>
        /// Flag that is set to true the refresh button is clicked, so we know whether to retain the selected value
        /// when the data is refreshed.
        /// </summary>
        private bool refreshClicked = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private ComboBoxEx uxProcess;

        private FlatButton uxRefresh;

        private Panel uxProcessContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveFormFieldsEditControl"/> class.
        /// </summary>
        public RetrieveFormFieldsEditControl()
        {
            this.InitializeComponent();
            this.BlankValueMessage = Resources.RetrieveFormFieldValue_SelectFields;

            // The bitmap is copied out of the icon, so the icon can be disposed straight away.
            using (Icon refreshIcon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = refreshIcon.ToBitmap();
            }

            // The process selector panel is placed inside the base control's container so it
            // appears together with the value text.
            this.Container.Controls.Add(this.uxProcessContainer);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrieveFormFieldsEditControl"/> class.
        /// </summary>
        /// <param name="forPosting">Whether the property is for a Post Form Field activity.</param>
        public RetrieveFormFieldsEditControl(bool forPosting)
            : this()
        {
            this.ForPosting = forPosting;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include fields that can only be edited from the Forms Designer or web portal.
        /// </summary>
        public bool ForPosting
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the expected value type.  Will show a message about the expected value type if the value is not
        /// the correct type.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(ObnevioFormFieldOptions); }
        }

        private WorkflowWebService WebService
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                {
                    IActivityProxyEx activityProxyEx = (IActivityProxyEx)this.Context.Instance;
                    return activityProxyEx.GetWebService();
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the currently selected Form.
        /// </summary>
        private ObnevioFormBusinessProcessReferenceOptions SelectedForm
        {
            get
            {
                if (this.uxProcess.SelectedItem == null)
                {
                    return null;
                }

                return ((Display<ObnevioFormBusinessProcessReferenceOptions>)this.uxProcess.SelectedItem).Value;
            }
        }

        /// <summary>
        /// Loads data based on the current context.  Called from the base class when the context is changed.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2004:RemoveCallsToGCKeepAlive", Justification = "The object is passed as parameter, so it needs to remain in scope during the call.")]
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.RefreshContext();
            // Any pending refresh request is dropped on a context change, so a reload for a new
            // activity never re-matches against the previous selection.
            this.refreshClicked = false;
            this.uxProcess.IsDataLoaded = false;
        }

        /// <summary>
        /// Saves data back to the activity and updates the value in the properties panel.  Called when the user changes the data
        /// in the edit control.
        /// </summary>
        public override void Save()
        {
            base.Save();
            this.refreshClicked = false;

            ObnevioFormFieldOptions options = new ObnevioFormFieldOptions();
            options.Form = this.SelectedForm;
            options.AddRange(this.fieldsToInclude);

            // The value is assigned only when it actually differs, which avoids a value change
            // round trip; OnValueChanged calls Load, and Load can change the combo box selection,
            // which triggers Save again.
            if (!options.Equals((ObnevioFormFieldOptions)this.Value))
            {
                this.Value = options;
            }
        }

        /// <summary>
        /// Load current values from selected activity.
        /// </summary>
        public override void Load()
        {
            base.Load();

            this.refreshClicked = false;
            // isLoading is set for the duration of Load and is reset in the finally block, so it
            // is always cleared even if the cast or selection throws.
            this.isLoading = true;

            try
            {
                // The value is expected to be a non-null ObnevioFormFieldOptions; a null value
                // would fail at ToArray.
                ObnevioFormFieldOptions options = (ObnevioFormFieldOptions)this.Value;
                this.fieldsToInclude = options.ToArray();

                // Both a missing form and an empty reference clear the selection, so the combo box
                // shows its prompt instead of a blank entry.
                if (options.Form == null || options.Form.IsEmptyReference)
                {
                    this.uxProcess.SelectedItem = null;
                }
                else
                {
                    Display<ObnevioFormBusinessProcessReferenceOptions> item;
                    item = new Display<ObnevioFormBusinessProcessReferenceOptions>(options.Form, options.Form.ProcessName);
                    // The item is built from the stored name, so a selection can be shown before
                    // the list has been delay loaded from the server.
                    this.uxProcess.SelectItem(item, true);
                }

                this.UpdateEnabledState();
                this.UpdateValueText();
            }
            finally
            {
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Updates the user interface based on the change to the context.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2004:RemoveCallsToGCKeepAlive", Justification = "The context is passed to another function as a parameter, so it needs to remain in scope during the call.")]
        public override void RefreshContext()
        {
            base.RefreshContext();

            string newWebServiceId = Guid.Empty.ToString();
            if (this.Context != null && this.Context.Instance is IAttachedPropertyActivity<WorkflowWebService>)
            {
                newWebServiceId = ((IAttachedPropertyActivity<WorkflowWebService>)this.Context.Instance).AttachedPropertyId;
            }

            // An empty recorded ID means nothing has been loaded yet, so the list is always marked
            // stale in that case, as well as when the service changes.
            if (this.webServiceIdAtTimeOfDataLoad == Guid.Empty.ToString() || this.webServiceIdAtTimeOfDataLoad != newWebServiceId)
            {
                // Only refresh the data if the Web Service ID has changed
                this.uxProcess.IsDataLoaded = false;
            }

            this.UpdateBlankValueMessage();
            this.UpdateEnabledState();
        }

        /// <summary>
        /// Occurs when the value changes.
        /// </summary>
        /// <param name="e">The property value changed event arguments for the value.</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        /// <summary>
        /// Shows the dialog for the Fields Property.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Obnevio.Workflow.ShortErrorDialog.ShowMessageBox(System.String,System.String,System.Windows.Forms.MessageBoxButtons,System.Windows.Forms.MessageBoxIcon,System.Windows.Forms.IWin32Window)", Justification = "MessageBox does not need to be localized since it represents an application issue.")]
        [SuppressMessage("Microsoft.Reliability", "CC0004:CatchCastExceptions", Justification = "All exceptions must be displayed to the user.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions must be displayed to the user.")]
        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (SelectFormFieldsDialog dialog = new SelectFormFieldsDialog())
                {
                    ObnevioFormFieldOptions options = (ObnevioFormFieldOptions)this.Value;

                    Cursor.Current = Cursors.WaitCursor;
                    WorkflowWebService webService = this.WebService;
                    // Without a web service, the editor instead tries to open the WebServiceId
                    // property editor found on an enclosing PropertyEditPanelContainer; any
                    // failure there, including a missing container or panel, is ignored and the
                    // editor simply closes.
                    if (webService == null)
                    {
                        if (!this.ReadOnly)
                        {
                            try
                            {
                                PropertyEditPanelContainer propertyEditPanelContainer = null;
                                for (Control parent = this.Parent; parent != null; parent = parent.Parent)
                                {
                                    if (parent is PropertyEditPanelContainer)
                                    {
                                        propertyEditPanelContainer = (PropertyEditPanelContainer)parent;
                                        break;
                                    }
                                }

                                PropertyEditPanel webServicePropertyPanel = propertyEditPanelContainer.FindPropertyPanel("WebServiceId");
                                webServicePropertyPanel.EditControl.EditProperty();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        Cursor.Current = Cursors.Default;
                        return;
                    }

                    var form = options.Form;
                    // With no form chosen, the process drop-down is opened so the user picks a
                    // form first; in read-only mode nothing happens.
                    if (form == null)
                    {
                        if (!this.ReadOnly)
                        {
                            this.uxProcess.DroppedDown = true;
                        }

                        Cursor.Current = Cursors.Default;
                        return;
                    }

                    using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    {
                        WebServiceReference webServiceReference = connection.Settings.WebServices.GetItem(webService.Name);
                        ObnevioFormBusinessProcess businessProcess = new ObnevioFormBusinessProcess(connection, form.ProcessId, form.ProcessName, webServiceReference);
                        var allAttributes = businessProcess.GetAllAttributes();

                        // Only fields that can be picked for this mode are offered; when none can,
                        // the message below explains why instead of opening an empty dialog.
                        var attributes = allAttributes.WhereFieldsAreSelectableInEditor(this.ForPosting);
                        if (!attributes.IsEmpty())
                        {
                            dialog.Initialize(attributes);
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentCulture, Resources.RetrieveFormFields_NoFields, form.ProcessName);
                            // For posting, the message distinguishes fields of selectable types
                            // that are otherwise excluded from a process that has no postable
                            // field types at all.
                            if (this.ForPosting && allAttributes.Any())
                            {
                                if (allAttributes.WhereFieldsAreSelectableTypes(this.ForPosting).Any())
                                {
                                    message = Resources.NoFormsFieldsAvailable_EarlierVersion;
                                }
                                else
                                {
                                    message = Resources.NoFormFieldsAvailable;
                                }
                            }

                            RtlMessageBox.Show(this, message, Resources.RetrieveFormFields_NoFieldsTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }

                    dialog.FieldsToInclude = options.ToArray();
                    dialog.ReadOnly = this.ReadOnly;
                    // The selection is saved only on OK; cancelling leaves the stored fields
                    // untouched.
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        this.fieldsToInclude = dialog.FieldsToInclude;
                        this.Save();
                    }
                }
            }
            catch (Exception exc)
            {
                ShortErrorDialog.ShowDialog(exc, this);
            }
        }

        /// <summary>
        /// Occurs when the isReadOnly property changes.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            WorkflowWebService webService = this.WebService;
            // The process list is usable only when a web service is attached and the control is
            // editable; UpdateEnabledState applies the same rule to the refresh button.
            this.uxProcess.Enabled = webService != null && !this.ReadOnly;
            this.uxRefresh.Visible = !this.ReadOnly;

            // In read-only mode the refresh button is hidden, so the combo box takes the full
            // width; otherwise it leaves room for the button and its margins.
            this.uxProcess.Width = this.ReadOnly ? this.Width : this.Width - this.uxRefresh.Width - this.uxRefresh.Margin.Left - this.uxProcess.Margin.Right;
        }

        /// <summary>
        /// Called after the context has changed.  Initializes the writer.
        /// </summary>
        /// <param name="writer">The Rtf writer to use.</param>
        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetFont(RetrieveFormFieldsEditControl.FormNameFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
        }

        /// <summary>
        /// Writes the value text.
        /// </summary>
        /// <param name="writer">The Rtf writer.</param>
        /// <param name="showBlankValueMessage">Set to true to display blank value message.</param>
        [SuppressMessage("Microsoft.Mobility", "CA1601:DoNotUseTimersThatPreventPowerStateChanges", Justification = "Keeping the machine awake is desirable in this case.")]
        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            ObnevioFormFieldOptions options = (ObnevioFormFieldOptions)this.Value;
            // The blank value message is shown only when no fields are selected, even if a form
            // has been chosen.
            showBlankValueMessage = options.Count == 0;

            List<FormAttributeInfo> allFields = new List<FormAttributeInfo>(options);
            // Sorting by form and then by field name keeps each form's fields contiguous, which
            // the heading logic below relies on to print each form name once.
            allFields.Sort(SortByFormAndField);
            string currentFormName = null;

            // First pass counts each form/field display key so that the second pass can append the
            // attribute name only to labels that collide; for example two "Total" fields on form
            // "Order" render as "Total - Attr1" and "Total - Attr2".
            Dictionary<string, int> uniqueNamesCount = new Dictionary<string, int>();
            for (int i = 0; i < allFields.Count; i++)
            {
                FormAttributeInfo fieldInfo = allFields[i];

                string formFieldName = fieldInfo.ToString();
                // The key combines the form name with the display text, so the same label on
                // different forms is not treated as a duplicate.
                string specialFormAttributeKey = string.Format("{0}/{1}", fieldInfo.FormName, formFieldName);

                int nameOccurrences;
                if (!uniqueNamesCount.TryGetValue(specialFormAttributeKey, out nameOccurrences))
                {
                    uniqueNamesCount[specialFormAttributeKey] = 1;
                }
                else
                {
                    uniqueNamesCount[specialFormAttributeKey] = nameOccurrences + 1;
                }
            }

            for (int i = 0; i < allFields.Count; i++)
            {
                bool hasAddedNewLine = true;

                FormAttributeInfo fieldInfo = allFields[i];
                // Fields with an empty form name never start a new heading; they are listed under
                // whatever heading came before them.
                if (currentFormName != fieldInfo.FormName && !string.IsNullOrEmpty(fieldInfo.FormName))
                {
                    currentFormName = fieldInfo.FormName;
                    hasAddedNewLine = true;
                    // Between form groups, two line breaks leave a blank gap before the next bold
                    // heading; the first heading needs none.
                    if (i > 0)
                    {
                        writer.AddLineBreak();
                        writer.AddLineBreak();
                    }

                    writer.Add(currentFormName, RtfWriter.DefaultColorKey, RetrieveFormFieldsEditControl.FormNameFontKey);
                    // Only the very first heading gets its own line break here; later fields get
                    // theirs in the block below, which also inserts the small spacer line.
                    if (i == 0)
                    {
                        writer.AddLineBreak();
                        hasAddedNewLine = false;
                    }
                }

                if (i > 0)
                {
                    if (!hasAddedNewLine)
                    {
                        writer.AddLineBreak();
                    }

                    hasAddedNewLine = false;

                    // Add a very small line to provide some extra space, since AddLineBreak will split it up into two pars
                    // automatically, instead of adding an empty line.
                    writer.Add(" ", RtfWriter.DefaultColorKey, "MiniLineBreakFontKey");
                    writer.AddLineBreak();
                }

                string formattedName = fieldInfo.ToString();
                string specialFormAttributeKey = string.Format("{0}/{1}", fieldInfo.FormName, formattedName);
                int nameOccurrences = 0;
                if (uniqueNamesCount.TryGetValue(specialFormAttributeKey, out nameOccurrences) && nameOccurrences > 1)
                {
                    formattedName = string.Format("{0} - {1}", formattedName, fieldInfo.AttributeName);
                }

                writer.Add(formattedName);
            }
        }

        private static int SortByFormAndField(FormAttributeInfo x, FormAttributeInfo y)
        {
            // An ordinal-insensitive culture comparison is used here; form order is by name first,
            // then by formatted field name.
            int result = string.Compare(x.FormName, y.FormName);
            if (result == 0)
            {
                result = string.Compare(x.FormattedAttributeName, y.FormattedAttributeName);
            }

            return result;
        }

        /// <summary>
        /// Updates the blank value message.
        /// </summary>
        private void UpdateBlankValueMessage()
        {
            ObnevioFormFieldOptions options = (ObnevioFormFieldOptions)this.Value;

            // Messages are checked in the order the user must act: web service first, then form,
            // then fields.
            if (this.WebService == null)
            {
                this.BlankValueMessage = Resources.RetrieveFormFieldValue_SelectAWebService;
                return;
            }

            if (options == null || options.Form == null || options.Form.IsEmptyReference)
            {
                this.BlankValueMessage = Resources.RetrieveFormFieldValue_SelectAForm;
                return;
            }

            this.BlankValueMessage = Resources.RetrieveFormFieldValue_SelectFields;
        }

        /// <summary>
        /// Updates the enabled state based on the read only value and web service details.
        /// </summary>
        private void UpdateEnabledState()
        {
            var webService = this.WebService;
            this.uxProcess.Enabled = webService != null && !this.ReadOnly;
            this.uxRefresh.Enabled = webService != null && !this.ReadOnly;
        }

        /// <summary>
        /// Handles the Click event of the uxRefresh button.
        /// </summary>
        /// <param name="sender">The <see cref="System.Object"/> from which the event originated.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void uxRefresh_Click(object sender, EventArgs e)
        {
            // The flag makes the next delay load re-match the current selection against the fresh
            // list, for example after a rename on the server.
            this.refreshClicked = true;
            this.uxProcess.IsDataLoaded = false;
            // The list is marked stale before UpdateList so that the update fetches from the
            // server instead of reusing cached items.
            this.uxProcess.UpdateList();
        }

        /// <summary>
        /// Load Forms.
        /// </summary>
        /// <param name="sender">The button that sent the request.</param>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Message box needs to appear even if exception is thrown.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Obnevio.Workflow.ShortErrorDialog.ShowException(System.Exception)", Justification = "Shows a message box for an unknown error.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "AutoCompletingComboBox will dispose it")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Obnevio.Workflow.ShortErrorDialog.ShowException(System.String)", Justification = "Shows a message box for an unknown error.")]
        private void HandleDelayLoadForms(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            WorkflowWebService service = this.WebService;

            if (service != null)
            {
                Display<ObnevioFormBusinessProcessReferenceOptions> selectedDisplayForm = e.SelectedItem as Display<ObnevioFormBusinessProcessReferenceOptions>;

                WorkflowConnection connection = null;
                try
                {
                    connection = WorkflowConnection.CreateDefaultConnection();
                    WebServiceReference webServiceReference;
                    try
                    {
                        webServiceReference = connection.Settings.WebServices.GetItem(service.Name);
                    }
                    catch (WfsoObjectNotFoundException)
                    {
                        RtlMessageBox.ShowError(this, string.Format(CultureInfo.CurrentCulture, Resources.RetrieveFormFieldValueActivity_WebServiceNotFound, Resources.Forms_WebService_Name), Resources.RetrieveFormFieldValueActivity_WebServiceNotFoundTitle);
                        return;
                    }

                    ObnevioFormServer server = new ObnevioFormServer(connection, webServiceReference);

                    IEnumerable<ObnevioFormBusinessProcess> allBusinessProcesses = server.GetAllBusinessProcesses();
                    // Count process names first so that only names occurring more than once get
                    // the ID appended; for example two processes named "Leave" show with their
                    // IDs, while a single "Expense" shows as is.
                    Dictionary<string, int> uniqueNamesCount = new Dictionary<string, int>();
                    foreach (var businessProcess in allBusinessProcesses)
                    {
                        int nameOccurrences;
                        uniqueNamesCount.TryGetValue(businessProcess.Name, out nameOccurrences);
                        uniqueNamesCount[businessProcess.Name] = nameOccurrences + 1;
                    }

                    // The sequence is enumerated a second time here, so the server result must be
                    // re-enumerable and yield the same processes in both passes.
                    foreach (ObnevioFormBusinessProcess businessProcess in allBusinessProcesses)
                    {
                        var reference = new ObnevioFormBusinessProcessReferenceOptions(businessProcess.Name, businessProcess.Id);

                        string formName = businessProcess.Name;
                        int nameOccurrences = uniqueNamesCount[formName];
                        if (nameOccurrences > 1)
                        {
                            // Show the name with the ID in the form name.
                            formName = string.Format(CultureInfo.CurrentCulture, Resources.FormReferenceOptionsToString, businessProcess.Name, businessProcess.Id);
                        }

                        e.Add(new Display<ObnevioFormBusinessProcessReferenceOptions>(reference, formName));
                    }

                    // refreshClicked is cleared as soon as it is consumed, so only the first delay
                    // load after a refresh click re-matches; later loads keep whatever the combo
                    // box already holds.
                    if (selectedDisplayForm != null && this.refreshClicked)
                    {
                        // When refresh is clicked, reattempt to find the corresponding form.
                        // This allows scenarios where the form was renamed, but the ID is the same.
                        this.refreshClicked = false;
                        // On refresh, re-match the previous selection against the reloaded list: a
                        // same ID and same name match wins outright; otherwise an ID match is
                        // preferred over a name-only match, and if neither exists the previous item
                        // is kept as it was.
                        Display<ObnevioFormBusinessProcessReferenceOptions> exactMatch = null;
                        Display<ObnevioFormBusinessProcessReferenceOptions> idMatchingForm = null;
                        Display<ObnevioFormBusinessProcessReferenceOptions> nameMatchingForm = null;

                        foreach (Display<ObnevioFormBusinessProcessReferenceOptions> form in e)
                        {
                            if (form.Value.ProcessId == selectedDisplayForm.Value.ProcessId &&
                                form.Value.ProcessName == selectedDisplayForm.Value.ProcessName)
                            {
                                exactMatch = form;
                                break;
                            }
                            else if (form.Value.ProcessId == selectedDisplayForm.Value.ProcessId)
                            {
                                idMatchingForm = form;
                            }
                            else if (form.Value.ProcessName == selectedDisplayForm.Value.ProcessName)
                            {
                                nameMatchingForm = form;
                            }
                        }

                        if (exactMatch == null)
                        {
                            // An ID match outranks a name-only match here, so when one form took
                            // another's name, the selection follows the ID rather than the name.
                            if (idMatchingForm != null)
                            {
                                exactMatch = idMatchingForm;
                            }
                            else if (nameMatchingForm != null)
                            {
                                exactMatch = nameMatchingForm;
                            }
                            else
                            {
                                exactMatch = selectedDisplayForm;
                            }
                        }

                        if (exactMatch != null)
                        {
                            e.SelectedItem = exactMatch;
                        }
                    }
                }
                finally
                {
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }

                // Recorded only after a successful load; RefreshContext compares this against the
                // activity's current web service ID to decide whether the list must be reloaded.
                this.webServiceIdAtTimeOfDataLoad = service.InternalId;
            }
            else
            {
                // With no web service there is nothing to list, so the delay load is cancelled
                // rather than filling an empty list.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the uxProcess control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleSelectedFormChanged(object sender, EventArgs e)
        {
            // Changing the form saves at once and then updates the prompt, since the prompt
            // depends on whether a form is now chosen.
            this.Save();
            this.UpdateBlankValueMessage();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RetrieveFormFieldsEditControl));
            this.uxProcess = new ComboBoxEx();
            this.uxRefresh = new FlatButton();
            this.uxProcessContainer = new Panel();
            this.uxProcessContainer.SuspendLayout();
            this.SuspendLayout();

            // uxProcess
            resources.ApplyResources(this.uxProcess, "uxProcess");
            this.uxProcess.DropDownMaxExtraWidth = 39;
            this.uxProcess.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxProcess.DropDownWidth = 187;
            this.uxProcess.FormattingEnabled = true;
            this.uxProcess.InstructionTextColor = SystemColors.GrayText;
            this.uxProcess.IsDataLoaded = false;
            this.uxProcess.Name = "uxProcess";
            this.uxProcess.ShouldDelayLoad = true;
            this.uxProcess.ShowMessageBoxOnDelayLoadError = true;
            this.uxProcess.UserDelayLoadData = null;
            this.uxProcess.DelayLoadData += new EventHandler<ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadForms);
            this.uxProcess.ValueChanged += new EventHandler<ComboBoxEx.ValueChangedEventArgs>(this.HandleSelectedFormChanged);

            // uxRefresh
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.DisabledAlpha = 200;
            this.uxRefresh.HotColor = SystemColors.Control;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.Click += new EventHandler(this.uxRefresh_Click);

            // uxProcessContainer
            resources.ApplyResources(this.uxProcessContainer, "uxProcessContainer");
            this.uxProcessContainer.Controls.Add(this.uxRefresh);
            this.uxProcessContainer.Controls.Add(this.uxProcess);
            this.uxProcessContainer.Name = "uxProcessContainer";

            // RetrieveFormFieldsEditControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxProcessContainer);
            this.DoubleBuffered = true;
            this.Name = "RetrieveFormFieldsEditControl";
            this.Controls.SetChildIndex(this.uxProcessContainer, 0);
            this.uxProcessContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
