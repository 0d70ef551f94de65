/*
 * Edits an ordered list of manipulation items held in a ManipulationOptions value, shown as rows
 * in the inherited RecordList. LoadInternal rebuilds the rows from the value's items, and each row
 * keeps its item as the record tag, with a title and three columns built by GetTitle and
 * GetValuesAsStrings. OnEditRecord opens ConfigureModificationsDialog to create, duplicate or edit
 * an item and returns the result as the row's new values and tag. SaveInternal collects the tags
 * in row order into a new ManipulationOptions and replaces Value only when it differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI.EditPanel;
using static Obnevio.UI.RecordList;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    /// <summary>
    /// Edit control for list of DocumentManipulationOption tokens
    /// </summary>
    public class DocumentModificationsEditControl : EditRecordControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentModificationsEditControl"/> class.
        /// </summary>
        public DocumentModificationsEditControl()
        {
            InitializeComponent();

            // SaveInternal reads Records in their current order, so reordering rows changes the
            // order of items in the saved value.
            RecordList.AllowReordering = true;
            RecordList.AddButtonText = Resources.NewModification;

            // These three subjects line up with the three-element column arrays that
            // GetValuesAsStrings returns.
            RecordList.Subjects = new string[] { CommonWorkflowStrings.Type, CommonWorkflowStrings.Value, CommonWorkflowStrings.Options, };
        }

        /// <inheritdoc/>
        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(ManipulationOptions); }
        }

        /// <inheritdoc/>
        public override void RefreshValue()
        {
            // Clears the load guard so the reload always runs, then puts back whatever flag was
            // set before the call.
            bool oldPreventLoad = PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = oldPreventLoad;
        }

        /// <inheritdoc/>
        protected override void LoadInternal()
        {
            // PreventLoad is set for the length of the rebuild, so any nested call to LoadInternal
            // during it returns at once without touching the rows.
            if (PreventLoad == false)
            {
                PreventLoad = true;

                try
                {
                    // Value is expected to be a ManipulationOptions instance. A null or a value of
                    // another type loads as an empty list.
                    ManipulationOptions options = Value as ManipulationOptions;
                    RecordList.ClearRecords();

                    List<Pair<string, object[]>> values = new List<Pair<string, object[]>>();
                    // A missing value gives an empty item list, so the control shows no rows
                    // rather than failing.
                    List<ManipulationItem> clonedOptions = options != null ? options.GetManipulationItems() : new List<ManipulationItem>();

                    foreach (ManipulationItem option in clonedOptions)
                    {
                        string title = GetTitle(option);
                        object[] columns = GetValuesAsStrings(option);

                        values.Add(new Pair<string, object[]>(title, columns));
                    }

                    // Titles and columns are passed by index alongside the items, and each item
                    // becomes the tag that SaveInternal and OnEditRecord later read back.
                    RecordList.AddRecordRange(values.ToArray(), clonedOptions.ToArray());
                }
                finally
                {
                    // This resets the flag to false rather than to an earlier value; RefreshValue
                    // restores its own saved flag after this returns.
                    PreventLoad = false;
                }
            }
        }

        /// <inheritdoc/>
        protected override void SaveInternal()
        {
            ManipulationOptions options = new ManipulationOptions();
            List<ManipulationItem> items = new List<ManipulationItem>();
            foreach (Obnevio.UI.RecordList.Record record in RecordList.Records)
            {
                // Every record tag must be a ManipulationItem, because the cast throws for any
                // other type.
                items.Add((ManipulationItem)record.Tag);
            }
            options.SetManipulationItems(items);

            ManipulationOptions oldOptions = Value as ManipulationOptions;
            // Value is assigned only when there was no ManipulationOptions before or Equals
            // reports a difference, so an unchanged list leaves Value as it was.
            if (oldOptions == null || (!oldOptions.Equals(options)))
            {
                Value = options;
            }

            base.SaveInternal();
        }

        /// <inheritdoc/>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
        }

        /// <inheritdoc/>
        protected override bool OnGetIsTitleUnique(IsTitleUniqueArgs e)
        {
            return base.OnGetIsTitleUnique(e);
        }

        /// <inheritdoc/>
        protected override void OnEditRecord(EditRecordEventArgs e)
        {
            try
            {
                // New starts from a fresh FindReplaceItemOption. Duplicate clones the tagged item
                // when it implements ICloneable and otherwise falls back to a fresh
                // FindReplaceItemOption. Any other action hands the tagged item itself to the
                // dialog.
                bool isNew = (e.Action == EditRecordSourceAction.New);
                bool isCopy = (e.Action == EditRecordSourceAction.Duplicate);

                ManipulationItem option = null;

                if (isNew)
                {
                    option = new FindReplaceItemOption();
                }
                else if (isCopy)
                {
                    ManipulationItem copyItem = (ManipulationItem)e.RecordTag;
                    if (copyItem is ICloneable)
                    {
                        option = ((ICloneable)copyItem).Clone() as ManipulationItem;
                    }
                    else
                    {
                        option = new FindReplaceItemOption();
                    }
                }
                else // Edit
                {
                    option = (ManipulationItem)e.RecordTag;
                }

                // Context.Instance must be an IActivityProxyEx; if it is not, the cast throws and
                // the catch below shows the error.
                using (ConfigureModificationsDialog dlg = new ConfigureModificationsDialog((IActivityProxyEx)Context.Instance, option))
                {
                    dlg.Text = isNew ? Resources.MailMerge_NewManipulation : Resources.MailMerge_EditManipulation;
                    dlg.ReadOnly = ReadOnly;

                    DialogResult result = dlg.ShowDialogRtl(this);

                    // On OK the row gets new columns, a new title and the dialog's item as its
                    // tag; any other result cancels, so the row stays as it was.
                    if (result == DialogResult.OK)
                    {
                        ManipulationItem newItem = dlg.GetResult();
                        e.NewValues = GetValuesAsStrings(newItem);
                        e.NewTitle = GetTitle(newItem);
                        e.NewRecordTag = newItem;
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // sometimes exceptions come through the edit record dialog.  
                Obnevio.Project.BaseProject.ShowErrorMessage(ex, false);
            }

            
        }

        /// <summary>
        /// Returns the type, value and options columns. A find-replace item gets a fixed type
        /// label, its NewValue and an options summary, and a mail-merge item gets its own three
        /// summaries. Any other item shows Unknown with two empty cells.
        /// </summary>
        private object[] GetValuesAsStrings(ManipulationItem option)
        {
            if (option is FindReplaceItemOption)
            {
                FindReplaceItemOption findReplaceOption = (FindReplaceItemOption)option;
                return new object[] { Resources.MailMerge_FindReplace, findReplaceOption.NewValue, findReplaceOption.GetOptionsSummary()};
            }
            else if (option is MailMergeOptions)
            {
                MailMergeOptions mailMergeOptions = (MailMergeOptions)option;
                return new object[] { mailMergeOptions.GetTypeSummary(), mailMergeOptions.GetValueSummary(), mailMergeOptions.GetOptionsSummary()};
            }
            else
            {
                return new object[] { CommonWorkflowStrings.Unknown, String.Empty, String.Empty };
            }
        }

        /// <summary>
        /// A find-replace title is the label plus the quoted OldValue, so an OldValue of abc
        /// appears as abc in single quotes after the label. A mail-merge item counts as simple when
        /// its type is SimpleMerge or it has no table name, and then its title shows the number of
        /// simple merge items; otherwise the title shows the table name. Any other item is titled
        /// from Order + 1, so Order 0 displays as 1.
        /// </summary>
        private string GetTitle(ManipulationItem option)
        {
            if (option is FindReplaceItemOption)
            {
                // Title
                return String.Format("{0} '{1}'", Resources.MailMerge_FindReplace, ((FindReplaceItemOption)option).OldValue);
            }
            else if (option is MailMergeOptions)
            {
                MailMergeOptions mailMergeOptions = (MailMergeOptions)option;

                if (mailMergeOptions.ItemType == ManipulationItemType.SimpleMerge || mailMergeOptions.TableName == null || mailMergeOptions.TableName == String.Empty)
                {
                    return String.Format(Resources.MailMerge_SimpleItemTitle, mailMergeOptions.SimpleMergeItems.Count);
                }
                else
                {
                    return String.Format(Resources.MailMerge_TableItemTitle, mailMergeOptions.TableName);
                }
            }

            return String.Format(Resources.MailMerge_ManipulationTitle, option.Order + 1);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentModificationsEditControl));
            this.SuspendLayout();
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DocumentManipulationsEditControl";
            this.ResumeLayout(false);

        }
    }
}
