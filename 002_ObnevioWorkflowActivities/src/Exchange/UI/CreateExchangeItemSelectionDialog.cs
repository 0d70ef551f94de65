using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    /// <summary>
    /// Dialog that allows the user to define the fields of an Exchange or iCalendar item.
    /// </summary>
    public class CreateExchangeItemSelectionDialog : AbstractDialogForm
    {
        /// <summary>
        /// Working copy of the caller's options. The setter clones the value it is given, so edits
        /// change only this copy, which the caller reads back through Options.
        /// </summary>
        private CreateExchangeItemOptions options;
        /// <summary>
        /// Item type the UI was last built for. It stays null until the first
        /// RefreshUIToShowSelectedItemType, which uses it to tell the first build apart from a type
        /// switch.
        /// </summary>
        private ExchangeItemType? previousSelectedItemType = null;
        private IActivityProxyEx activityContext;
        /// <summary>
        /// Field data saved across type switches, keyed by field name, so a later save overwrites
        /// an earlier one. Every entry is offered to each newly created item, so a value can
        /// survive a switch to a type without that field and back again.
        /// </summary>
        private Dictionary<ExchangeItemField, ExchangeItemFieldData> previousItemFields = new Dictionary<ExchangeItemField, ExchangeItemFieldData>();
        /// <summary>
        /// Set in OnShown. Until then, selection changes made by LoadOptionsToUI are ignored and
        /// RefreshLayout does nothing.
        /// </summary>
        private bool dialogLoaded = false;
        private bool editMode = false;
        /// <summary>
        /// Grid row index whose value editor is currently showing. RefreshValueControlsForSelection
        /// uses it to avoid resetting the editor when the same row stays selected after an edit.
        /// </summary>
        private int? previousSelection = null;
        /// <summary>
        /// Decides in the constructor which item types the combo box offers.
        /// </summary>
        private CreateItemType itemType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label uxItemTypeLabel;
        private Obnevio.UI.ComboBoxEx uxItemType;
        private Obnevio.UI.FlowPanelWithLabels uxImportantItemsFlowPanel;
        private Obnevio.UI.DataGridViewEx uxFields;
        private Obnevio.UI.RtlGroupBox uxFieldValueGroupBox;
        private EditExchangeItemFieldValueControl uxFieldValue;
        private EditMVExchangeItemFieldValueControl uxFieldValues;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private Obnevio.UI.LfSplitContainer uxSplitContainer;
        private Obnevio.UI.FlowPanel uxTypeFlowPanel;
        private System.Windows.Forms.ContextMenuStrip uxContextMenu;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxValueColumn;
        private System.Windows.Forms.Label uxFieldInstructions;
        private Obnevio.UI.FlowPanel uxValuePanel;

        /// <summary>
        /// Constructor for the <see cref="CreateExchangeItemSelectionDialog"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        public CreateExchangeItemSelectionDialog(System.ComponentModel.ITypeDescriptorContext context, CreateItemType itemType = CreateItemType.Exchange)
        {
            InitializeComponent();

            this.itemType = itemType;
            // All four editor events lead to the grid handlers, which write the edited field back
            // to the item and redraw the selected row.
            uxFieldValues.ItemValueChanged += new EventHandler<Obnevio.ChangedEventArgs<string>>(HandleValueChangedFromGridMultivalue);
            uxFieldValues.ItemsReordered += new EventHandler(HandleValueChangedFromGridMultivalue);
            uxFieldValues.ItemRemoved += new EventHandler(HandleValueChangedFromGridMultivalue);
            uxFieldValue.ValueModified += new EventHandler(HandleValueChangedFromGrid);
            // Shared by the value editors here and by every flow-panel editor created later in
            // AddFieldToFlowPanel.
            activityContext = (IActivityProxyEx)context.Instance;
            uxFields.ContextMenuStrip = uxContextMenu;
            uxFieldValue.Activity = activityContext;
            uxFieldValues.Activity = activityContext;

            // Exchange mode lists three types. iCalendar mode lists two, and also replaces the
            // title and the help topic that InitializeComponent set.
            if(this.itemType == CreateItemType.Exchange)
            {
                uxItemType.Items.Add(ExchangeItemType.Task);
                uxItemType.Items.Add(ExchangeItemType.Appointment);
                uxItemType.Items.Add(ExchangeItemType.Contact);
            }
            else if(this.itemType == CreateItemType.ICal)
            {
                uxItemType.Items.Add(ExchangeItemType.ICalendarEvent);
                uxItemType.Items.Add(ExchangeItemType.ICalendarTodo);
                this.Text = Workflow.Resources.CreateICalendarItem_DialogTitle;
                HelpTopic = "Resources/Activities/Create_iCalendar_File"; 
            }
        }

        /// <summary>
        /// The <see cref="CreateExchangeItemOptions"/> item to show
        /// on the dialog.
        /// </summary>
        public CreateExchangeItemOptions Options
        {
            get { return options; }
            set
            {
                // The clone keeps dialog edits off the caller's object. LoadOptionsToUI then
                // selects the matching type, and the change event it raises is ignored because
                // dialogLoaded is still false.
                options = value.Clone();
                LoadOptionsToUI();
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether or not the dialog is in edit mode.
        /// </summary>
        public bool EditMode
        {
            get { return editMode; }
            set
            {
                // Acts only on a real change, so setting the same value does not trigger a
                // rebuild.
                if (editMode != value)
                {
                    editMode = value;
                    // note that item type can be implicitly determined
                    // by a sink operation output field, even though
                    // the field can no longer be edited, which 
                    // is why this is not simply making the item type
                    // editor read only in edit mode
                    uxItemType.Enabled = !value;
                    uxFieldValue.EditMode = value;
                    uxFieldValues.EditMode = value;
                    // Rebuilds the grid because which create-only and update-only fields are
                    // visible depends on the mode. This needs options to be assigned already,
                    // since RefreshGridAndPanel reads it.
                    RefreshGridAndPanel();
                }
            }
        }  

        /// <summary>
        /// The item type selected by the user.
        /// </summary>
        public ExchangeItemType SelectedItemType
        {
            // Reports Task when nothing is selected, which is the state before OnShown picks index
            // 0.
            get { return uxItemType.SelectedItem == null ? ExchangeItemType.Task : (ExchangeItemType)uxItemType.SelectedItem; }
            set
            {
                // Skips the assignment when the value is unchanged, so no extra
                // SelectedIndexChanged is raised.
                if (SelectedItemType != value)
                {
                    uxItemType.SelectedItem = value;
                }
            }
        }

        private void HandleItemTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            // because the value may be changed by us using the designer during
            // initialization, we need to not handle this as a user driven 
            // event until the dialog is fully loaded
            if (this.dialogLoaded)
            {
                RefreshUIToShowSelectedItemType();
            }
        }

        /// <summary>
        /// Handles three cases. On a real switch, for example Task to Appointment, it saves the
        /// fields the old item uses, creates a new item and offers every saved field to it. On the
        /// first build it creates an item only if none came with the options. Reselecting the same
        /// type changes nothing and only records the type again.
        /// </summary>
        private void RefreshUIToShowSelectedItemType()
        {
            if(this.previousSelectedItemType.HasValue &&
               this.previousSelectedItemType.Value != this.SelectedItemType)
            {
                // save current item fields states
                if (uxFields.Rows.Count > 0 && options.ExchangeItem != null)
                {
                    // Runs only when the grid has rows. Each field in use is copied into
                    // previousItemFields under its field name.
                    foreach (var item in options.ExchangeItem.GetFieldsInUse())
                    {
                        this.previousItemFields[item.FieldName] = item;
                    }
                }

                // recreate exchange item
                SetExchangeItemType();

                // restore any fields that were saved in setting the item type
                foreach (var item in this.previousItemFields.Values)
                {
                    // Offers every saved field, including ones saved on earlier switches, to the
                    // newly created item.
                    options.ExchangeItem.SetFieldDataIfApplicable(item);
                }
                
                this.RefreshGridAndPanel();
            }
            else if (!this.previousSelectedItemType.HasValue)
            {
                // the 'previousSelectedItemType' property is null
                // if there is no previously selected item type --
                // this is the first time the dialog has been loaded

                // but in edit mode we assume the exchange item is
                // loaded already
                if (options.ExchangeItem == null)
                {
                    SetExchangeItemType();
                }
                RefreshGridAndPanel();
            }

            // Recorded in every case, so the next call compares against the type now shown.
            this.previousSelectedItemType = this.SelectedItemType;
        }

        /// <summary>
        /// Called when form is shown.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Prunes the fields first, so the grid is built from the cleaned item.
            this.RemoveUnwantedFields();

            // set initial item type if none was previously set
            if (this.uxItemType.SelectedItem == null)
            {
                // Selecting index 0 here raises SelectedIndexChanged, which is ignored because
                // dialogLoaded is still false.
                this.uxItemType.SelectedIndex = 0;
            }

            // hooks up event handlers to populate grid with new item fields
            // when item type changed
            this.dialogLoaded = true;
            // Called explicitly after setting the flag. Since previousSelectedItemType is still
            // null, this takes the first-build branch.
            this.RefreshUIToShowSelectedItemType();

            // Must run after dialogLoaded is set, because RefreshLayout does nothing before then.
            this.RefreshLayout();
        }

        /// <summary>
        /// Removes create-only fields in edit mode, update-only fields outside edit mode, and any
        /// field the item reports as not applicable.
        /// </summary>
        private void RemoveUnwantedFields()
        {
            if (options.ExchangeItem != null)
            {
                // remove fields that need to be removed,
                // such as update mode only fields when not
                // in edit mode
                foreach (var fieldData in options.ExchangeItem.GetFieldsInUse().ToList())
                {
                    if ((fieldData.IsCreateModeOnly && this.EditMode) ||
                        (fieldData.IsUpdateModeOnly && !this.EditMode) || !options.ExchangeItem.FieldIsApplicable(fieldData.FieldName))
                    {
                        options.ExchangeItem.RemoveField(fieldData.FieldName);
                    }
                }
            }
        }

        // refreshes content for grid and panel to based on item
        // fields available vs item fields in use
        private void RefreshGridAndPanel()
        {
            // The flow panel is always cleared, but the grid is cleared and refilled only when an
            // item exists.
            uxImportantItemsFlowPanel.ClearControlsAndLabels();
            int currentFlowPanelIndex = 0;

            if (options.ExchangeItem != null)
            {
                uxFields.Rows.Clear();
                foreach (DataGridViewColumn col in uxFields.Columns)
                {
                    // Clears the sort arrows, because the rows are rebuilt in the order
                    // GetAllFields returns.
                    col.HeaderCell.SortGlyphDirection = SortOrder.None;
                }

                // Fields are filtered by the same mode rules RemoveUnwantedFields uses, plus
                // IsNotVisibleInUI. Required or important fields take consecutive flow-panel slots
                // 0, 1, 2, and so on, while the rest become grid rows.
                foreach (var field in options.ExchangeItem.GetAllFields(true))
                {
                    ExchangeItemFieldData data = options.ExchangeItem.GetField(field, true);
                    if (!data.IsNotVisibleInUI &&
                       (!data.IsCreateModeOnly || !EditMode) && // skip fields that shouldn't be visible
                       (!data.IsUpdateModeOnly || EditMode))
                    {
                        // decide which panel the data should be added to
                        if (data.IsRequired || data.IsImportant)
                        {
                            AddFieldToFlowPanel(data, currentFlowPanelIndex);
                            currentFlowPanelIndex++;

                            // In create mode, a required field missing from the item is added with
                            // the data GetField returned. This way the item holds every required
                            // field even before the user edits it.
                            if (data.IsRequired && !options.ExchangeItem.HasField(data.FieldName) && !EditMode)
                            {
                                options.ExchangeItem.SetFieldDataIfApplicable(data);
                            }
                        }
                        else
                        {
                            this.AddFieldToDataGridView(data);
                        }
                    }
                }

                if (uxFields.Rows.Count > 0)
                {
                    this.uxFields.Select();
                }
            }
            // The flow panel sizes its own height to fit, so the split container below it is
            // repositioned after each rebuild.
            this.RefreshLayout();
        }
        
        // deletes the selected field when the delete key is pressed
        // while the field grid has focus
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Delete is consumed only when the grid has focus and a row is selected. Otherwise it
            // passes to the base class, so Delete keeps its normal behaviour in the editors.
            if (keyData == Keys.Delete && this.uxFields.Focused)
            {
                if (this.uxFields.SelectedRows.Count > 0)
                {
                    DeleteSelection();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // clicked from context menu
        private void HandleContextMenuDeleteClicked(object sender, EventArgs e)
        {
            this.DeleteSelection();
        }

        // deletes the selected row in the grid
        private void DeleteSelection()
        {
            // Each row's Tag holds its field data. A row whose field is not set on the item is
            // left unchanged.
            if (uxFields.SelectedRows.Count > 0 && options.ExchangeItem != null)
            {
                var currentRow = uxFields.SelectedRows[0];
                int currentIndex = currentRow.Index;

                
                var currentDataToDelete = ((ExchangeItemFieldData)currentRow.Tag);
                if (options.ExchangeItem.HasField(currentDataToDelete.FieldName))
                {
                    // remove item 
                    options.ExchangeItem.RemoveField(currentDataToDelete.FieldName);

                    // refresh layout
                    this.RefreshGridAndPanel();

                    
                    // reselect the current row because it may have been moved
                    // to the important flow panel
                    currentRow = uxFields.Rows[currentIndex];
                    // Reselects by position after the rebuild. For example, deleting the row at
                    // index 2 selects whatever row now sits at index 2.
                    currentRow.Selected = true;
                    this.uxFields.CurrentCell = currentRow.Cells[0];
                }
            }
        }

        // refreshes control layout and resizes as needed
        private void RefreshLayout()
        {
            if (this.dialogLoaded)
            {
                // Places the split container 6 px below the flow panel and stretches it to 6 px
                // above OK. For example, a panel bottom of 80 and an OK top of 400 give a top of
                // 86 and a height of 308.
                uxSplitContainer.Top = uxImportantItemsFlowPanel.Bottom + 6;
                int newHeight = uxOK.Top - 6 - uxSplitContainer.Top;
                uxSplitContainer.Height = newHeight;
            }
        }

        /// <summary>
        /// Creates one labelled editor in the given flow-panel slot and wires it to
        /// HandleValueChangedFromDynamicControl.
        /// </summary>
        private void AddFieldToFlowPanel(ExchangeItemFieldData data, int currentFlowPanelIndex)
        {
            EditExchangeItemFieldValueControl control = new EditExchangeItemFieldValueControl()
            {
                EditMode = this.EditMode,
                Activity = this.activityContext,
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            control.ValueModified += this.HandleValueChangedFromDynamicControl;
            control.ReadOnly = this.ReadOnly;
            control.SetField(data);
            control.Validate();

            // set margin of control
            control.Margin = new Padding(0, 0, 0, 3);

            // create label and add to flow panel
            Label label = new Label();
            label.Margin = new Padding(0, 3, 0, 0);
            label.AutoSize = true;
            // The asterisk marks required fields only in create mode, for example "{name}*:"
            // instead of "{name}:".
            label.Text = string.Format((data.IsRequired && !EditMode) ? "{0}*:" : "{0}:", data.GetDisplayName());
            this.uxImportantItemsFlowPanel.SetLabel(currentFlowPanelIndex, label);

            // add control
            this.uxImportantItemsFlowPanel.SetControl(currentFlowPanelIndex, control);
            // Only the first value is shown, because this editor holds a single value.
            if (data.Values.Length > 0)
            {
                control.Value = data.Values[0];
            }
        }

        private void AddFieldToDataGridView(ExchangeItemFieldData data)
        {
            DataGridViewRow row = new DataGridViewRow();
            string typeString = data.GetTypeDisplayName();
            string fieldName = data.GetDisplayName();
            string value = data.GetDisplayValueAsJoinedString();

            // Cells follow the column order: name, type, then the field's values joined for
            // display.
            row.CreateCells(this.uxFields, fieldName, typeString, value);
            // The Tag keeps the field data that selection, delete and redraw code reads back from
            // the row.
            row.Tag = data;

            // Validated before the row is added, so any error marker shows straight away.
            this.ValidateGridRow(data, row);
            this.uxFields.Rows.Add(row);
        }

        private void SetExchangeItemType()
        {
            // Replaces the whole item. Values from the previous item are kept only through
            // previousItemFields.
            options.ExchangeItem = ExchangeItem.CreateExchangeItemInstanceFromItemType(SelectedItemType);
        }

        private void uxFields_SelectionChanged(object sender, EventArgs e)
        {
            this.RefreshValueControlsForSelection();
        }

        private void RefreshValueControlsForSelection()
        {
            // only show value group box if there is some kind of selection
            this.uxFieldValueGroupBox.Visible = uxFields.SelectedRows.Count > 0;

            // deselet 'items' and return if there is no selection
            if (uxFields.SelectedRows.Count == 0)
            {
                this.previousSelection = null;
                this.uxFieldValue.Visible = false;
                this.uxFieldValues.Visible = false;
                return;
            }

            DataGridViewRow row = uxFields.SelectedRows[0];

            // handle updates if the selection changed

            if (this.previousSelection.HasValue && this.previousSelection == row.Index)
            {
                // no further handling is needed, user just
                // edited an item
                return;
            }
            else
            {
                previousSelection = row.Index;

                // Both editors are hidden first, and only the one matching the field is shown
                // again.
                this.uxFieldValue.Visible = false;
                this.uxFieldValues.Visible = false;

                ExchangeItemFieldData field = (ExchangeItemFieldData)row.Tag;
                string[] values = field.Values;

                // get instruction
                string instructions = field.GetDescription();
                // Instructions are blanked when the description is null, or when it is meant for
                // update mode only and the dialog is creating an item. A blank or whitespace text
                // hides the label.
                if (instructions == null || (field.IsOnlyShowDescriptionInUpdate && !this.EditMode))
                {
                    instructions = string.Empty;
                }
                this.uxFieldInstructions.Visible = !string.IsNullOrWhiteSpace(instructions);
                this.uxFieldInstructions.Text = instructions;

                // determine if single or multi valued
                if (field.IsMultiValued)
                {
                    if (field.IsXMLData)
                    {
                        // XML-backed multi-valued fields show their display values instead of the
                        // raw stored values.
                        values = field.GetDisplayValues();
                    }
                    this.uxFieldValues.Visible = true;
                    this.uxFieldValues.SetField(field);
                    this.uxFieldValues.Values = values;
                }
                else
                {
                    this.uxFieldValue.Visible = true;
                    this.uxFieldValue.SetField(field);
                    // Shows the first value, or an empty string when the field has no values.
                    this.uxFieldValue.Value = (values.Length > 0 ? values[0] : "");
                    if (field.IsMultiLine)
                    {
                        // A multi-line field fills the group box height, minus the editor's
                        // vertical margin.
                        this.uxFieldValue.Height = (this.uxFieldValueGroupBox.Height - this.uxFieldValue.Margin.Vertical);
                    }
                }

                // Focus goes back to the grid so that arrow-key navigation keeps working after the
                // editor is filled.
                this.uxFields.Focus();
            }
        }

        /// <summary>
        /// Called when form is closing.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Called when ReadOnly property of form changes.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // Read-only mode disables the type choice and hides OK, and the Cancel button then
            // reads Close.
            base.OnReadOnlyChanged();

            this.uxFieldValue.ReadOnly = this.ReadOnly;
            this.uxFieldValues.ReadOnly = this.ReadOnly;
            this.uxItemType.Enabled = !this.ReadOnly;
            this.uxOK.Visible = !this.ReadOnly;
            this.uxCancel.Text = this.ReadOnly ? Workflow.CommonWorkflowSR.Buttons.CloseButton : Workflow.CommonWorkflowSR.Buttons.CancelButton;
        }

        /// <summary>
        /// Redraws the joined value and the validation error for every row that carries field data.
        /// </summary>
        private void RefreshValueColumn()
        {
            foreach (DataGridViewRow row in uxFields.Rows)
            {
                if (row.Tag != null)
                {
                    ExchangeItemFieldData data = (ExchangeItemFieldData)row.Tag;
                    row.Cells[this.uxValueColumn.Index].Value = data.GetDisplayValueAsJoinedString();
                    this.ValidateGridRow(data, row);
                }
            }
        }

        private void HandleValueChangedFromDynamicControl(object sender, EventArgs e)
        {
            // note that the value has already been validated, as all
            // 'dynamic control' fields need to be valid to commit the
            // control value to the grid-based control
            var editControl = sender as EditExchangeItemFieldValueControl;
            // Uses the editor's own field object and replaces its values with the single edited
            // value.
            var currentValue = editControl.Field;
            currentValue.Values = new string[] { editControl.Value };
            ApplyValueChange(currentValue);
        }
        /// <summary>
        /// Handles edits from the single-valued editor below the grid.
        /// </summary>
        private void HandleValueChangedFromGrid(object sender, EventArgs e)
        {
            if(this.uxFields.SelectedRows.Count > 0)
            {
                // note that the value has NOT been validated yet
                var currentValue = uxFieldValue.Field;
                currentValue.Values = new string[] { uxFieldValue.Value };
                this.ApplyValueChange(currentValue);
                // The row is redrawn even when the value is invalid, so the cell shows the entered
                // text together with its error.
                this.UpdateSelectedRow(currentValue);
            }
        }

        /// <summary>
        /// One handler serves ItemValueChanged, ItemsReordered and ItemRemoved. The EventArgs
        /// parameter also accepts ChangedEventArgs&lt;string&gt; through delegate contravariance.
        /// </summary>
        private void HandleValueChangedFromGridMultivalue(object sender, EventArgs e)
        {
            if (this.uxFields.SelectedRows.Count > 0)
            {
                var currentValue = uxFieldValues.Field;
                // The whole value list is replaced, so reorders and removals carry through as well
                // as edits.
                currentValue.Values = uxFieldValues.Values;
                ApplyValueChange(currentValue);
                this.UpdateSelectedRow(currentValue);
            }
        }

        /// <summary>
        /// Writes an edited field to the item, or removes it when its value is empty.
        /// </summary>
        private void ApplyValueChange(ExchangeItemFieldData currentValue)
        {
            // only set fields that are valid
            // don't need to check result here because grid will refresh
            // from collection itself anyways, and revert the field to its
            // previous value since we are not going to set a field wtih an 
            // invalid value
            if (!currentValue.IsEmptyValue)
            {
                this.options.ExchangeItem.SetFieldDataIfApplicable(currentValue);
            }
            else
            {
                // delete the field values from the exchange item
                // because the values are empty or the checkbox is unchecked
                if (!currentValue.IsRequired || this.EditMode)
                {
                    this.options.ExchangeItem.RemoveField(currentValue.FieldName);
                }
            }
        }

        // updates the value column for the selected row based on
        // the ExchangeItemFieldData object provided
        private void UpdateSelectedRow(ExchangeItemFieldData data)
        {
            // Assumes a row is selected. Both callers check this before calling.
            DataGridViewRow row = uxFields.SelectedRows[0];
            row.Cells[this.uxValueColumn.Index].Value = data.GetDisplayValueAsJoinedString();
            // The Tag is replaced with the edited object, so later reads of the row see the new
            // values.
            row.Tag = data;

            this.ValidateGridRow(data, row);
        }

        private void ValidateGridRow(ExchangeItemFieldData data, DataGridViewRow row)
        {
            // Clears any old error first, so a corrected value loses its stale message.
            row.Cells[uxValueColumn.Index].ErrorText = null;
            string errorMessage;
            if (!data.Validate(out errorMessage))
            {
                row.Cells[uxValueColumn.Index].ErrorText = errorMessage;
            }
        }
        
        private void LoadOptionsToUI()
        {
            this.uxFields.Rows.Clear();
            // When the options carry no item, Task is selected.
            this.uxItemType.SelectedItem = (options.ExchangeItem == null ? ExchangeItemType.Task : options.ExchangeItem.ItemType);
        }

        private void uxFields_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a row moves focus to whichever value editor is visible.
            if (uxFieldValue.Visible)
            {
                uxFieldValue.Focus();
                return;
            }
            if (uxFieldValues.Visible)
            {
                uxFieldValues.Focus();
                return;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The container also owns the context menu, which was constructed with it.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and applies each control's resources. It wires the grid selection
        /// and double-click, the combo box change and the Delete menu item. The help topic set here
        /// is replaced by the constructor in iCalendar mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateExchangeItemSelectionDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxSplitContainer = new Obnevio.UI.LfSplitContainer();
            this.uxFields = new Obnevio.UI.DataGridViewEx();
            this.uxNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxFieldValueGroupBox = new Obnevio.UI.RtlGroupBox();
            this.uxValuePanel = new Obnevio.UI.FlowPanel();
            this.uxFieldValues = new EditMVExchangeItemFieldValueControl();
            this.uxFieldValue = new EditExchangeItemFieldValueControl();
            this.uxFieldInstructions = new System.Windows.Forms.Label();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxImportantItemsFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxItemType = new Obnevio.UI.ComboBoxEx();
            this.uxItemTypeLabel = new System.Windows.Forms.Label();
            this.uxTypeFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.uxFieldValueGroupBox.SuspendLayout();
            this.uxValuePanel.SuspendLayout();
            this.uxTypeFlowPanel.SuspendLayout();
            this.uxContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add(this.uxFields);
            // 
            // uxSplitContainer.Panel2
            // 
            resources.ApplyResources(this.uxSplitContainer.Panel2, "uxSplitContainer.Panel2");
            this.uxSplitContainer.Panel2.Controls.Add(this.uxFieldValueGroupBox);
            this.uxSplitContainer.TabStopSkipsSplitter = true;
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
            this.uxFields.DoubleClick += new System.EventHandler(this.uxFields_DoubleClick);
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
            // uxFieldValueGroupBox
            // 
            resources.ApplyResources(this.uxFieldValueGroupBox, "uxFieldValueGroupBox");
            this.uxFieldValueGroupBox.Controls.Add(this.uxValuePanel);
            this.uxFieldValueGroupBox.Name = "uxFieldValueGroupBox";
            this.uxFieldValueGroupBox.RightToLeftLayout = false;
            this.uxFieldValueGroupBox.TabStop = false;
            // 
            // uxValuePanel
            // 
            resources.ApplyResources(this.uxValuePanel, "uxValuePanel");
            this.uxValuePanel.ArrangeByTabOrder = true;
            this.uxValuePanel.Controls.Add(this.uxFieldValues);
            this.uxValuePanel.Controls.Add(this.uxFieldValue);
            this.uxValuePanel.Controls.Add(this.uxFieldInstructions);
            this.uxValuePanel.Name = "uxValuePanel";
            this.uxValuePanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.uxValuePanel.ResizeControlsToFitVertically = Obnevio.UI.FlowPanel.AutoResize.First | Obnevio.UI.FlowPanel.AutoResize.Last;
            // 
            // uxFieldValues
            // 
            this.uxFieldValues.AllowReordering = true;
            resources.ApplyResources(this.uxFieldValues, "uxFieldValues");
            this.uxFieldValues.AutomaticallyAddNewRow = true;
            this.uxFieldValues.AutoSizeHeight = false;
            this.uxFieldValues.EditMode = false;
            this.uxFieldValues.HasControlLeftMargin = true;
            this.uxFieldValues.LeaveSpaceForHiddenDeleteButton = false;
            this.uxFieldValues.Name = "uxFieldValues";
            this.uxFieldValues.ReadOnly = false;
            ((Obnevio.UI.RtlUserControl)this.uxFieldValues).RightToLeftLayout = false;
            this.uxFieldValues.WrapEnterKeyNavigation = true;
            // 
            // uxFieldValue
            // 
            resources.ApplyResources(this.uxFieldValue, "uxFieldValue");
            this.uxFieldValue.BackColor = System.Drawing.Color.Transparent;
            this.uxFieldValue.EditMode = false;
            this.uxFieldValue.Name = "uxFieldValue";
            this.uxFieldValue.ReadOnly = false;
            this.uxFieldValue.RightToLeftLayout = false;
            // 
            // uxFieldInstructions
            // 
            resources.ApplyResources(this.uxFieldInstructions, "uxFieldInstructions");
            this.uxFieldInstructions.AutoEllipsis = true;
            this.uxFieldInstructions.Name = "uxFieldInstructions";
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
            // uxImportantItemsFlowPanel
            // 
            resources.ApplyResources(this.uxImportantItemsFlowPanel, "uxImportantItemsFlowPanel");
            this.uxImportantItemsFlowPanel.AutoSizeHeight = true;
            this.uxImportantItemsFlowPanel.MinimumControlWidth = 0;
            this.uxImportantItemsFlowPanel.Name = "uxImportantItemsFlowPanel";
            // 
            // uxItemType
            // 
            resources.ApplyResources(this.uxItemType, "uxItemType");
            this.uxItemType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxItemType.DropDownWidth = 509;
            this.uxItemType.FormattingEnabled = true;
            this.uxItemType.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxItemType.IsDataLoaded = false;
            this.uxItemType.Name = "uxItemType";
            this.uxItemType.UseDisplayNameAttributeToDisplay = true;
            this.uxItemType.UserDelayLoadData = null;
            this.uxItemType.ValueChangedTimerTick = 1000;
            this.uxItemType.SelectedIndexChanged += new System.EventHandler(this.HandleItemTypeSelectedIndexChanged);
            // 
            // uxItemTypeLabel
            // 
            resources.ApplyResources(this.uxItemTypeLabel, "uxItemTypeLabel");
            this.uxItemTypeLabel.Name = "uxItemTypeLabel";
            // 
            // uxTypeFlowPanel
            // 
            resources.ApplyResources(this.uxTypeFlowPanel, "uxTypeFlowPanel");
            this.uxTypeFlowPanel.ArrangeByTabOrder = true;
            this.uxTypeFlowPanel.Controls.Add(this.uxItemType);
            this.uxTypeFlowPanel.Controls.Add(this.uxItemTypeLabel);
            this.uxTypeFlowPanel.Name = "uxTypeFlowPanel";
            // 
            // uxContextMenu
            // 
            this.uxContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem});
            this.uxContextMenu.Name = "uxContextMenu";
            resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.HandleContextMenuDeleteClicked);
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
            // CreateExchangeItemSelectionDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxImportantItemsFlowPanel);
            this.Controls.Add(this.uxTypeFlowPanel);
            this.Controls.Add(this.uxSplitContainer);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/Create_Exchange_Item";
            this.Name = "CreateExchangeItemSelectionDialog";
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.uxFieldValueGroupBox.ResumeLayout(false);
            this.uxValuePanel.ResumeLayout(false);
            this.uxTypeFlowPanel.ResumeLayout(false);
            this.uxTypeFlowPanel.PerformLayout();
            this.uxContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
