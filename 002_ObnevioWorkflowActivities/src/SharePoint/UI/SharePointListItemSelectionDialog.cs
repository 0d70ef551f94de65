/*
 * A Windows Forms dialog for editing a CreateSharePointListItemProxyOptions: the user picks a list
 * from a SharePoint server, chooses which of its fields to set, and edits each field's value, plus
 * a folder and, for document libraries, a URL. The Server setter loads the lists into the combo
 * box. The Options setter hands the dialog a clone to edit, and LoadOptionsToUI draws it as grid
 * rows whose Tag holds each field's SharePointFieldProxyData. Changing the list clears the rows
 * and stashes their data. The field chooser then rebuilds rows through SetFields, which reuses
 * stashed or current values that match by name and type. The editor controls write back into the
 * selected row's data through ApplyValueChange, unless the doingFieldChange flag blocks it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using ObjectTypeName = System.String;
using DependencyName = System.String;
using DependentPath = System.String;
using Obnevio.Workflow.Objects.SharePoint;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    public class SharePointListItemSelectionDialog : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Bit tested against the backing list data's Flags in ListIsDocumentLibrary; any nonzero
        /// result marks the list as a document library.
        /// </summary>
        private const int DocumentLibraryListFlag = 2;

        /// <summary>
        /// Server lists left after titles in ignoredListNames are removed; these are the items
        /// added to the list combo box.
        /// </summary>
        private List<SharePointList> sharePointLists;
        private SharePointServer server;
        /// <summary>
        /// Titles dropped by the SharePointLists setter, matched exactly and case-sensitively
        /// through Contains on the array.
        /// </summary>
        private string[] ignoredListNames = new string[] { "MicroFeed" };

        /// <summary>
        /// Field definitions of the selected list, filled through the out parameter on the first
        /// Choose Fields click and reused after that; set back to null whenever the list changes so
        /// the next click loads the new list.
        /// </summary>
        private ReadOnlyCollection<SharePointListField> fieldsCache;
        /// <summary>
        /// The options being edited, assigned by the Options setter; the list selection handler
        /// dereferences it without a null check, so Options must be set before the user can change
        /// the list.
        /// </summary>
        private CreateSharePointListItemProxyOptions options;

        /// <summary>
        /// True while the selection handler loads a field into the editors, and from form closing
        /// on, so value-changed events raised by the editors at those times do not overwrite the
        /// row's field data.
        /// </summary>
        private bool doingFieldChange;
        /// <summary>
        /// Name of the last accepted list; used to tell a real list change from a repeat and to
        /// restore the combo when the user refuses the change.
        /// </summary>
        private string previousSelectedListItem = string.Empty;
        /// <summary>
        /// Field data saved from the list the user left; SetFields merges it back so values return
        /// when fields with the same name and type are chosen again.
        /// </summary>
        private List<SharePointFieldProxyData> previousListFieldProxyData = new List<SharePointFieldProxyData>();

        /// <summary>
        /// Designer mode constructor
        /// </summary>
        public SharePointListItemSelectionDialog(ITypeDescriptorContext context)
        {
            this.InitializeComponent();
            // Choose Fields needs a selected list; the handler re-evaluates this after every real
            // list change.
            this.uxChooseFields.Enabled = this.uxListName.SelectedItem != null;

            // Value edits, reordering and removals in the multi-value editor, like edits in the
            // single-value editor, all end in ApplyValueChange.
            uxFieldValues.ItemValueChanged += this.uxFieldValues_ValueChanged;
            uxFieldValues.ItemsReordered += this.uxFieldValues_ValueChanged;
            uxFieldValues.ItemRemoved += this.uxFieldValues_ValueChanged;
            uxFieldValue.ValueModified += this.uxFieldValue_ValueChanged;

            // context.Instance must implement IActivityProxyEx or this cast throws; both editors
            // and both token text boxes take their tokens from this activity.
            this.uxFieldValue.Activity = (IActivityProxyEx)context.Instance;
            this.uxFieldValues.Activity = (IActivityProxyEx)context.Instance;
            uxFolder.SetProxyTokens(this.uxFieldValue.Activity);
            uxFolder.ValueChanged += this.HandleFolderValueChanged;
            uxURL.SetProxyTokens(this.uxFieldValue.Activity);
            // The URL is watched through the inner TextBox's TextChanged, so each keystroke
            // updates options.Url and re-runs validation.
            uxURL.TextBox.TextChanged += this.HandleUrlValueChanged;
        }

        /// <summary>
        /// Gets or sets the SharePoint lists offered for selection.
        /// </summary>
        public List<SharePointList> SharePointLists
        {
            get
            {
                return this.sharePointLists;
            }
            set
            {
                // Remove ignored list names
                this.sharePointLists = value.Where((SharePointList item) => { return !this.ignoredListNames.Contains(item.Title); }).ToList();
                this.uxListName.Items.AddRange(this.sharePointLists.ToArray());
            }
        }

        public CreateSharePointListItemProxyOptions Options
        {
            get
            {
                return options;
            }

            set
            {
                // The dialog edits the object returned by value.Clone(), and the getter returns
                // that same object, so callers read the edited result back through Options.
                this.options = value.Clone();
                LoadOptionsToUI();
            }
        }

        public String SelectedListName
        {
            get
            {
                // The list name is the selected item's ToString(); LoadOptionsToUI compares names
                // the same way.
                if (this.uxListName.SelectedItem != null)
                    return this.uxListName.SelectedItem.ToString();
                else
                    return null;
            }
            set
            {
                if (this.SelectedListName != value)
                {
                    // On a DropDownList combo, setting Text selects the item with that text, which
                    // can raise SelectedIndexChanged again.
                    this.uxListName.Text = value;
                }
            }
        }

        public SharePointList SelectedList
        {
            get
            {
                // try to get the selected list entry
                if (this.SelectedListName != null)
                {
                    // The list is looked up on the server by name at every read, rather than taken
                    // from the combo item, so server must already be set.
                    return this.server.GetList(SelectedListName);
                }
                return null;
            }
        }

        public SharePointServer Server
        {
            get
            {
                return this.server;
            }
            set
            {
                // Reference comparison: assigning a different server reloads its lists into the
                // combo; reassigning the same one does nothing.
                if (this.server != value)
                {
                    this.server = value;
                    this.SharePointLists = new List<SharePointList>(this.server.GetSharePointLists());
                }
            }
        }

        private void uxChooseFields_Click(object sender, EventArgs e)
        {
            SharePointList selectedList = this.SelectedList;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (ChooseSharePointListFields dlg = new ChooseSharePointListFields())
                {
                    dlg.SelectedSharePointList = selectedList;

                    // The first click loads the field definitions into the cache; later clicks
                    // reuse them until a list change clears the cache.
                    if (this.fieldsCache == null)
                        dlg.Initialize(out this.fieldsCache);
                    else
                        dlg.Initialize(this.fieldsCache);

                    // Names of the fields already in the grid are passed in so the chooser opens
                    // with the current selection checked.
                    if (this.uxFields.Rows.Count > 0)
                    {
                        List<string> checkedNames = new List<string>();
                        foreach (DataGridViewRow row in this.uxFields.Rows)
                        {
                            SharePointFieldProxyData fieldProxyData = (SharePointFieldProxyData)(row.Tag);
                            checkedNames.Add(fieldProxyData.Name);
                        }
                        dlg.CheckFields(checkedNames.ToArray());
                    }

                    // Only OK rebuilds the grid; cancelling leaves the current fields and values
                    // as they were.
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        this.SetFields(dlg.FieldsToInclude);
                    }
                }
            }
            finally
            {
                // Restores the cursor even if loading fields or showing the chooser throws.
                Cursor.Current = Cursors.Default;
            }
        }

        private void uxListName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.SelectedListName) && previousSelectedListItem != this.SelectedListName)
            {
                // The user is warned only when there are field rows to lose.
                if (this.uxFields.Rows.Count > 0)
                {
                    // The prompt can be turned off: answering Yes with ShowAgain cleared stores
                    // false in the user setting.
                    if (WFSettings.Current.ShowCreateListItemDialogWarningAgain)
                    {
                        using (Obnevio.UI.MessagePromptDialog dlg = new Obnevio.UI.MessagePromptDialog(
                            Obnevio.Workflow.Resources.SharePointActivity_ChangingListWillDeleteItems,
                            MessageBoxButtons.YesNo,
                            MessageBoxDefaultButton.Button2,
                            MessageBoxIcon.Exclamation,
                            new List<MessageBoxDefaultButton>() { MessageBoxDefaultButton.Button2 }.ToArray()))
                        {
                            if (dlg.ShowDialogRtl(this) == DialogResult.No)
                            {
                                // Puts the old list back in the combo and stops, keeping the
                                // existing fields and options.ListName.
                                this.SelectedListName = previousSelectedListItem;
                                this.ValidateUI();
                                return;
                            }
                            else if (!dlg.ShowAgain)
                            {
                                WFSettings.Current.ShowCreateListItemDialogWarningAgain = false;
                            }
                        }
                    }

                    // stash the old field proxy info for restoration if the user goes back to this list
                    this.previousListFieldProxyData.Clear();
                    // Keeps the current field data so that choosing fields again on any list can
                    // restore values for fields with the same name and type.
                    this.previousListFieldProxyData.AddRange(this.options.FieldData);
                    this.options.FieldData.Clear();
                }

                this.uxFields.Rows.Clear();
                this.uxNoFieldsLabel.Visible = true;
                previousSelectedListItem = this.SelectedListName;
                this.options.ListName = this.SelectedListName;
                // Drops the cached field definitions so the next Choose Fields click loads those
                // of the new list.
                this.fieldsCache = null;
                this.uxChooseFields.Enabled = this.uxListName.SelectedItem != null;
            }

            // Everything from here runs on each selection event, including the one raised by a
            // reverted change.
            SharePointList selectedList = this.uxListName.SelectedItem as SharePointList;

            // Folder
            bool supportsFolderCreation = selectedList != null && selectedList.SupportsFolderCreation;
            this.uxFolder.Enabled = supportsFolderCreation;
            this.uxFolder.Visible = supportsFolderCreation;
            this.uxFolderLabel.Visible = supportsFolderCreation;

            // Document Library URL
            bool isDocumentLibrary = selectedList != null && ListIsDocumentLibrary(selectedList);
            this.uxURL.Visible = isDocumentLibrary;
            this.uxURL.Enabled = isDocumentLibrary;
            this.uxURLLabel.Visible = isDocumentLibrary;

            // Set properties on list object
            options.IsDocumentLibrary = isDocumentLibrary;
            // DefaultViewUrl comes from SelectedList, which queries the server by name, not from
            // the combo item held in selectedList.
            options.DefaultViewUrl = selectedList != null ? SelectedList.DefaultViewUrl : null;

            // Hidden boxes are emptied so a folder or URL typed for a previous list does not stay
            // in the inputs.
            if (!this.uxFolder.Enabled)
            {
                this.uxFolder.Value = string.Empty;
            }

            if (!this.uxURL.Enabled)
            {
                this.uxURL.Value = string.Empty;
            }

            // Validation runs after the visibility changes because the URL rule depends on whether
            // the URL box is visible.
            this.ValidateUI();
        }

        private bool ListIsDocumentLibrary(SharePointList list)
        {
            // The backing object must be a SharePointListData or the cast throws. For example,
            // Flags 3 gives 3 & 2 = 2, a document library; Flags 1 gives 0, not one.
            return (((SharePointListData)list.BackingObject).Flags & DocumentLibraryListFlag) != 0;
        }

        private void uxFields_SelectionChanged(object sender, EventArgs e)
        {
            // Loading an editor below raises its value-changed events; the flag makes
            // ApplyValueChange ignore them so the field data is not rewritten while it is being
            // shown.
            doingFieldChange = true;
            this.uxFieldValue.Visible = false;
            this.uxFieldValues.Visible = false;

            // MultiSelect is off, so at most one row is selected, and the editor area is shown
            // only while one is.
            this.uxFieldValueContainer.Visible = this.uxFields.SelectedRows.Count > 0;

            if (this.uxFields.SelectedRows.Count > 0)
            {
                DataGridViewRow row = this.uxFields.SelectedRows[0];
                SharePointFieldProxyData fieldValue = (SharePointFieldProxyData)(row.Tag);

                // A multi-valued field gets the list editor with all of Data; any other field gets
                // the single editor.
                if (fieldValue.IsMultiValuedField)
                {
                    this.uxFieldValues.Visible = true;
                    this.uxFieldValues.SetField(fieldValue);
                    this.uxFieldValues.Values = fieldValue.Data;
                }
                else
                {
                    this.uxFieldValue.Visible = true;
                    this.uxFieldValue.SetField(fieldValue);
                    // The single editor shows the first value, or an empty string when Data has no
                    // elements.
                    this.uxFieldValue.Value = fieldValue.Data.Length > 0 ? fieldValue.Data[0] : string.Empty;
                    if (fieldValue.IsMultiLine)
                    {
                        // A multi-line field's editor is stretched to the container height minus
                        // its vertical margins.
                        this.uxFieldValue.Height = this.uxFieldValueContainer.Height - this.uxFieldValue.Margin.Vertical;
                    }
                }
            }
            doingFieldChange = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // When the list cannot take a folder, the stored folder is cleared as the dialog
            // closes; read-only mode leaves the options untouched.
            if (!this.ReadOnly && !this.uxFolder.Enabled)
            {
                this.options.Folder = null;
            }
            // The URL is cleared the same way when the list is not a document library.
            if (!this.ReadOnly && !this.uxURL.Enabled)
            {
                this.options.Url = null;
            }
            doingFieldChange = true; // prevent further commits to our field definition after this
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Read-only mode makes the editors read-only, hides OK and Choose Fields, locks the list
        /// combo and relabels Cancel as Close.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxFieldValue.ReadOnly = this.ReadOnly;
            this.uxFieldValues.ReadOnly = this.ReadOnly;
            this.uxChooseFields.Visible = !this.ReadOnly;
            this.uxListName.Enabled = !this.ReadOnly;
            this.uxOK.Visible = !this.ReadOnly;
            this.uxCancel.Text = this.ReadOnly ? CommonWorkflowSR.Buttons.CloseButton : CommonWorkflowSR.Buttons.CancelButton;
            this.uxFolder.ReadOnly = this.ReadOnly;
            this.uxURL.ReadOnly = this.ReadOnly;
        }

        /// <summary>
        /// Copies the active editor's content into the selected row's field data and refreshes that
        /// row's value cell.
        /// </summary>
        private void ApplyValueChange()
        {
            // only update the change when the we are not doing a field selection change
            if (!doingFieldChange && this.uxFields.SelectedRows.Count > 0)
            {
                DataGridViewRow row = this.uxFields.SelectedRows[0];
                SharePointFieldProxyData fieldValue = (SharePointFieldProxyData)(row.Tag);

                if (fieldValue.IsMultiValuedField)
                {
                    fieldValue.Data = this.uxFieldValues.Values;
                }
                else
                {
                    // A single-value field always ends up with a one-element Data array holding
                    // the editor's text.
                    fieldValue.Data = new string[] { this.uxFieldValue.Value };
                }

                row.Cells[uxValueColumn.Index].Value = GetValueStringForDisplay(fieldValue);
                row.Tag = fieldValue;
            }
        }

        private void RefreshValueColumn()
        {
            foreach (DataGridViewRow row in this.uxFields.Rows)
            {
                if (row.Tag != null)
                {
                    row.Cells[uxValueColumn.Index].Value = GetValueStringForDisplay((SharePointFieldProxyData)row.Tag);
                }
            }
        }

        /// <summary>
        /// Rebuilds the field data from the chosen definitions, in the order they are given,
        /// reusing existing values where a field matches and creating new data for the rest.
        /// </summary>
        private void SetFields(SharePointListField[] fields)
        {
            this.uxFields.Rows.Clear();

            List<SharePointFieldProxyData> originalFields = options.FieldData;

            // combine the list of current fields with any of the previous fields not in the current list
            originalFields.AddRange(previousListFieldProxyData);

            List<SharePointFieldProxyData> newFields = new List<SharePointFieldProxyData>();
            foreach (SharePointListField field in fields)
            {
                bool found = false;
                SharePointFieldProxyData fieldValue = null;
                foreach (SharePointFieldProxyData data in originalFields)
                {
                    // A match needs both the same name and the same type. Current fields come
                    // before stashed ones, so the first match takes the current value.
                    if (data.Name == field.Name && data.FieldType == field.Type)
                    {
                        found = true;
                        // The clone keeps the earlier value; only the display name is refreshed
                        // from the definition.
                        fieldValue = data.Clone();

                        if (data.DisplayName != field.DisplayName)
                        {
                            fieldValue.DisplayName = field.DisplayName;
                        }
                        break;
                    }
                }

                if (!found)
                {
                    // Data for a field seen for the first time is built entirely from its
                    // definition.
                    fieldValue = new SharePointFieldProxyData();
                    fieldValue.DisplayName = field.DisplayName;
                    fieldValue.Name = field.Name;
                    fieldValue.Choices = field.Choices;
                    fieldValue.SetFlag(SharePointFieldValueFlags.FillInChoice, field.HasAttribute(SharePointListFieldAttributes.Fillin));
                    fieldValue.SetFlag(SharePointFieldValueFlags.Percentage, field.HasAttribute(SharePointListFieldAttributes.Percentage));
                    fieldValue.FieldType = field.Type;
                    fieldValue.IsMultiValuedField = field.IsMultivalued;
                    fieldValue.Id = field.Id;
                    fieldValue.SetFlag(SharePointFieldValueFlags.Required, field.HasAttribute(SharePointListFieldAttributes.Required));

                    SharePointListFieldFormat? format = field.GetFormat();
                    if (format != null)
                    {
                        // IsDate is set only when the field reports a format, and is true only for
                        // DateOnly.
                        fieldValue.SetFlag(SharePointFieldValueFlags.IsDate, format == SharePointListFieldFormat.DateOnly);
                    }
                    if (field.Type == SharePointColumnType.User || field.Type == SharePointColumnType.UserMulti)
                    {
                        // PeopleOnly is copied only for single and multi user fields.
                        fieldValue.SetFlag(SharePointFieldValueFlags.PeopleOnly, field.HasAttribute(SharePointListFieldAttributes.PeopleOnly));
                    }

                    string fieldSize = null;
                    int intFieldSize;
                    // MaxLength "255" gives 255; a missing, non-numeric, zero or negative value,
                    // such as "abc" or "-5", falls back to 65535.
                    if (!field.TryGetProperty(SharePointListFieldProperty.MaxLength, ref fieldSize)
                        || !int.TryParse(fieldSize, out intFieldSize)
                        || intFieldSize <= 0)
                    {
                        intFieldSize = 65535; // the default field size
                    }
                    fieldValue.FieldSize = intFieldSize;

                    string defaultValue = field.DefaultValue;
                    if (!string.IsNullOrEmpty(defaultValue))
                    {
                        // A "[today]" default, in any case, becomes a date token; any other
                        // default is kept as text, and no default gives one empty string, so new
                        // fields always start with one value.
                        if (string.Equals(defaultValue, "[today]", StringComparison.OrdinalIgnoreCase))
                        {
                            defaultValue = TokenParser.CreateToken(CommonWorkflowStrings.Date, true);
                        }
                        fieldValue.Data = new string[] { defaultValue };
                    }
                    else
                        fieldValue.Data = new string[] { string.Empty };
                }

                newFields.Add(fieldValue);
            }

            // The merged list replaces the options' field data, and the grid is redrawn from it.
            this.options.FieldData = newFields;
            LoadOptionsToUI();
        }

        private void uxFieldValue_ValueChanged(object sender, EventArgs e)
        {
            ApplyValueChange();
        }

        private void uxFieldValues_ValueChanged(object sender, EventArgs e)
        {
            ApplyValueChange();
        }

        private void HandleFolderValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // The null check covers events raised before the Options setter has run.
            if (this.options != null)
            {
                this.options.Folder = uxFolder.Value;
            }
            this.ValidateUI();
        }

        /// <summary>
        /// Each change to the URL text is written to the options, then validated.
        /// </summary>
        private void HandleUrlValueChanged(object sender, EventArgs e)
        {
            if (this.options != null)
            {
                this.options.Url = uxURL.Value;
            }
            this.ValidateUI();
        }

        private string GetValueStringForDisplay(SharePointFieldProxyData field)
        {
            return SharePointFieldProxyData.GetSummary(field);
        }

        /// <summary>
        /// The URL is required only while its box is visible. A document library with empty or
        /// blank text disables OK and shows the validation icon; any other list always passes.
        /// </summary>
        private void ValidateUI()
        {
            bool urlValid = !this.uxURL.Visible || !string.IsNullOrWhiteSpace(this.uxURL.TextBox.Text);

            this.uxURLValidation.Visible = !urlValid;
            this.uxOK.Enabled = urlValid;
        }

        /// <summary>
        /// Pushes the options into the controls: folder, URL, list selection, then one grid row per
        /// field.
        /// </summary>
        private void LoadOptionsToUI()
        {
            this.uxFolder.Value = this.options.Folder;
            this.uxURL.Value = this.options.Url;
            if (!string.IsNullOrEmpty(this.options.ListName))
            {
                // The combo changes only when the stored list name differs from the current
                // selection.
                if (this.uxListName.SelectedItem == null || this.options.ListName != this.uxListName.SelectedItem.ToString())
                {
                    bool result = false;

                    // see if that value is on our list
                    foreach (Object o in this.uxListName.Items)
                    {
                        if (Convert.ToString(o) == this.options.ListName)
                        {
                            result = true;
                            break;
                        }
                    }

                    // When the stored list is not among the offered lists, the grid is cleared and
                    // the method stops here, leaving the combo as it is and skipping validation.
                    if (!result)
                    {
                        this.uxFields.Rows.Clear();
                        this.uxNoFieldsLabel.Visible = true;
                        return;
                    }
                    // This raises the selection handler, which clears the grid and records the
                    // list as accepted; the grid is refilled below, after that handler has run.
                    this.uxListName.Text = this.options.ListName;
                }
            }

            this.uxFields.Rows.Clear();
            foreach (SharePointFieldProxyData fieldProxyValue in this.options.FieldData)
            {
                DataGridViewRow row = new DataGridViewRow();

                string typeString = fieldProxyValue.GetTypeDisplayName();

                string displayName = fieldProxyValue.DisplayName;
                if (fieldProxyValue.HasFlag(SharePointFieldValueFlags.Required))
                {
                    // Required fields get a trailing asterisk, so "Title" shows as "Title*".
                    displayName = string.Format("{0}*", displayName);
                }

                string valueString = this.GetValueStringForDisplay(fieldProxyValue);
                // Cell values follow the column order: name, type, value.
                row.CreateCells(this.uxFields, new object[] { displayName, typeString, valueString });
                row.Tag = fieldProxyValue;

                this.uxFields.Rows.Add(row);
            }

            this.uxNoFieldsLabel.Visible = this.uxFields.Rows.Count == 0;
            if (this.uxFields.Rows.Count > 0)
            {
                // Focuses the grid when it has rows so the user can go straight to picking a
                // field.
                this.uxFields.Select();
            }

            this.ValidateUI();
        }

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

        /// <summary>
        /// Designer-built layout; it also wires the grid's SelectionChanged, the Choose Fields
        /// click and the list combo's SelectedIndexChanged to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharePointListItemSelectionDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxFields = new Obnevio.UI.DataGridViewEx();
            this.uxNoFieldsLabel = new System.Windows.Forms.Label();
            this.uxChooseFields = new System.Windows.Forms.Button();
            this.uxFieldValueContainer = new Obnevio.UI.RtlGroupBox();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxListName = new System.Windows.Forms.ComboBox();
            this.uxFolder = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxURLFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxURLValidation = new Obnevio.UI.ValidationButton();
            this.uxURL = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxListNameLabel = new System.Windows.Forms.Label();
            this.uxFolderLabel = new System.Windows.Forms.Label();
            this.uxURLLabel = new System.Windows.Forms.Label();
            this.uxSplitContainer = new System.Windows.Forms.SplitContainer();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxFieldValue = new EditSharePointFieldValueControl();
            this.uxFieldValues = new EditMVSharePointFieldValueControl();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.uxFieldValueContainer.SuspendLayout();
            this.uxFlowPanel.SuspendLayout();
            this.uxURLFlowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uxFields.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFields.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxNameColumn,
            this.uxTypeColumn,
            this.uxValueColumn});
            this.uxFields.CustomSecondarySortColumn = null;
            this.uxFields.CustomSecondarySortDescending = true;
            this.uxFields.CustomSortColumn = null;
            this.uxFields.CustomSortDescending = true;
            this.uxFields.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.uxFields.MultiSelect = false;
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxFields.StandardEnter = true;
            this.uxFields.StandardTab = true;
            this.uxFields.SelectionChanged += new System.EventHandler(this.uxFields_SelectionChanged);
            // 
            // uxNoFieldsLabel
            // 
            resources.ApplyResources(this.uxNoFieldsLabel, "uxNoFieldsLabel");
            this.uxNoFieldsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoFieldsLabel.Name = "uxNoFieldsLabel";
            // 
            // uxChooseFields
            // 
            resources.ApplyResources(this.uxChooseFields, "uxChooseFields");
            this.uxChooseFields.Name = "uxChooseFields";
            this.uxChooseFields.UseVisualStyleBackColor = true;
            this.uxChooseFields.Click += new System.EventHandler(this.uxChooseFields_Click);
            // 
            // uxFieldValueContainer
            // 
            resources.ApplyResources(this.uxFieldValueContainer, "uxFieldValueContainer");
            this.uxFieldValueContainer.Controls.Add(this.uxFieldValue);
            this.uxFieldValueContainer.Controls.Add(this.uxFieldValues);
            this.uxFieldValueContainer.Name = "uxFieldValueContainer";
            this.uxFieldValueContainer.RightToLeftLayout = false;
            this.uxFieldValueContainer.TabStop = false;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Control1 = this.uxListName;
            this.uxFlowPanel.Control2 = this.uxFolder;
            this.uxFlowPanel.Control3 = this.uxURLFlowPanel;
            this.uxFlowPanel.Controls.Add(this.uxListName);
            this.uxFlowPanel.Controls.Add(this.uxFolder);
            this.uxFlowPanel.Controls.Add(this.uxURLFlowPanel);
            this.uxFlowPanel.Controls.Add(this.uxListNameLabel);
            this.uxFlowPanel.Controls.Add(this.uxFolderLabel);
            this.uxFlowPanel.Controls.Add(this.uxURLLabel);
            this.uxFlowPanel.Label1 = this.uxListNameLabel;
            this.uxFlowPanel.Label2 = this.uxFolderLabel;
            this.uxFlowPanel.Label3 = this.uxURLLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxListName
            // 
            resources.ApplyResources(this.uxListName, "uxListName");
            this.uxListName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxListName.FormattingEnabled = true;
            this.uxListName.Name = "uxListName";
            this.uxListName.SelectedIndexChanged += new System.EventHandler(this.uxListName_SelectedIndexChanged);
            // 
            // uxFolder
            // 
            resources.ApplyResources(this.uxFolder, "uxFolder");
            this.uxFolder.BackColor = System.Drawing.Color.Transparent;
            this.uxFolder.CacheTokensForTextBox = false;
            this.uxFolder.IsValidationWarning = false;
            this.uxFolder.LoadChildrentActivityTokens = false;
            this.uxFolder.Name = "uxFolder";
            this.uxFolder.RightToLeftLayout = false;
            this.uxFolder.ShowTokenDialogItem = true;
            this.uxFolder.SupportsGoToDefinition = false;
            this.uxFolder.SupportsTokenEditor = true;
            this.uxFolder.ValidationError = Obnevio.Workflow.Resources.StoredProcedureActivity_Desc;
            // 
            // uxURLFlowPanel
            // 
            resources.ApplyResources(this.uxURLFlowPanel, "uxURLFlowPanel");
            this.uxURLFlowPanel.ArrangeByTabOrder = true;
            this.uxURLFlowPanel.Controls.Add(this.uxURLValidation);
            this.uxURLFlowPanel.Controls.Add(this.uxURL);
            this.uxURLFlowPanel.Name = "uxURLFlowPanel";
            this.uxURLFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left | Obnevio.UI.FlowPanel.AutoResize.Fill;
            // 
            // uxURLValidation
            // 
            this.uxURLValidation.DisabledAlpha = ((byte)(200));
            this.uxURLValidation.ErrorMessage = "You must specify a URL.";
            this.uxURLValidation.Image = ((System.Drawing.Image)(resources.GetObject("uxURLValidation.Image")));
            resources.ApplyResources(this.uxURLValidation, "uxURLValidation");
            this.uxURLValidation.Name = "uxURLValidation";
            this.uxURLValidation.RightToLeftLayout = false;
            // 
            // uxURL
            // 
            resources.ApplyResources(this.uxURL, "uxURL");
            this.uxURL.BackColor = System.Drawing.Color.Transparent;
            this.uxURL.CacheTokensForTextBox = false;
            this.uxURL.IsValidationWarning = false;
            this.uxURL.LoadChildrentActivityTokens = false;
            this.uxURL.Name = "uxURL";
            this.uxURL.RightToLeftLayout = false;
            this.uxURL.ShowTokenDialogItem = true;
            this.uxURL.SupportsGoToDefinition = false;
            this.uxURL.SupportsTokenEditor = true;
            this.uxURL.ValidationError = Obnevio.Workflow.Resources.StoredProcedureActivity_Desc;
            // 
            // uxListNameLabel
            // 
            resources.ApplyResources(this.uxListNameLabel, "uxListNameLabel");
            this.uxListNameLabel.Name = "uxListNameLabel";
            // 
            // uxFolderLabel
            // 
            resources.ApplyResources(this.uxFolderLabel, "uxFolderLabel");
            this.uxFolderLabel.Name = "uxFolderLabel";
            // 
            // uxURLLabel
            // 
            resources.ApplyResources(this.uxURLLabel, "uxURLLabel");
            this.uxURLLabel.Name = "uxURLLabel";
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add(this.uxNoFieldsLabel);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxFields);
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.Controls.Add(this.uxFieldValueContainer);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxChooseFields);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // uxNameColumn
            // 
            resources.ApplyResources(this.uxNameColumn, "uxNameColumn");
            this.uxNameColumn.Name = "uxNameColumn";
            // 
            // uxTypeColumn
            // 
            resources.ApplyResources(this.uxTypeColumn, "uxTypeColumn");
            this.uxTypeColumn.Name = "uxTypeColumn";
            // 
            // uxValueColumn
            // 
            this.uxValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValueColumn, "uxValueColumn");
            this.uxValueColumn.Name = "uxValueColumn";
            // 
            // uxFieldValue
            // 
            resources.ApplyResources(this.uxFieldValue, "uxFieldValue");
            this.uxFieldValue.BackColor = System.Drawing.Color.Transparent;
            this.uxFieldValue.Name = "uxFieldValue";
            this.uxFieldValue.ReadOnly = false;
            this.uxFieldValue.RightToLeftLayout = false;
            // 
            // uxFieldValues
            // 
            this.uxFieldValues.AllowReordering = true;
            resources.ApplyResources(this.uxFieldValues, "uxFieldValues");
            this.uxFieldValues.AutoSizeHeight = false;
            this.uxFieldValues.LeaveSpaceForHiddenDeleteButton = false;
            this.uxFieldValues.Name = "uxFieldValues";
            this.uxFieldValues.ReadOnly = false;
            this.uxFieldValues.RightToLeftLayout = false;
            this.uxFieldValues.WrapEnterKeyNavigation = true;
            // 
            // SharePointListItemSelectionDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxSplitContainer);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxFlowPanel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "List Item";
            this.Name = "SharePointListItemSelectionDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.uxFieldValueContainer.ResumeLayout(false);
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.uxURLFlowPanel.ResumeLayout(false);
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            this.uxSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label uxListNameLabel;
        private System.Windows.Forms.ComboBox uxListName;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private Obnevio.UI.DataGridViewEx uxFields;
        private System.Windows.Forms.Label uxNoFieldsLabel;
        private System.Windows.Forms.Button uxChooseFields;
        private Obnevio.UI.RtlGroupBox uxFieldValueContainer;
        /// <summary>
        /// Single-value and multi-value editors share one container; uxFields_SelectionChanged
        /// makes exactly one of them visible for the selected row.
        /// </summary>
        private EditSharePointFieldValueControl uxFieldValue;
        private EditMVSharePointFieldValueControl uxFieldValues;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxFolder;
        private System.Windows.Forms.Label uxFolderLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxTypeColumn;
        /// <summary>
        /// Its Index is used to find the cell that ApplyValueChange refreshes with the value
        /// summary.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn uxValueColumn;
        private System.Windows.Forms.Label uxURLLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxURL;
        private Obnevio.UI.FlowPanel uxURLFlowPanel;
        private Obnevio.UI.ValidationButton uxURLValidation;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.SplitContainer uxSplitContainer;
    }
}
