/*
 * Lets a user pick repository fields for an activity and set the value each one gets. Each field
 * is a grid row whose Tag holds a FieldValue. Selecting a row loads that value into either the
 * single-value editor or the multi-value editor. Edits in those editors go back through
 * ApplyValueChange into the row's FieldValue and its summary cell. LoadFieldDefinitions reads
 * field metadata over a connection built from the activity's connection profile; a field that
 * can't be loaded carries an error text, which is shown instead of an editor. Token requests from
 * both editors are forwarded to this control's own events, with a token for the current activity
 * added.
 */
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTemplate.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// A control that allows users to configure field values.
    /// </summary>
    public class EditFieldValuesControl : RtlUserControl
    {
        /// <summary>
        /// Backing field for ReadOnly. The grid handlers also check it, so they don't open the
        /// multivalue menu or the context menu while it is true.
        /// </summary>
        private bool readOnly;
        /// <summary>
        /// Field list filled by the first ChooseFieldsDialog.Initialize call through an out
        /// parameter. Later openings of the dialog reuse it, and nothing in this control clears it.
        /// </summary>
        private ReadOnlyCollection<FieldDefinition> fieldsCache;
        /// <summary>
        /// Template list cached together with fieldsCache. Both must be non-null for
        /// ChooseFields_Click to skip the server fetch.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyDictionary<string, ReadOnlyCollection<string>> templatesCache;
        /// <summary>
        /// Activity being edited. The Activity setter shares it with both value editors, and
        /// Dispose drops it.
        /// </summary>
        private IActivityProxyEx activity;
        /// <summary>
        /// True while Fields_SelectionChanged pushes a row's data into the editors.
        /// ApplyValueChange checks it, so change events raised by that loading don't write the
        /// half-loaded editor state back into the row.
        /// </summary>
        private bool doingFieldChange;
        /// <summary>
        /// Backing field for FilterByTemplate. ChooseFields_Click reads it before opening the
        /// dialog and rewrites it from the dialog's result.
        /// </summary>
        private bool filterByTemplate;
        private IContainer components;
        private SplitContainer uxSplitContainer;
        private EditFieldValueControl uxFieldValue;
        private EditMVFieldValueControl uxFieldValues;
        private LfTextBox uxErrorMessage;
        private DataGridViewEx uxFields;
        private Button uxChooseFields;
        private Label uxNoFieldsLabel;
        private RtlGroupBox uxFieldValueContainer;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private ContextMenuStrip uxContextMenu;
        private ToolStripMenuItem uxDelete;
        private ContextMenuStrip uxMultivalueOptions;
        private ToolStripMenuItem uxItemAppend;
        private ToolStripMenuItem uxItemReplace;
        private ToolStripMenuItem uxItemClear;
        private ToolStripMenuItem uxRefresh;
        /// <summary>
        /// Name column. The constructor also makes it the grid's navigation column, and a
        /// right-click on it opens the context menu.
        /// </summary>
        private DataGridViewTextBoxColumn uxColumnName;
        /// <summary>
        /// Summary column. ApplyValueChange and SetFields write FieldValue.GetSummary text into it,
        /// or an empty string when handling is Clear.
        /// </summary>
        private DataGridViewTextBoxColumn uxColumnValue;
        /// <summary>
        /// Link column whose cell text is one of the Append, Replace or Clear resource strings.
        /// That text is what ApplyValueChange and Fields_SelectionChanged read to decide a row's
        /// multivalue handling.
        /// </summary>
        private DataGridViewLinkColumn uxColumnMultivalued;
        /// <summary>
        /// Starts true, so the first change to false (for example an empty FieldValues assignment)
        /// raises IsMultivaluedChanged.
        /// </summary>
        private bool isMultivalued = true;
        /// <summary>
        /// Template name handed to the choose-fields dialog, but only while FilterByTemplate is
        /// true.
        /// </summary>
        private string templateToFilterBy = string.Empty;

        /// <summary>
        /// Initializes a new instance of <see cref="EditFieldValuesControl"/>.
        /// </summary>
        public EditFieldValuesControl()
        {
            // Must run first: every handler hooked up below belongs to a child control that
            // InitializeComponent creates.
            InitializeComponent();
            this.uxFields.UseAdvancedKeyNavigation = false;
            // Turns on the grid's RowSelectionChanged event, which Fields_RowSelectionChanged
            // needs in order to recolour the link cells.
            this.uxFields.EnableRowSelectionChangedEvent = true;
            this.uxFields.ColumnIndexForNavigation = this.uxColumnName.Index;

            // Changes committed in the single-value editor, and its token requests, go back into
            // this control's handlers.
            this.uxFieldValue.ValueCommitted += this.FieldValue_ValueCommitted;
            this.uxFieldValue.CustomizeTokens += this.FieldValue_CustomizeTokens;
            this.uxFieldValue.ShowTokenDialog += this.FieldValue_ShowTokenDialog;
            this.uxFieldValue.ValidateToken += this.FieldValue_ValidateToken;
            // ItemAdded is hooked up, but its handler does nothing. Removal, reordering and value
            // edits all call ApplyValueChange.
            this.uxFieldValues.ItemAdded += this.FieldValues_ItemAdded;
            this.uxFieldValues.ItemRemoved += this.FieldValues_ItemRemoved;
            this.uxFieldValues.ItemsReordered += this.FieldValues_ItemsReordered;
            this.uxFieldValues.ItemValueChanged += this.FieldValues_ItemValueChanged;
            this.uxFieldValues.CustomizeTokens += this.FieldValues_CustomizeTokens;
            this.uxFieldValues.ValidateToken += this.FieldValues_ValidateToken;
            // Both editors share one ShowTokenDialog handler, which passes the editor as sender.
            this.uxFieldValues.ShowTokenDialog += this.FieldValue_ShowTokenDialog;

            // Makes a 16x16 bitmap from the icon resource. The using statement disposes the Icon,
            // and the menu item keeps only the bitmap.
            using (Icon icon = new Icon(Resources.Delete, 16, 16))
            {
                uxDelete.Image = icon.ToBitmap();
            }

            using (Icon icon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                uxRefresh.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Occurs when the list of tokens available for selection is being generated.
        /// </summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>
        /// Occurs when the proper syntax validation of token syntax has been completed for the current tokens.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Occurs when the token dialog is shown.
        /// </summary>
        public event HandledEventHandler ShowTokenDialog;

        /// <summary>
        /// Occurs when setting to multivalued or back to single value.
        /// </summary>
        public event EventHandler IsMultivaluedChanged;

        /// <summary>
        /// Gets the connection profile to the server
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                // Null when there is no activity or it doesn't implement IWorkflowProfile.
                // LoadFieldDefinitions then marks every requested field with the
                // no-connection-profile error.
                if (this.activity is IWorkflowProfile)
                {
                    return ((IWorkflowProfile)this.activity).ConnectionProfile;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the activity being configured.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx Activity
        {
            get
            {
                return this.activity;
            }

            set
            {
                // Both editors get the same activity, so they resolve tokens against the same
                // owner.
                this.activity = value;
                this.uxFieldValue.Activity = this.activity;
                this.uxFieldValues.Activity = this.activity;
            }
        }

        /// <summary>
        /// Gets or sets a string that the <see cref="ChooseFieldsDialog"/> is to display as help text when the user clicks the control's help button.
        /// </summary>
        public string ChooseFieldsDialogHelpTopic { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this control is read-only.
        /// </summary>
        [Browsable(false)]
        public bool ReadOnly
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.readOnly;
            }

            set
            {
                // Acts only when the value actually changes. It disables the Choose Fields button
                // and passes the flag to both editors.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    this.uxChooseFields.Enabled = !this.ReadOnly;
                    this.uxFieldValues.ReadOnly = this.ReadOnly;
                    this.uxFieldValue.ReadOnly = this.ReadOnly;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is filtering by template.
        /// </summary>
        [Browsable(false)]
        public bool FilterByTemplate
        {
            get
            {
                return this.filterByTemplate;
            }

            set
            {
                this.filterByTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the template the control is filtering by.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TemplateToFilterBy
        {
            get
            {
                return this.templateToFilterBy;
            }

            set
            {
                this.templateToFilterBy = value;
            }
        }

        /// <summary>
        /// Gets or sets the token filter.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, object, bool> TokenFilter
        {
            get
            {
                // Read from the single-value editor only. The setter writes both editors, so they
                // stay in step only when the filter is set through this property.
                return this.uxFieldValue.TokenFilter;
            }

            set
            {
                this.uxFieldValue.TokenFilter = value;
                this.uxFieldValues.TokenFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets the user state that is associated with the <see cref="TokenFilter"/> property.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TokenFilterUserState
        {
            get
            {
                // Like TokenFilter, read from the single-value editor and written to both.
                return this.uxFieldValue.TokenFilterUserState;
            }

            set
            {
                this.uxFieldValue.TokenFilterUserState = value;
                this.uxFieldValues.TokenFilterUserState = value;
            }
        }

        /// <summary>
        /// Gets or sets the field definitions.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<FieldValue> FieldValues
        {
            get
            {
                // Builds a new list in grid row order. Each item is the FieldValue object held in
                // the row's Tag, so changing one changes that row's data.
                List<FieldValue> returnList = new List<FieldValue>();

                foreach (DataGridViewRow row in this.uxFields.Rows)
                {
                    returnList.Add((FieldValue)row.Tag);
                }

                return returnList;
            }

            set
            {
                // Clears the grid first. A null or empty list leaves it empty and sets
                // IsMultivalued to false.
                this.uxFields.Rows.Clear();
                if (value != null && value.Count > 0)
                {
                    List<FieldDefinition> fields = new List<FieldDefinition>();
                    List<FieldDefinition> fieldsToLoad = new List<FieldDefinition>();

                    foreach (FieldValue item in value)
                    {
                        // Only fields without loaded metadata are sent to the server. All fields,
                        // in the order given, go to SetFields.
                        if (!item.Field.IsLoaded)
                        {
                            fieldsToLoad.Add(item.Field);
                        }

                        fields.Add(item.Field);
                    }

                    // Loading happens before SetFields, so each field's IsMultivalued and any
                    // error text are known when its row is built.
                    this.LoadFieldDefinitions(fieldsToLoad.AsReadOnly());
                    this.SetFields(fields.ToArray(), value);
                    return;
                }

                this.IsMultivalued = false;
            }
        }

        /// <summary>
        /// Gets or sets whether fields tokens can be selected for the field name and field value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowFieldsToken
        {
            get
            {
                // Read from the single-value editor. The setter keeps both editors the same.
                return this.uxFieldValue.ShowFieldsToken;
            }

            set
            {
                this.uxFieldValue.ShowFieldsToken = value;
                this.uxFieldValues.ShowFieldsToken = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control's current field is multivalued.
        /// </summary>
        public bool IsMultivalued
        {
            // The private setter raises IsMultivaluedChanged only on a real change.
            // Fields_SelectionChanged and the FieldValues setter are where it is assigned.
            get { return this.isMultivalued; }
            private set
            {
                if (this.isMultivalued != value)
                {
                    this.isMultivalued = value;
                    this.OnIsMultivaluedChanged();
                }
            }
        }

        /// <summary>
        /// Gets the splitter between the grid and the field text boxes.
        /// </summary>
        public SplitContainer SplitContainer
        {
            get
            {
                return this.uxSplitContainer;
            }
        }

        /// <summary>
        /// Refreshes the tokens available in the field value editors.
        /// </summary>
        public void RefreshTokens()
        {
            // Asks both editors to rebuild their token lists, which raises CustomizeTokens again
            // through OnCustomizeTokens.
            this.uxFieldValues.RefreshTokens();
            this.uxFieldValue.RefreshTokens();
        }

        /// <summary>
        /// Event handler method for the Resize event.
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnResize(EventArgs e)
        {
            // Centres the Choose Fields button horizontally in the grid panel. For example, a
            // 300-pixel panel and a 100-pixel button give Left = 100.
            base.OnResize(e);

            // The button field is null until InitializeComponent creates it, so a resize before
            // that skips the centring.
            if (uxChooseFields != null)
            {
                // Reposition to center
                this.uxChooseFields.Left = (this.uxSplitContainer.Panel1.Width - this.uxChooseFields.Width) / 2;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the control and optionally releases the managed resources. 
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Unregisters help whether or not disposing is true. The designer container and the
            // activity reference are released only when disposing.
            LfHelpProvider.UnregisterControl(this);
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                this.activity = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the <see cref="CustomizeTokens"/> event.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">An EventArgs object containing event information.</param>
        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Outside subscribers fill the token list first. After that, a token named after the
            // activity's SafeName is added for the activity.
            if (this.CustomizeTokens != null)
            {
                this.CustomizeTokens(sender, e);
            }

            // Add a token for the current activity.
            if (this.activity == null)
            {
                return;
            }

            // One token object is built here and added to whichever TokenData ends up holding it.
            Token token = new Token(this.activity.SafeName, Resources.ParentToken, typeof(object), null, true, TokenMetaTypes.ActivityToken);

            bool firstActivityToken = false;
            // Looks for existing token data owned by this same activity instance. The first match
            // receives the token, and the flag stops a second entry being made.
            if (e.Value != null && this.activity != null && !string.IsNullOrEmpty(this.activity.SafeName))
            {
                // Find a token data for the activity to add the new token.
                foreach (TokenData data in e.Value)
                {
                    if (object.ReferenceEquals(data.Owner, this.activity))
                    {
                        data.ManagedTokens.Add(token);
                        firstActivityToken = true;
                        break;
                    }
                }
            }
            
            // When no owner matched, or the SafeName was empty, new TokenData is made for the
            // activity and added to the list as its own collection.
            if (!firstActivityToken)
            {
                TokenData data = new TokenData(this.activity);
                data.ManagedTokens.Add(token);
                e.Value.Add(new TokenCollection(new List<TokenData>() { data }));
            }
        }

        /// <summary>
        /// Raises the <see cref="ValidateToken"/> event.
        /// </summary>
        /// <param name="e">A <see cref="TokenTextBoxBase.ValidateTokenEventArgs"/> object containing event data.</param>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // The control itself is passed as sender, not the editor that raised the validation.
            if (this.ValidateToken != null)
            {
                this.ValidateToken(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="IsMultivaluedChanged"/> event.
        /// </summary>
        protected virtual void OnIsMultivaluedChanged()
        {
            if (this.IsMultivaluedChanged != null)
            {
                this.IsMultivaluedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies the changed value.
        /// </summary>
        private void ApplyValueChange()
        {
            // Does nothing while a row is being loaded or when no row is selected. Otherwise it
            // writes the editor state into the first selected row's FieldValue.
            if (!this.doingFieldChange && this.uxFields.SelectedRows.Count > 0)
            {
                DataGridViewRow row = this.uxFields.SelectedRows[0];
                FieldValue fieldValue = (FieldValue)row.Tag;
                string multivalueHandlingText = string.Empty;
                // For multivalued fields, handling comes from the link cell's text. Any text other
                // than the Clear or Append strings, including an empty cell, counts as Replace.
                // Single-valued fields keep the handling they already had.
                if (fieldValue.Field.IsMultivalued)
                {
                    multivalueHandlingText = (string)row.Cells[this.uxColumnMultivalued.Index].Value;
                    if (multivalueHandlingText == Resources.ClearFieldValues)
                    {
                        fieldValue.MultivalueHandling = FieldValue.MultivalueFieldHandling.Clear;
                    }
                    else if (multivalueHandlingText == Resources.AppendFieldValues)
                    {
                        fieldValue.MultivalueHandling = FieldValue.MultivalueFieldHandling.Append;
                    }
                    else
                    {
                        fieldValue.MultivalueHandling = FieldValue.MultivalueFieldHandling.Replace;
                    }

                    // The multi-value list is stored even when handling is Clear, so switching
                    // back to Append or Replace brings back the earlier entries.
                    fieldValue.Value = this.uxFieldValues.Values;
                }
                else
                {
                    // A single value is always stored as a one-element array, even when it is an
                    // empty string.
                    fieldValue.Value = new string[] { this.uxFieldValue.Value };
                }

                // Example: a multivalued row switched to Clear with values a and b keeps Value as
                // a and b, but its summary cell is set to an empty string.
                if (fieldValue.MultivalueHandling == FieldValue.MultivalueFieldHandling.Clear)
                {
                    row.Cells[this.uxColumnValue.Index].Value = string.Empty;
                }
                else
                {
                    row.Cells[this.uxColumnValue.Index].Value = FieldValue.GetSummary(fieldValue);
                }
            }
        }

        /// <summary>
        /// Generates the default value for the specified field.
        /// </summary>
        /// <param name="field">The field to generate the default value for.</param>
        private string[] GetDefaultValue(FieldDefinition field)
        {
            // A Date, Time or DateTime field whose default is a DateTime is formatted with the
            // matching StringConvert helper. Any other non-null default uses ToString. A null
            // default gives an empty array, never null.
            if (field.DefaultValue != null)
            {
                if (field.FieldType == Obnevio.ComponentModel.FieldType.Date && field.DefaultValue is DateTime)
                {
                    string value = StringConvert.GetDateString((DateTime)field.DefaultValue);
                    return new string[] { value };
                }
                else if (field.FieldType == Obnevio.ComponentModel.FieldType.Time && field.DefaultValue is DateTime)
                {
                    string value = StringConvert.GetTimeString((DateTime)field.DefaultValue);
                    return new string[] { value };
                }
                else if (field.FieldType == Obnevio.ComponentModel.FieldType.DateTime && field.DefaultValue is DateTime)
                {
                    string value = StringConvert.GetShortDateTimeString((DateTime)field.DefaultValue);
                    return new string[] { value };
                }

                return new string[] { field.DefaultValue.ToString() };
            }

            return new string[0];
        }

        /// <summary>
        /// Event handler method for the Row Selection Changed event.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event information.</param>
        private void Fields_RowSelectionChanged(object sender, DataGridViewEx.RowSelectionChangedEventArgs e)
        {
            // A selected row draws all three link colours in the highlight text colour, and any
            // other row draws them in blue. This matches the selection colours the grid uses for
            // ordinary cells.
            int multivaluedColumnIndex = this.uxColumnMultivalued.Index;
            ((DataGridViewLinkCell)e.Row.Cells[multivaluedColumnIndex]).ActiveLinkColor = e.IsSelected ?
                SystemColors.HighlightText : Color.Blue;
            ((DataGridViewLinkCell)e.Row.Cells[multivaluedColumnIndex]).LinkColor = e.IsSelected ?
                SystemColors.HighlightText : Color.Blue;
            ((DataGridViewLinkCell)e.Row.Cells[multivaluedColumnIndex]).VisitedLinkColor = e.IsSelected ?
                SystemColors.HighlightText : Color.Blue;
        }

        /// <summary>
        /// Event handler called when a cell in the data grid is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void Fields_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to clicks on the link column of a real row (the header row is -1), and
            // only when the control isn't read-only.
            if (e.ColumnIndex == this.uxColumnMultivalued.Index &&
                e.RowIndex >= 0 &&
                !this.ReadOnly)
            {
                DataGridViewRow row = this.uxFields.Rows[e.RowIndex];
                FieldValue fieldValue = (FieldValue)row.Tag;
                // Only multivalued fields have handling options. Clicking the link of a
                // single-valued row does nothing.
                if (fieldValue.Field.IsMultivalued)
                {
                    // Selects the row first, so ApplyValueChange, which works on the selected row,
                    // later updates this same row.
                    row.Selected = true;
                    Rectangle cellRectangle = this.uxFields.GetCellDisplayRectangle(this.uxColumnMultivalued.Index, e.RowIndex, false);
                    // The menu's Tag records the clicked cell, so MultivalueOptions_ItemClicked
                    // knows which cell to rewrite.
                    this.uxMultivalueOptions.Tag = this.uxFields[this.uxColumnMultivalued.Index, e.RowIndex];
                    // Drops the menu below the cell, lined up with its left edge in left-to-right
                    // layout or its right edge in right-to-left layout.
                    this.uxMultivalueOptions.Show(
                        this.uxFields,
                        this.RightToLeft == RightToLeft.No ? cellRectangle.Left : cellRectangle.Right,
                        cellRectangle.Bottom);
                }
            }
        }

        /// <summary>
        /// Event handler called when mouse is up on a cell in the data grid.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void Fields_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click on the name or value cell of a real row opens the delete/refresh menu,
            // unless the control is read-only.
            if (!this.ReadOnly &&
                e.Button == MouseButtons.Right &&
                e.RowIndex >= 0)
            {
                if (e.ColumnIndex == this.uxColumnName.Index ||
                    e.ColumnIndex == this.uxColumnValue.Index)
                {
                    DataGridViewCell cell = this.uxFields[e.ColumnIndex, e.RowIndex];
                    // Making the clicked cell current selects its whole row, because of full-row
                    // selection. ContextMenu_Opening then sees a selection and enables the items.
                    this.uxFields.CurrentCell = cell;
                    cell.Selected = true;
                    Rectangle cellRectangle = this.uxFields.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    // e.X and e.Y are relative to the cell, so adding the cell rectangle's origin
                    // gives the menu position in grid coordinates.
                    this.uxContextMenu.Show(
                        this.uxFields,
                        cellRectangle.X + e.X,
                        cellRectangle.Y + e.Y);
                }
            }
        }

        /// <summary>
        /// Event handler called when the selection state changes in the data grid.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void Fields_SelectionChanged(object sender, EventArgs e)
        {
            // Hides all three editors, then shows at most one. The group box stays visible
            // whenever any row is selected, so an unloaded field with no error shows an empty box.
            this.doingFieldChange = true;
            this.uxFieldValue.Visible = false;
            this.uxFieldValues.Visible = false;
            this.uxErrorMessage.Visible = false;
            this.uxFieldValueContainer.Visible = this.uxFields.SelectedRows.Count > 0;

            // The grid is single-select, so this branch covers any selection.
            if (this.uxFields.SelectedRows.Count == 1)
            {
                DataGridViewRow row = this.uxFields.SelectedRows[0];
                FieldValue fieldValue = (FieldValue)row.Tag;

                if (fieldValue.Field.IsLoaded)
                {
                    if (fieldValue.Field.IsMultivalued)
                    {
                        // Field and Values are set before visibility is decided. The list stays
                        // hidden when the row's link text is the Clear string.
                        this.IsMultivalued = true;
                        this.uxFieldValues.Field = fieldValue.Field;
                        this.uxFieldValues.Values = fieldValue.Value;

                        string multivalueHandlingText = (string)row.Cells[this.uxColumnMultivalued.Index].Value;
                        this.uxFieldValues.Visible = multivalueHandlingText != Resources.ClearFieldValues;
                    }
                    else
                    {
                        this.IsMultivalued = false;
                        this.uxFieldValue.Field = fieldValue.Field;
                        // An empty value array shows as an empty string in the single-value
                        // editor.
                        this.uxFieldValue.Value = fieldValue.Value.Length > 0 ? fieldValue.Value[0] : string.Empty;
                        this.uxFieldValue.Visible = true;
                    }
                }
                else if (!string.IsNullOrEmpty(fieldValue.Field.Error))
                {
                    // A field that failed to load shows its error text in the read-only message
                    // box. IsMultivalued is set to true in this case.
                    this.IsMultivalued = true;
                    this.uxErrorMessage.Text = fieldValue.Field.Error;
                    this.uxErrorMessage.Visible = true;
                }
            }

            // Cleared only after every editor assignment, so ApplyValueChange ignores all change
            // events raised above.
            this.doingFieldChange = false;
        }

        /// <summary>
        /// Event handler called when something is added to the values list box.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_ItemAdded(object sender, EventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// Event handler called when something is removed from the values list box.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_ItemRemoved(object sender, EventArgs e)
        {
            // Each list change (removal, reorder, value edit) is copied into the selected row
            // right away.
            this.ApplyValueChange();
        }

        /// <summary>
        /// Event handler called when something is reordered in the values list box.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_ItemsReordered(object sender, EventArgs e)
        {
            this.ApplyValueChange();
        }

        /// <summary>
        /// Event handler called when the value for something in the values list box is changed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_ItemValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.ApplyValueChange();
        }

        /// <summary>
        /// Event handler called when the single field value's text is changed.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValue_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            // In the single-value editor, only a committed value is written back, not each
            // keystroke.
            this.ApplyValueChange();
        }

        /// <summary>
        /// Event handler called when the single field value's tokens are customized
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValue_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Both editors route token requests through OnCustomizeTokens, which also adds the
            // activity's own token.
            this.OnCustomizeTokens(sender, e);
        }

        /// <summary>
        /// Event handler called whn token validation is needed for the single field value
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValue_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            this.OnValidateToken(e);
        }

        /// <summary>
        /// Event handler when the custom token dialog is requested.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="args">Event arguments.</param>
        private void FieldValue_ShowTokenDialog(object sender, HandledEventArgs args)
        {
            // Forwards the original sender and args, so a subscriber can set Handled and the
            // editor can see it.
            if (this.ShowTokenDialog != null)
            {
                this.ShowTokenDialog(sender, args);
            }
        }

        /// <summary>
        /// Event handler called when the multiple field value's tokens are being generated.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            this.OnCustomizeTokens(sender, e);
        }

        /// <summary>
        /// Event handler called when token validation is needed for the multiple field values.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void FieldValues_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            this.OnValidateToken(e);
        }

        /// <summary>
        /// Event handler called when the replace existing option changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ReplaceExisting_CheckedChanged(object sender, EventArgs e)
        {
            this.ApplyValueChange();
        }

        /// <summary>
        /// Event handler called when the append to existing values option changes.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void AppendExistingValues_CheckedChanged(object sender, EventArgs e)
        {
            this.ApplyValueChange();
        }

        /// <summary>
        /// Loads metadata for specified fields.
        /// </summary>
        /// <param name="fieldsToLoad">The fields to load.</param>
        private void LoadFieldDefinitions(ReadOnlyCollection<FieldDefinition> fieldsToLoad)
        {
            // If the current editing control references a field that is about to be loaded, then reload it.
            if (fieldsToLoad.Contains(this.uxFieldValue.Field))
            {
                // An editor whose field is about to be reloaded is detached here.
                // Fields_SelectionChanged gives it the refreshed definition the next time a row is
                // selected.
                this.uxFieldValue.Field = null;
            }

            if (fieldsToLoad.Contains(this.uxFieldValues.Field))
            {
                this.uxFieldValues.Field = null;
            }

            // The profile is read once. One connection, disposed at the end of the using block,
            // serves every field in the list.
            ConnectionProfile connectionProfile = this.ConnectionProfile;
            if (connectionProfile != null)
            {
                try
                {
                    ConnectionInfo info = connectionProfile.ToConnectionInfo();
                    using (LFConnection lfConnection = LFConnection.OpenConnection(info, info.Version))
                    {
                        LFDatabase database = lfConnection.Repository;

                        foreach (FieldDefinition field in fieldsToLoad)
                        {
                            // Fields are looked up by name. A name the repository doesn't know
                            // sets the field's Error to a message naming the field, server and
                            // repository.
                            LFTemplateField lfField = database.GetTemplateFieldByName(field.Name);

                            if (lfField != null)
                            {
                                field.Load(lfField, true);
                            }
                            else
                            {
                                string message = string.Format(
                                    CultureInfo.CurrentCulture,
                                    ActivityWarnings.AssignTemplateActivity_FieldNotFound,
                                    field.Name,
                                    connectionProfile.Server,
                                    connectionProfile.Repository);
                                field.Error = CommonWorkflowSR.Formatting.FormatColonPair(CommonWorkflowStrings.Error, message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, whether from opening the connection or from a lookup, gives
                    // every field in the list the same error text, whichever point the failure
                    // happened at.
                    string baseMessage = string.Format(
                            CultureInfo.CurrentCulture,
                            ActivityWarnings.AssignTemplateActivity_ConnectionProfileError,
                            ex.Message);

                    foreach (FieldDefinition field in fieldsToLoad)
                    {
                        field.Error = CommonWorkflowSR.Formatting.FormatColonPair(CommonWorkflowStrings.Error, baseMessage);
                    }
                }
            }
            else
            {
                // No profile: every requested field gets the no-connection-profile warning, and no
                // connection is attempted.
                foreach (FieldDefinition field in fieldsToLoad)
                {
                    field.Error = ActivityWarnings.AssignTemplateActivity_NoConnectionProfile;
                }
            }
        }

        /// <summary>
        /// Gets the list of fields used by the current activity.
        /// </summary>
        private FieldDefinition[] GetConfiguredFields()
        {
            // Returns the field of each row in grid order. ChooseFields_Click uses it to preselect
            // the current fields in the dialog.
            List<FieldDefinition> selectedFields = new List<FieldDefinition>();
            foreach (DataGridViewRow row in this.uxFields.Rows)
            {
                FieldValue fieldValue = (FieldValue)row.Tag;
                selectedFields.Add(fieldValue.Field);
            }

            return selectedFields.ToArray();
        }

        /// <summary>
        /// Sets the contents of the field grid.
        /// </summary>
        /// <param name="fields">The fields selected.</param>
        /// <param name="oldValues">The old field values.</param>
        private void SetFields(FieldDefinition[] fields, List<FieldValue> oldValues)
        {
            // Rebuilds the grid from scratch, one row per field in the given order. Values from
            // oldValues are carried over where they match.
            this.uxFields.Rows.Clear();
            bool hasMultivaluedFields = false;

            // Update the selected fields with the previous status or a default one.
            foreach (FieldDefinition field in fields)
            {
                // A field with no matching old value starts with Append handling.
                FieldValue.MultivalueFieldHandling handling = FieldValue.MultivalueFieldHandling.Append;
                string[] value = null;
                // Matches by reference or by equal name, and the first match wins. A field
                // reloaded as a new object with the same name still keeps its old value and
                // handling.
                foreach (FieldValue oldValue in oldValues)
                {
                    if (object.ReferenceEquals(oldValue.Field, field) ||
                        oldValue.Field.Name == field.Name)
                    {
                        value = oldValue.Value;
                        handling = oldValue.MultivalueHandling;
                        break;
                    }
                }

                // No earlier value means the field's default value is used. This may be an empty
                // array, never null.
                if (value == null)
                {
                    // Get the default value for the new field.
                    value = this.GetDefaultValue(field);
                }

                // Example: an old value of a and b on a field that is now single-valued becomes
                // just a.
                if (value != null && value.Length > 1 && !field.IsMultivalued)
                {
                    // Turning off multivalued setting, clean up the value.
                    value = new string[] { value[0] };
                }

                // The summary is built from the new FieldValue. The link text is set only for
                // multivalued fields, and Clear also blanks the summary.
                FieldValue fieldValue = new FieldValue(field, value, handling);
                string summaryValue = FieldValue.GetSummary(fieldValue);
                string multivaluedOption = string.Empty;
                if (field.IsMultivalued)
                {
                    if (handling == FieldValue.MultivalueFieldHandling.Clear)
                    {
                        multivaluedOption = Resources.ClearFieldValues;
                        summaryValue = string.Empty;
                    }
                    else if (handling == FieldValue.MultivalueFieldHandling.Append)
                    {
                        multivaluedOption = Resources.AppendFieldValues;
                    }
                    else
                    {
                        multivaluedOption = Resources.ReplaceFieldValues;
                    }
                }

                DataGridViewRow newRow = new DataGridViewRow();
                // Cell order must match the grid's column order: name, summary, multivalue option.
                newRow.CreateCells(this.uxFields, field.Name, summaryValue, multivaluedOption);
                newRow.Tag = fieldValue;
                this.uxFields.Rows.Add(newRow);
                hasMultivaluedFields |= field.IsMultivalued;
            }

            if (this.uxFields.Rows.Count > 0)
            {
                // Selecting the first row fires SelectionChanged, so the editors show that row
                // straight away.
                this.uxFields.Rows[0].Selected = true;
                this.uxNoFieldsLabel.Visible = false;
            }
            else
            {
                this.uxNoFieldsLabel.Visible = true;
            }

            // The link column is shown only when at least one row is multivalued.
            this.uxColumnMultivalued.Visible = hasMultivaluedFields;
        }

        /// <summary>
        /// Event handler call when the choose fields button is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ChooseFields_Click(object sender, EventArgs e)
        {
            // Any failure, including one while fetching fields from the server, is reported in a
            // short error dialog instead of being passed up.
            try
            {
                using (ChooseFieldsDialog d = new ChooseFieldsDialog(true))
                {
                    // Shows the wait cursor while Initialize runs, since the first call may fetch
                    // field and template lists over the profile's connection.
                    Cursor.Current = Cursors.WaitCursor;

                    if (this.fieldsCache == null || this.templatesCache == null)
                    {
                        // The out parameters write straight into the cache fields, so later clicks
                        // take the cached branch.
                        d.Initialize(this.ConnectionProfile, out this.fieldsCache, out this.templatesCache);
                    }
                    else
                    {
                        d.Initialize(this.fieldsCache, this.templatesCache);
                    }

                    // Preselects the fields already in the grid.
                    d.FieldsToInclude = this.GetConfiguredFields();

                    if (this.FilterByTemplate)
                    {
                        d.TemplateFilter = this.TemplateToFilterBy;
                    }

                    if (this.ChooseFieldsDialogHelpTopic != null)
                    {
                        d.HelpTopic = this.ChooseFieldsDialogHelpTopic;
                    }

                    Cursor.Current = Cursors.Default;

                    // Nothing changes unless the user confirms with OK.
                    if (d.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // Every chosen field is reloaded from the server, even ones already
                        // loaded. The FieldValues argument below is evaluated before SetFields
                        // clears the rows, so existing values are captured first.
                        List<FieldDefinition> fieldsToLoad = new List<FieldDefinition>(d.FieldsToInclude);
                        this.LoadFieldDefinitions(fieldsToLoad.AsReadOnly());

                        // Set the new fields while preserving the existing field values
                        this.SetFields(d.FieldsToInclude, this.FieldValues);

                        // The template filter the user left in the dialog becomes the control's
                        // filter. An empty filter turns filtering off and leaves
                        // TemplateToFilterBy unchanged.
                        if (!string.IsNullOrEmpty(d.TemplateFilter))
                        {
                            this.FilterByTemplate = true;
                            this.TemplateToFilterBy = d.TemplateFilter;
                        }
                        else
                        {
                            this.FilterByTemplate = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Event hanlder called when the opening event of the context menu is triggered.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Both menu items need a selected row.
            this.uxDelete.Enabled = this.uxFields.SelectedRows.Count > 0;
            this.uxRefresh.Enabled = this.uxFields.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Event hanlder called when the an item in the conetxt menu is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.uxDelete)
            {
                // The selection is copied into an ArrayList first, because removing rows changes
                // SelectedRows while it is being enumerated. Deleting from this menu asks for no
                // confirmation.
                foreach (DataGridViewRow item in new System.Collections.ArrayList(this.uxFields.SelectedRows))
                {
                    this.uxFields.Rows.Remove(item);
                }
            }
            else if (e.ClickedItem == this.uxRefresh)
            {
                List<FieldDefinition> fieldsToLoad = new List<FieldDefinition>();
                // Refreshes only the first selected row's field. ContextMenu_Opening makes sure
                // there is one.
                DataGridViewRow row = this.uxFields.SelectedRows[0];
                fieldsToLoad.Add(((FieldValue)row.Tag).Field);
                this.LoadFieldDefinitions(fieldsToLoad.AsReadOnly());
                // Clearing the selection and selecting the row again raises SelectionChanged, so
                // the editors show the reloaded metadata or the new error.
                this.uxFields.ClearSelection();
                row.Selected = true;
            }
        }

        /// <summary>
        /// Event hanlder called when the an item in the multivalue options context menu is clicked.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void MultivalueOptions_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Reads the cell stored by Fields_CellContentClick. If the menu was opened some other
            // way, the Tag is null and nothing happens.
            DataGridViewCell cell = (DataGridViewCell)this.uxMultivalueOptions.Tag;
            if (cell != null)
            {
                if (e.ClickedItem == this.uxItemAppend)
                {
                    cell.Value = Resources.AppendFieldValues;
                    this.uxFieldValues.Visible = true;
                }
                else if (e.ClickedItem == this.uxItemReplace)
                {
                    cell.Value = Resources.ReplaceFieldValues;
                    this.uxFieldValues.Visible = true;
                }
                else if (e.ClickedItem == this.uxItemClear)
                {
                    cell.Value = Resources.ClearFieldValues;
                    this.uxFieldValues.Visible = false;
                }

                // ApplyValueChange reads the cell text written above. The row was selected when
                // the menu opened, so the change lands on that cell's row.
                this.ApplyValueChange();
            }
        }

        /// <summary>
        /// Event hanlder called during the key up event of the fields list view.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void uxFields_KeyUp(object sender, KeyEventArgs e)
        {
            // Compares the full KeyData, so Delete with a modifier such as Shift doesn't match.
            // Handled is set for a plain Delete even when nothing is removed.
            if (e.KeyData == Keys.Delete)
            {
                if (this.uxFields.SelectedRows.Count > 0)
                {
                    // The confirmation names only the first selected row's field, though every
                    // selected row is removed on Yes.
                    string confirmDelete = string.Format(Resources.AssignTemplate_DeleteFieldConfirmation, ((FieldValue)this.uxFields.SelectedRows[0].Tag).Field.Name);

                    DialogResult deleteResults = RtlMessageBox.Show(
                        this,
                        confirmDelete,
                        CommonWorkflowStrings.ConfirmDeletionCaption,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);

                    if (deleteResults == DialogResult.Yes)
                    {
                        foreach (DataGridViewRow item in new System.Collections.ArrayList(this.uxFields.SelectedRows))
                        {
                            this.uxFields.Rows.Remove(item);
                        }
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditFieldValuesControl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.uxErrorMessage = new LfTextBox();
            this.uxSplitContainer = new SplitContainer();
            this.uxNoFieldsLabel = new Label();
            this.uxChooseFields = new Button();
            this.uxFields = new DataGridViewEx();
            this.uxFieldValueContainer = new RtlGroupBox();
            this.uxFieldValue = new EditFieldValueControl();
            this.uxFieldValues = new EditMVFieldValueControl();
            this.uxContextMenu = new ThemedContextMenuStrip(this.components);
            this.uxDelete = new ToolStripMenuItem();
            this.uxRefresh = new ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.uxMultivalueOptions = new ThemedContextMenuStrip(this.components);
            this.uxItemAppend = new ToolStripMenuItem();
            this.uxItemReplace = new ToolStripMenuItem();
            this.uxItemClear = new ToolStripMenuItem();
            this.uxColumnName = new DataGridViewTextBoxColumn();
            this.uxColumnValue = new DataGridViewTextBoxColumn();
            this.uxColumnMultivalued = new DataGridViewLinkColumn();
            ((ISupportInitialize)this.uxSplitContainer).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            ((ISupportInitialize)this.uxFields).BeginInit();
            this.uxFieldValueContainer.SuspendLayout();
            this.uxContextMenu.SuspendLayout();
            this.uxMultivalueOptions.SuspendLayout();
            this.SuspendLayout();

            // uxErrorMessage
            resources.ApplyResources(this.uxErrorMessage, "uxErrorMessage");
            this.uxErrorMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.uxErrorMessage.Name = "uxErrorMessage";
            this.uxErrorMessage.ReadOnly = true;

            // uxSplitContainer
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.Name = "uxSplitContainer";
            this.uxSplitContainer.Panel1.Controls.Add(this.uxNoFieldsLabel);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxChooseFields);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxFields);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxFieldValueContainer);

            // uxNoFieldsLabel
            resources.ApplyResources(this.uxNoFieldsLabel, "uxNoFieldsLabel");
            this.uxNoFieldsLabel.BackColor = SystemColors.Window;
            this.uxNoFieldsLabel.Name = "uxNoFieldsLabel";

            // uxChooseFields
            resources.ApplyResources(this.uxChooseFields, "uxChooseFields");
            this.uxChooseFields.Name = "uxChooseFields";
            this.uxChooseFields.UseVisualStyleBackColor = true;
            this.uxChooseFields.Click += this.ChooseFields_Click;

            // uxFields
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeColumns = false;
            this.uxFields.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.BackgroundColor = SystemColors.Window;
            this.uxFields.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.uxFields.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            this.uxFields.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxFields.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFields.Columns.AddRange(new DataGridViewColumn[] { this.uxColumnName, this.uxColumnValue, this.uxColumnMultivalued });
            this.uxFields.CustomSecondarySortColumn = null;
            this.uxFields.CustomSecondarySortDescending = true;
            this.uxFields.CustomSortColumn = null;
            this.uxFields.CustomSortDescending = true;
            this.uxFields.DefaultCustomSortOrder = SortOrder.Descending;
            this.uxFields.MultiSelect = false;
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowTemplate.Height = 15;
            this.uxFields.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.uxFields.StandardTab = true;
            this.uxFields.RowSelectionChanged += this.Fields_RowSelectionChanged;
            this.uxFields.CellContentClick += this.Fields_CellContentClick;
            this.uxFields.CellMouseUp += this.Fields_CellMouseUp;
            this.uxFields.SelectionChanged += this.Fields_SelectionChanged;
            this.uxFields.KeyUp += this.uxFields_KeyUp;

            // uxFieldValueContainer
            this.uxFieldValueContainer.Controls.Add(this.uxErrorMessage);
            this.uxFieldValueContainer.Controls.Add(this.uxFieldValue);
            this.uxFieldValueContainer.Controls.Add(this.uxFieldValues);
            resources.ApplyResources(this.uxFieldValueContainer, "uxFieldValueContainer");
            this.uxFieldValueContainer.Name = "uxFieldValueContainer";
            this.uxFieldValueContainer.RightToLeftLayout = false;
            this.uxFieldValueContainer.TabStop = false;

            // uxFieldValue
            resources.ApplyResources(this.uxFieldValue, "uxFieldValue");
            this.uxFieldValue.Name = "uxFieldValue";
            this.uxFieldValue.ReadOnly = false;
            this.uxFieldValue.RightToLeftLayout = false;

            // uxFieldValues
            this.uxFieldValues.AllowReordering = true;
            resources.ApplyResources(this.uxFieldValues, "uxFieldValues");
            this.uxFieldValues.AutoSizeHeight = false;
            this.uxFieldValues.Name = "uxFieldValues";
            this.uxFieldValues.ReadOnly = false;
            this.uxFieldValues.RightToLeftLayout = false;
            this.uxFieldValues.WrapEnterKeyNavigation = true;

            // uxContextMenu
            this.uxContextMenu.Items.AddRange(new ToolStripItem[] { this.uxDelete, this.uxRefresh });
            this.uxContextMenu.Name = "uxContextMenu";
            resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
            this.uxContextMenu.Opening += this.ContextMenu_Opening;
            this.uxContextMenu.ItemClicked += this.ContextMenu_ItemClicked;

            // uxDelete
            this.uxDelete.Name = "uxDelete";
            resources.ApplyResources(this.uxDelete, "uxDelete");

            // uxRefresh
            this.uxRefresh.Name = "uxRefresh";
            resources.ApplyResources(this.uxRefresh, "uxRefresh");

            // dataGridViewTextBoxColumn1
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;

            // dataGridViewTextBoxColumn2
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;

            // dataGridViewTextBoxColumn3
            this.dataGridViewTextBoxColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = DataGridViewTriState.False;

            // uxMultivalueOptions
            this.uxMultivalueOptions.Items.AddRange(new ToolStripItem[] { this.uxItemAppend, this.uxItemReplace, this.uxItemClear });
            this.uxMultivalueOptions.Name = "uxMultivalueOptions";
            this.uxMultivalueOptions.ShowImageMargin = false;
            resources.ApplyResources(this.uxMultivalueOptions, "uxMultivalueOptions");
            this.uxMultivalueOptions.ItemClicked += this.MultivalueOptions_ItemClicked;

            // uxItemAppend
            this.uxItemAppend.Name = "uxItemAppend";
            resources.ApplyResources(this.uxItemAppend, "uxItemAppend");

            // uxItemReplace
            this.uxItemReplace.Name = "uxItemReplace";
            resources.ApplyResources(this.uxItemReplace, "uxItemReplace");

            // uxItemClear
            this.uxItemClear.Name = "uxItemClear";
            resources.ApplyResources(this.uxItemClear, "uxItemClear");

            // uxColumnName
            this.uxColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            this.uxColumnName.Resizable = DataGridViewTriState.False;
            this.uxColumnName.SortMode = DataGridViewColumnSortMode.NotSortable;

            // uxColumnValue
            this.uxColumnValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxColumnValue, "uxColumnValue");
            this.uxColumnValue.Name = "uxColumnValue";
            this.uxColumnValue.ReadOnly = true;
            this.uxColumnValue.Resizable = DataGridViewTriState.False;
            this.uxColumnValue.SortMode = DataGridViewColumnSortMode.NotSortable;

            // uxColumnMultivalued
            this.uxColumnMultivalued.ActiveLinkColor = Color.Blue;
            this.uxColumnMultivalued.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnMultivalued, "uxColumnMultivalued");
            this.uxColumnMultivalued.Name = "uxColumnMultivalued";
            this.uxColumnMultivalued.ReadOnly = true;
            this.uxColumnMultivalued.Resizable = DataGridViewTriState.False;
            this.uxColumnMultivalued.SortMode = DataGridViewColumnSortMode.Automatic;
            this.uxColumnMultivalued.VisitedLinkColor = Color.Blue;

            // EditFieldValuesControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxSplitContainer);
            this.DoubleBuffered = true;
            this.Name = "EditFieldValuesControl";
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel1.PerformLayout();
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.uxSplitContainer).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            ((ISupportInitialize)this.uxFields).EndInit();
            this.uxFieldValueContainer.ResumeLayout(false);
            this.uxFieldValueContainer.PerformLayout();
            this.uxContextMenu.ResumeLayout(false);
            this.uxMultivalueOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
