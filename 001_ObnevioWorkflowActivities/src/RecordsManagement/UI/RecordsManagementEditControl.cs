/*
 * Edits a RecordsManagementOptions value for a workflow activity: a combo box picks one of eight
 * actions, and a panel holding that action's settings is shown under it. Load copies Value into
 * the child controls while isLoading is set. The action selection and each child's change event
 * call Save, which rebuilds a whole options object from every control and assigns Value only when
 * it differs. OnValueChanged reloads the controls, and context changes reset the token sources of
 * the text boxes. The combo box item order is the index-to-action mapping shared by the
 * constructor, Load, Save and ActionType_SelectedIndexChanged.
 */
namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    using Obnevio.Collections;
    using Obnevio.ComponentModel;
    using Obnevio.UI;
    using Obnevio.UI.EditPanel;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the Records Management Activity EditControl.
    /// </summary>
    public class RecordsManagementEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Indicates whether or not the edit control is still loading.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The controls are created in InitializeComponent; each uxSpecify* control holds the
        /// settings of one action, and ActionType_SelectedIndexChanged keeps at most one of them
        /// visible.
        /// </summary>
        private LfLabel uxRetentionScheduleLabel;
        private Panel uxSpecifyRetentionSchedule;
        private AddHoldEditControl uxSpecifyAddHold;
        private RemoveHoldEditControl uxSpecifyRemoveHold;
        private Panel uxSpecifyCutoffInstruction;
        private CutoffInstructionDropDownControl uxCutoffInstruction;
        private LfLabel uxCutoffInstructionLabel;
        private SetEventDatesEditControl uxSpecifySetEventDates;
        private LfLabel uxFilingDateLabel;
        private Panel uxSpecifySetFilingDate;
        private RetentionScheduleDropDownControl uxRetentionSchedule;
        private ActionComboBox uxActionType;
        private TokenTextBox uxTokenFilingDate;
        private ControlWithTokensMenu uxFilingDateContainer;

        /// <summary>
        /// Represents records management edit control.
        /// </summary>
        public RecordsManagementEditControl()
        {
            // InitializeComponent has to run first because it creates every control used below;
            // isLoading is raised so that any SelectedIndexChanged fired during setup reaches Save
            // and returns at once.
            InitializeComponent();
            this.isLoading = true;

            // Populate Action list
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.SetFilingDate, Resources.Records_Management_Set_Filing_Date));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.SetEventDates, Resources.Records_Management_Set_Event_Dates));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.Cutoff, Resources.Records_Management_Cut_Off));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.UnCutoff, Resources.Records_Management_UnCut_Off));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.SetRetentionSchedule, Resources.Records_Management_Set_Retention_Schedule));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.AddFreeze, Resources.Records_Management_Add_Hold));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.DeleteFreeze, Resources.Records_Management_Remove_Hold));
            this.uxActionType.Items.Add(new Display<RecordsManagementAction>(RecordsManagementAction.AssignCutoffInstruction, Resources.Records_Management_Assign_Cutoff_Instruction));
            // An index of -1 means no action is chosen; ActionComboBox draws the "select an
            // action" prompt for that state.
            this.uxActionType.SelectedIndex = -1;

            // Initially hide all controls besides the action combo box
            this.uxSpecifySetFilingDate.Visible = false;
            this.uxSpecifySetEventDates.Visible = false;
            this.uxSpecifyRetentionSchedule.Visible = false;
            this.uxSpecifyAddHold.Visible = false;
            this.uxSpecifyRemoveHold.Visible = false;
            this.uxSpecifyCutoffInstruction.Visible = false;
            // At run time every settings panel takes the Top of uxSpecifyRemoveHold, so whichever
            // one is visible sits in the same slot; the height stops at the combo box because none
            // is visible yet. In the designer the panels keep their design positions.
            if (!this.DesignMode)
            {
                this.uxSpecifySetFilingDate.Top = this.uxSpecifyRemoveHold.Top;
                this.uxSpecifySetEventDates.Top = this.uxSpecifyRemoveHold.Top;
                this.uxSpecifyRetentionSchedule.Top = this.uxSpecifyRemoveHold.Top;
                this.uxSpecifyAddHold.Top = this.uxSpecifyRemoveHold.Top;
                this.uxSpecifyCutoffInstruction.Top = this.uxSpecifyRemoveHold.Top;
                this.Height = this.uxActionType.Bottom;
            }

            // Subscribe to events
            this.uxRetentionSchedule.ValueChanged += this.uxRetentionSchedule_DropDownChanged;
            this.uxCutoffInstruction.ValueChanged += this.uxCutoffInstructionDropDownChanged;
            this.uxTokenFilingDate.TextChanged += this.FilingDate_ValueChanged;
            this.uxSpecifySetEventDates.ValueChanged += this.EventDates_ValueChanged;
            // Autocomplete in the filing date box asks for tokens through this event, and the
            // handler answers with the container's token list.
            this.uxTokenFilingDate.ResolveTokens += this.FilingDate_ResolveTokens;

            this.isLoading = false;
        }

        /// <inheritdoc />
        protected override void OnReadOnlyChanged()
        {
            // The combo box is disabled rather than made read-only; the two dropdowns take the
            // ReadOnly flag directly.
            this.uxActionType.Enabled = !this.ReadOnly;
            this.uxRetentionSchedule.ReadOnly = this.ReadOnly;
            this.uxCutoffInstruction.ReadOnly = this.ReadOnly;

            base.OnReadOnlyChanged();
        }

        /// <inheritdoc />
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // The base runs first so that Value is current, then Load copies it into the controls;
            // when Save assigns a changed Value and this callback follows, the controls are
            // reloaded from the object Save just built.
            base.OnValueChanged(e);
            this.Load();
        }

        /// <inheritdoc />
        public override void Load()
        {
            // isLoading stays true for the whole method, so change events raised by setting the
            // index, texts and dropdowns reach Save and return at once instead of saving a
            // half-loaded state.
            this.isLoading = true;
            // Value is cast without a check, and FreezeOptions with its AddFreezeOptions and
            // RemoveFreezeOptions is read below without null checks, so the value must carry all
            // of them.
            RecordsManagementOptions records = (RecordsManagementOptions)this.Value;

            // Load Action
            if (records.Action == RecordsManagementAction.SetFilingDate)
            {
                this.uxActionType.SelectedIndex = 0;
            }
            else if (records.Action == RecordsManagementAction.SetEventDates)
            {
                this.uxActionType.SelectedIndex = 1;
            }
            else if (records.Action == RecordsManagementAction.Cutoff)
            {
                this.uxActionType.SelectedIndex = 2;
            }
            else if (records.Action == RecordsManagementAction.UnCutoff)
            {
                this.uxActionType.SelectedIndex = 3;
            }
            else if (records.Action == RecordsManagementAction.SetRetentionSchedule)
            {
                this.uxActionType.SelectedIndex = 4;
            }
            else if (records.Action == RecordsManagementAction.AddFreeze)
            {
                this.uxActionType.SelectedIndex = 5;
            }
            else if (records.Action == RecordsManagementAction.DeleteFreeze)
            {
                this.uxActionType.SelectedIndex = 6;
            }
            else if (records.Action == RecordsManagementAction.AssignCutoffInstruction)
            {
                this.uxActionType.SelectedIndex = 7;
            }
            else
            {
                this.uxActionType.SelectedIndex = -1;
            }

            // Load FilingDate, EventDates, AddHold and RemoveHold Options
            this.uxTokenFilingDate.FieldValue = records.FilingDate;
            this.uxSpecifySetEventDates.Value = records.EventDates;
            this.uxSpecifyAddHold.AddHoldReasonPicker.Reason = records.FreezeOptions.AddFreezeOptions.Reason;
            this.uxSpecifyAddHold.AddHoldDueDateBox.FieldValue = records.FreezeOptions.AddFreezeOptions.DueDate;
            // The two radio buttons are set as opposites from the single DeleteAll flag, matching
            // Save, which stores only RemoveAllButton.Checked.
            this.uxSpecifyRemoveHold.RemoveAllButton.Checked = records.FreezeOptions.RemoveFreezeOptions.DeleteAll;
            this.uxSpecifyRemoveHold.RemoveByReasonButton.Checked = !records.FreezeOptions.RemoveFreezeOptions.DeleteAll;
            this.uxSpecifyRemoveHold.RemoveHoldReasonPicker.Reason = records.FreezeOptions.RemoveFreezeOptions.Reason;

            // Load Retention Schedule Options - Load from cache if possible
            if (records.RetentionScheduleOptions == null || records.RetentionScheduleOptions.Id == 0)
            {
                this.uxRetentionSchedule.Value = null;
            }
            else if (this.uxRetentionSchedule.CachedRetentionSchedules.ContainsKey(records.RetentionScheduleOptions.Id))
            {
                this.uxRetentionSchedule.Value = this.uxRetentionSchedule.CachedRetentionSchedules[records.RetentionScheduleOptions.Id];
            }
            else
            {
                this.uxRetentionSchedule.Value = this.uxRetentionSchedule.GetRSById(records.RetentionScheduleOptions.Id);
            }

            // Load Cutoff Instruction Options - Load from cache if possible
            if (records.CutoffInstructionOptions == null || records.CutoffInstructionOptions.Id == 0)
            {
                this.uxCutoffInstruction.Value = null;
            }
            else if (this.uxCutoffInstruction.CachedRetentionSchedules.ContainsKey(records.CutoffInstructionOptions.Id))
            {
                this.uxCutoffInstruction.Value = this.uxCutoffInstruction.CachedRetentionSchedules[records.CutoffInstructionOptions.Id];
            }
            else
            {
                this.uxCutoffInstruction.Value = this.uxCutoffInstruction.GetCutoffInstructionById(records.CutoffInstructionOptions.Id);
            }

            // Cleared only after every control is set, so later user edits reach Save.
            this.isLoading = false;
        }

        /// <inheritdoc />
        public override void Save()
        {
            // Skips saving while Load or the constructor is still setting controls, so events from
            // those assignments don't overwrite Value.
            if (this.isLoading)
            {
                return;
            }

            // Create new RecordsManagement object
            RecordsManagementOptions records = new RecordsManagementOptions();

            // Save RecordsManagement Action Type
            switch (this.uxActionType.SelectedIndex)
            {
                case 0:
                    records.Action = RecordsManagementAction.SetFilingDate;
                    break;
                case 1:
                    records.Action = RecordsManagementAction.SetEventDates;
                    break;
                case 2:
                    records.Action = RecordsManagementAction.Cutoff;
                    break;
                case 3:
                    records.Action = RecordsManagementAction.UnCutoff;
                    break;
                case 4:
                    records.Action = RecordsManagementAction.SetRetentionSchedule;
                    break;
                case 5:
                    records.Action = RecordsManagementAction.AddFreeze;
                    break;
                case 6:
                    records.Action = RecordsManagementAction.DeleteFreeze;
                    break;
                case 7:
                    records.Action = RecordsManagementAction.AssignCutoffInstruction;
                    break;

                default:
                    records.Action = RecordsManagementAction.None;
                    break;
            }

            // Save FilingDate, EventDates, AddHold and RemoveHold Options
            records.FilingDate = this.uxTokenFilingDate.Text;
            // The cast passes a null Value through as null and throws if the control holds
            // anything other than a List<RecordsManagementEventDate>.
            records.EventDates = (List<RecordsManagementEventDate>)this.uxSpecifySetEventDates.Value;
            RetentionScheduleInfo rSchedule = this.uxRetentionSchedule.Value;
            if (rSchedule != null)
            {
                // Copies the chosen schedule field by field; a null KeepMetadata becomes false
                // through GetValueOrDefault.
                records.RetentionScheduleOptions = new RecordsManagementRSOptions
                {
                    Id = rSchedule.Id,
                    Name = rSchedule.Name,
                    Type = rSchedule.Type,
                    RetainFor = rSchedule.RetainFor,
                    Location = rSchedule.Location,
                    KeepMetadata = rSchedule.KeepMetadata.GetValueOrDefault(),
                    AltEvent = rSchedule.AltEvent,
                    AltSchedule = rSchedule.AltSchedule
                };
            }
            else
            {
                // No selected schedule is stored as null, which Load treats the same as an Id of
                // 0.
                records.RetentionScheduleOptions = null;
            }

            // Freeze options are always created, even for actions that do not use them; the due
            // date is stored as the box's text.
            RecordsManagementFreezeOptions freezeOptions = new RecordsManagementFreezeOptions();
            RecordsManagementAddFreezeOptions addFreezeOptions = new RecordsManagementAddFreezeOptions
            {
                Reason = this.uxSpecifyAddHold.AddHoldReasonPicker.Reason,
                DueDate = this.uxSpecifyAddHold.AddHoldDueDateBox.Text
            };

            RecordsManagementRemoveFreezeOptions removeFreezeOptions = new RecordsManagementRemoveFreezeOptions
            {
                DeleteAll = this.uxSpecifyRemoveHold.RemoveAllButton.Checked,
                Reason = this.uxSpecifyRemoveHold.RemoveHoldReasonPicker.Reason
            };

            freezeOptions.AddFreezeOptions = addFreezeOptions;
            freezeOptions.RemoveFreezeOptions = removeFreezeOptions;
            records.FreezeOptions = freezeOptions;

            // TriggerLocationId and TriggerLinkTypeId of the selected instruction go into
            // TriggerLocation and TriggerLinkType.
            if (this.uxCutoffInstruction.Value != null)
            {
                records.CutoffInstructionOptions = new RecordsManagementCutoffInstructionOptions
                {
                    Id = this.uxCutoffInstruction.Value.Id,
                    Name = this.uxCutoffInstruction.Value.Name,
                    Description = this.uxCutoffInstruction.Value.Description,
                    RetentionType = this.uxCutoffInstruction.Value.RetentionType,
                    CalendarCycleId = this.uxCutoffInstruction.Value.CalendarCycleId,
                    Interval = this.uxCutoffInstruction.Value.Interval,
                    TriggerAction = this.uxCutoffInstruction.Value.TriggerAction,
                    TriggerLocation = this.uxCutoffInstruction.Value.TriggerLocationId,
                    TriggerLinkType = this.uxCutoffInstruction.Value.TriggerLinkTypeId
                };
            }
            else
            {
                // No selected instruction is stored as null, which Load treats as no instruction.
                records.CutoffInstructionOptions = null;
            }

            // Comparison relies on RecordsManagementOptions.Equals; assigning only on a difference
            // keeps an unchanged edit from setting Value and triggering another reload through
            // OnValueChanged.
            if (!records.Equals((RecordsManagementOptions)this.Value))
            {
                this.Value = records;
            }
        }

        /// <summary>
        /// Gets the current IActivityProxyEx, or null if none exists.
        /// </summary>
        protected Obnevio.Workflow.ComponentModel.IActivityProxyEx ContextActivity
        {
            // Returns null both when there is no Context and when its Instance is not an
            // IActivityProxyEx.
            get
            {
                // Try to get the activity from context
                if (this.Context != null)
                {
                    return this.Context.Instance as Obnevio.Workflow.ComponentModel.IActivityProxyEx;
                }

                return null;
            }
        }

        /// <inheritdoc />
        public override void RefreshContext()
        {
            // Tokens are cleared first so that tokens from a previous context do not remain when
            // the new context has no activity.
            base.RefreshContext();

            // Clear tokens
            this.uxFilingDateContainer.ClearProxyTokens();
            this.uxSpecifyAddHold.AddHoldReasonPicker.HoldReasonTextBox.ClearProxyTokens();
            this.uxSpecifyAddHold.AddHoldDueDateBoxContainer.ClearProxyTokens();
            this.uxSpecifyRemoveHold.RemoveHoldReasonPicker.HoldReasonTextBox.ClearProxyTokens();

            // Set tokens, if possible
            if (this.Context != null && this.Context.Instance is Obnevio.Workflow.ComponentModel.IActivityProxyEx)
            {
                this.uxFilingDateContainer.SetProxyTokens(this.ContextActivity);
                this.uxSpecifyAddHold.AddHoldReasonPicker.HoldReasonTextBox.SetProxyTokens(this.ContextActivity);
                this.uxSpecifyAddHold.AddHoldDueDateBoxContainer.SetProxyTokens(this.ContextActivity);
                this.uxSpecifyRemoveHold.RemoveHoldReasonPicker.HoldReasonTextBox.SetProxyTokens(this.ContextActivity);
            }

            // Tell the token text boxes to reparse
            this.uxTokenFilingDate.ReparseTokens();
            this.uxSpecifyAddHold.AddHoldDueDateBox.ReparseTokens();
            this.uxRetentionSchedule.IsDataLoaded = false;
            this.uxCutoffInstruction.IsDataLoaded = false;
        }

        /// <inheritdoc />
        protected override void OnContextChanged()
        {
            // RefreshContext runs with this control's new Context before the same Context is
            // handed to the child controls below.
            base.OnContextChanged();
            this.RefreshContext();
            this.uxRetentionSchedule.Context = this.Context;
            this.uxSpecifyAddHold.AddHoldReasonPicker.Context = this.Context;
            this.uxSpecifyRemoveHold.RemoveHoldReasonPicker.Context = this.Context;
            this.uxCutoffInstruction.Context = this.Context;
            this.uxSpecifySetEventDates.Context = this.Context;
        }

        /// <summary>
        /// Event handler for ActionType.SelectedIndexChanged.
        /// Action-specific controls are hidden, unless one of the following actions is selected: Set Filing Date, Set Event Dates, Set Retention Schedule, Add Hold, Remove Hold, Assign Cutoff Instruction.
        /// </summary>
        private void ActionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // No action, Cutoff or UnCutoff: hide all action-specific controls
            if (this.uxActionType.SelectedIndex == -1 || this.uxActionType.SelectedIndex == 2 || this.uxActionType.SelectedIndex == 3)
            {
                this.uxSpecifySetFilingDate.Visible = false;
                this.uxSpecifySetEventDates.Visible = false;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.uxSpecifyAddHold.Visible = false;
                this.uxSpecifyRemoveHold.Visible = false;
                this.uxSpecifyCutoffInstruction.Visible = false;
                this.Height = this.uxActionType.Bottom;
            }

            // Specify Set Filing Date
            else if (this.uxActionType.SelectedIndex == 0)
            {
                // Set Filing Date shows only the filing date panel.
                this.Height = this.uxSpecifySetFilingDate.Bottom;
                this.uxSpecifySetFilingDate.Visible = true;
                this.uxSpecifySetEventDates.Visible = false;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.uxSpecifyAddHold.Visible = false;
                this.uxSpecifyRemoveHold.Visible = false;
                this.uxSpecifyCutoffInstruction.Visible = false;
            }

            // Specify Set Event Dates
            else if (this.uxActionType.SelectedIndex == 1)
            {
                // Set Event Dates shows only the event dates control.
                this.uxSpecifySetFilingDate.Visible = false;
                this.Height = this.uxSpecifySetEventDates.Bottom;
                this.uxSpecifySetEventDates.Visible = true;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.uxSpecifyAddHold.Visible = false;
                this.uxSpecifyRemoveHold.Visible = false;
                this.uxSpecifyCutoffInstruction.Visible = false;
            }

            // Specify Retention Schedule
            else if (this.uxActionType.SelectedIndex == 4)
            {
                // Set Retention Schedule shows only the schedule dropdown panel.
                this.uxSpecifySetFilingDate.Visible = false;
                this.uxSpecifySetEventDates.Visible = false;
                this.Height = this.uxSpecifyRetentionSchedule.Bottom;
                this.uxSpecifyRetentionSchedule.Visible = true;
                this.uxSpecifyAddHold.Visible = false;
                this.uxSpecifyRemoveHold.Visible = false;
                this.uxSpecifyCutoffInstruction.Visible = false;
            }

            // Specify Add Freeze
            else if (this.uxActionType.SelectedIndex == 5)
            {
                // Add Hold shows only the add-hold control.
                this.uxSpecifySetFilingDate.Visible = false;
                this.uxSpecifySetEventDates.Visible = false;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.Height = this.uxSpecifyAddHold.Bottom;
                this.uxSpecifyAddHold.Visible = true;
                this.uxSpecifyRemoveHold.Visible = false;
                this.uxSpecifyCutoffInstruction.Visible = false;
            }

            // View Delete Freeze options
            else if (this.uxActionType.SelectedIndex == 6)
            {
                // Remove Hold shows only the remove-hold control.
                this.uxSpecifySetFilingDate.Visible = false;
                this.uxSpecifySetEventDates.Visible = false;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.uxSpecifyAddHold.Visible = false;
                this.Height = this.uxSpecifyRemoveHold.Bottom;
                this.uxSpecifyRemoveHold.Visible = true;
                // Choosing Remove Hold resets the choice to removal by reason; when this runs from
                // Load, the stored DeleteAll is applied afterwards.
                this.uxSpecifyRemoveHold.RemoveByReasonButton.Checked = true;
                this.uxSpecifyCutoffInstruction.Visible = false;
            }

            // Specify Cutoff Instruction
            else if (this.uxActionType.SelectedIndex == 7)
            {
                // Assign Cutoff Instruction shows only the cutoff instruction panel.
                this.Height = this.uxSpecifyCutoffInstruction.Bottom;
                this.uxSpecifyCutoffInstruction.Visible = true;
                this.uxSpecifySetFilingDate.Visible = false;
                this.uxSpecifySetEventDates.Visible = false;
                this.uxSpecifyRetentionSchedule.Visible = false;
                this.uxSpecifyAddHold.Visible = false;
                this.uxSpecifyRemoveHold.Visible = false;
            }

            // Saves the new action; during Load this returns at once because isLoading is set.
            this.Save();
        }

        /// <summary>
        /// When the filing date changes, we should save the value.
        /// </summary>
        private void FilingDate_ValueChanged(object sender, EventArgs e)
        {
            // Every text change in the filing date box, including token insertion, saves the whole
            // options object.
            this.Save();
        }

        /// <summary>
        /// When the event dates change, we should save the value.
        /// </summary>
        private void EventDates_ValueChanged(object sender, EventArgs e)
        {
            // Event date edits save the whole options object.
            this.Save();
        }

        /// <summary>
        /// When the retention schedule dropdown changes, we should save the value.
        /// </summary>
        private void uxRetentionSchedule_DropDownChanged(object sender, EventArgs e)
        {
            // Picking a schedule saves the whole options object; a value set by Load is ignored
            // through isLoading.
            this.Save();
        }

        /// <summary>
        /// When the cutoff instruction dropdown changes, we should save the value.
        /// </summary>
        private void uxCutoffInstructionDropDownChanged(object sender, EventArgs e)
        {
            // Picking an instruction saves the whole options object; a value set by Load is
            // ignored through isLoading.
            this.Save();
        }

        /// <summary>
        /// Resolve tokens so that auto-complete works.
        /// </summary>
        private void FilingDate_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // Hands autocomplete the full token list of the surrounding container, which
            // RefreshContext fills from the activity.
            e.Tokens = this.uxFilingDateContainer.AllTokens;
        }

        /// <summary>
        /// Gets the date based on the text that is inputted.
        /// </summary>
        /// <param name="dateText">
        /// The date text that is inputted.
        /// </param>
        /// <param name="defaultDateText">
        /// The default text to use if no filing date is inputted.
        /// </param>
        /// <returns>
        /// The date in local format.
        /// </returns>
        private string GetManipulatedDateText(string dateText, string defaultDateText)
        {
            // Blank or whitespace input returns defaultDateText; otherwise the text is parsed as a
            // current-culture date, and the local form replaces it only when conversion succeeds,
            // so text that fails to parse is returned unchanged.
            if (!string.IsNullOrWhiteSpace(dateText))
            {
                CurrentCultureDateTime inputDate = new CurrentCultureDateTime(dateText, true, false);
                if (inputDate.ConversionSuccessful)
                {
                    dateText = inputDate.LocalValue;
                }
            }
            else
            {
                dateText = defaultDateText;
            }

            return dateText;
        }

        /// <summary>
        /// Before the menu is shown, select text in text box.
        /// </summary>
        private void uxFilingDateContainer_ShowingMenu(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Selects the whole current text in the filing date box when its container's menu is
            // about to open.
            this.uxTokenFilingDate.SelectAll();
        }

        /// <summary>
        /// Prevent typing text through the keyboard; only backspace is accepted.
        /// </summary>
        private void uxTokenFillingDate_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key but Backspace is marked handled, so typing does not reach the box and the
            // keyboard can only delete text.
            if (e.KeyChar != (char)Keys.Back)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose, not from a finalizer call with
            // disposing false.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordsManagementEditControl));
            this.uxRetentionScheduleLabel = new LfLabel();
            this.uxSpecifyRetentionSchedule = new Panel();
            this.uxRetentionSchedule = new RetentionScheduleDropDownControl();
            this.uxSpecifyAddHold = new AddHoldEditControl();
            this.uxSpecifyRemoveHold = new RemoveHoldEditControl();
            this.uxSpecifyCutoffInstruction = new Panel();
            this.uxCutoffInstruction = new CutoffInstructionDropDownControl();
            this.uxCutoffInstructionLabel = new LfLabel();
            this.uxSpecifySetEventDates = new SetEventDatesEditControl();
            this.uxFilingDateLabel = new LfLabel();
            this.uxSpecifySetFilingDate = new Panel();
            this.uxFilingDateContainer = new ControlWithTokensMenu();
            this.uxTokenFilingDate = new TokenTextBox();
            this.uxActionType = new ActionComboBox();
            this.uxSpecifyRetentionSchedule.SuspendLayout();
            this.uxSpecifyCutoffInstruction.SuspendLayout();
            this.uxSpecifySetFilingDate.SuspendLayout();
            this.uxFilingDateContainer.SuspendLayout();
            this.SuspendLayout();

            // uxRetentionScheduleLabel
            resources.ApplyResources(this.uxRetentionScheduleLabel, "uxRetentionScheduleLabel");
            this.uxRetentionScheduleLabel.Name = "uxRetentionScheduleLabel";

            // uxSpecifyRetentionSchedule
            resources.ApplyResources(this.uxSpecifyRetentionSchedule, "uxSpecifyRetentionSchedule");
            this.uxSpecifyRetentionSchedule.Controls.Add(this.uxRetentionScheduleLabel);
            this.uxSpecifyRetentionSchedule.Controls.Add(this.uxRetentionSchedule);
            this.uxSpecifyRetentionSchedule.Name = "uxSpecifyRetentionSchedule";

            // uxRetentionSchedule
            resources.ApplyResources(this.uxRetentionSchedule, "uxRetentionSchedule");
            this.uxRetentionSchedule.MinimumControlWidth = 0;
            this.uxRetentionSchedule.Name = "uxRetentionSchedule";
            this.uxRetentionSchedule.ReadOnly = false;

            // uxSpecifyAddHold
            resources.ApplyResources(this.uxSpecifyAddHold, "uxSpecifyAddHold");
            this.uxSpecifyAddHold.Name = "uxSpecifyAddHold";
            this.uxSpecifyAddHold.RightToLeftLayout = false;

            // uxSpecifyRemoveHold
            resources.ApplyResources(this.uxSpecifyRemoveHold, "uxSpecifyRemoveHold");
            this.uxSpecifyRemoveHold.Name = "uxSpecifyRemoveHold";
            this.uxSpecifyRemoveHold.RightToLeftLayout = false;

            // uxSpecifyCutoffInstruction
            resources.ApplyResources(this.uxSpecifyCutoffInstruction, "uxSpecifyCutoffInstruction");
            this.uxSpecifyCutoffInstruction.Controls.Add(this.uxCutoffInstruction);
            this.uxSpecifyCutoffInstruction.Controls.Add(this.uxCutoffInstructionLabel);
            this.uxSpecifyCutoffInstruction.Name = "uxSpecifyCutoffInstruction";

            // uxCutoffInstruction
            resources.ApplyResources(this.uxCutoffInstruction, "uxCutoffInstruction");
            this.uxCutoffInstruction.Name = "uxCutoffInstruction";
            this.uxCutoffInstruction.ReadOnly = false;
            this.uxCutoffInstruction.RightToLeftLayout = false;

            // uxCutoffInstructionLabel
            resources.ApplyResources(this.uxCutoffInstructionLabel, "uxCutoffInstructionLabel");
            this.uxCutoffInstructionLabel.Name = "uxCutoffInstructionLabel";

            // uxSpecifySetEventDates
            resources.ApplyResources(this.uxSpecifySetEventDates, "uxSpecifySetEventDates");
            this.uxSpecifySetEventDates.Context = null;
            this.uxSpecifySetEventDates.IsValid = true;
            this.uxSpecifySetEventDates.Name = "uxSpecifySetEventDates";
            this.uxSpecifySetEventDates.Provider = null;
            this.uxSpecifySetEventDates.ReadOnly = false;
            this.uxSpecifySetEventDates.RightToLeftLayout = false;
            this.uxSpecifySetEventDates.Theme = null;
            this.uxSpecifySetEventDates.TypeConverter = null;
            this.uxSpecifySetEventDates.UITypeEditor = null;
            this.uxSpecifySetEventDates.ValidationMessage = null;
            this.uxSpecifySetEventDates.Value = null;

            // uxFilingDateLabel
            resources.ApplyResources(this.uxFilingDateLabel, "uxFilingDateLabel");
            this.uxFilingDateLabel.Name = "uxFilingDateLabel";

            // uxSpecifySetFilingDate
            resources.ApplyResources(this.uxSpecifySetFilingDate, "uxSpecifySetFilingDate");
            this.uxSpecifySetFilingDate.Controls.Add(this.uxFilingDateContainer);
            this.uxSpecifySetFilingDate.Controls.Add(this.uxFilingDateLabel);
            this.uxSpecifySetFilingDate.Name = "uxSpecifySetFilingDate";

            // uxFilingDateContainer
            resources.ApplyResources(this.uxFilingDateContainer, "uxFilingDateContainer");
            this.uxFilingDateContainer.ArrangeByTabOrder = true;
            this.uxFilingDateContainer.BackColor = Color.Transparent;
            this.uxFilingDateContainer.Controls.Add(this.uxTokenFilingDate);
            this.uxFilingDateContainer.InputControl = this.uxTokenFilingDate;
            this.uxFilingDateContainer.IsValidationWarning = false;
            this.uxFilingDateContainer.LoadChildrentActivityTokens = false;
            this.uxFilingDateContainer.Name = "uxFilingDateContainer";
            this.uxFilingDateContainer.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Enabled | FlowPanel.AutoResize.LastControl;
            this.uxFilingDateContainer.ShowTokenDialogItem = true;
            this.uxFilingDateContainer.TokenMenuModifier = null;
            this.uxFilingDateContainer.ValidationError = "";
            this.uxFilingDateContainer.ValidationErrors = null;
            this.uxFilingDateContainer.ShowingMenu += new CancelEventHandler(this.uxFilingDateContainer_ShowingMenu);

            // uxTokenFilingDate
            this.uxTokenFilingDate.AllowDrop = true;
            resources.ApplyResources(this.uxTokenFilingDate, "uxTokenFilingDate");
            this.uxTokenFilingDate.CacheTokens = false;
            this.uxTokenFilingDate.CaptionText = null;
            this.uxTokenFilingDate.Name = "uxTokenFilingDate";
            this.uxTokenFilingDate.SupportsGoToDefinition = false;
            this.uxTokenFilingDate.SupportsTokenEditor = true;
            this.uxTokenFilingDate.ToggleTokenEditorEnabled = true;
            this.uxTokenFilingDate.UseInternalContextMenu = true;
            this.uxTokenFilingDate.KeyPress += new KeyPressEventHandler(this.uxTokenFillingDate_KeyPress);

            // uxActionType
            resources.ApplyResources(this.uxActionType, "uxActionType");
            this.uxActionType.BackColor = SystemColors.Window;
            this.uxActionType.DrawMode = DrawMode.OwnerDrawFixed;
            this.uxActionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxActionType.FormattingEnabled = true;
            this.uxActionType.Name = "uxActionType";
            this.uxActionType.Tag = "";
            this.uxActionType.SelectedIndexChanged += new EventHandler(this.ActionType_SelectedIndexChanged);

            // RecordsManagementEditControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxActionType);
            this.Controls.Add(this.uxSpecifySetFilingDate);
            this.Controls.Add(this.uxSpecifySetEventDates);
            this.Controls.Add(this.uxSpecifyRemoveHold);
            this.Controls.Add(this.uxSpecifyCutoffInstruction);
            this.Controls.Add(this.uxSpecifyAddHold);
            this.Controls.Add(this.uxSpecifyRetentionSchedule);
            this.Name = "RecordsManagementEditControl";
            this.uxSpecifyRetentionSchedule.ResumeLayout(false);
            this.uxSpecifyRetentionSchedule.PerformLayout();
            this.uxSpecifyCutoffInstruction.ResumeLayout(false);
            this.uxSpecifyCutoffInstruction.PerformLayout();
            this.uxSpecifySetFilingDate.ResumeLayout(false);
            this.uxSpecifySetFilingDate.PerformLayout();
            this.uxFilingDateContainer.ResumeLayout(false);
            this.uxFilingDateContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Override which shows an item index of none as "Select an Action" .
        /// </summary>
        private class ActionComboBox : ComboBox
        {
            /// <inheritdoc />
            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                // Logic copied from MS
                TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding;
                // Right-to-left combo boxes get right alignment and right-to-left reading order
                // added to the flags.
                if (this.RightToLeft == RightToLeft.Yes)
                {
                    textFormatFlags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                }

                // Draw based on new logic
                string textToRender;
                // Index -1 is the no-selection state set by the constructor and Load, drawn as the
                // "select an action" prompt instead of an empty box.
                if (e.Index == -1)
                {
                    textToRender = Resources.Records_Management_Select_An_Action;
                }
                else
                {
                    // The cast requires every item to be a Display<RecordsManagementAction>, as
                    // the constructor adds them.
                    textToRender = ((Display<RecordsManagementAction>)this.Items[e.Index]).DisplayValue;
                }

                // The background is painted first, then the text with the event's font, bounds and
                // colors, so selection highlight colors apply.
                e.DrawBackground();
                TextRenderer.DrawText(e.Graphics, textToRender, e.Font, e.Bounds, e.ForeColor, e.BackColor, textFormatFlags);
            }
        }
    }
}
