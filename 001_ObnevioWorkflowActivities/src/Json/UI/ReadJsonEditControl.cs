using System;
using System.Collections.Generic;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Json.UI
{
    /// <summary>
    /// Provides a user interface to edit the list of JSON parsing options.
    /// </summary>
    public partial class ReadJsonEditControl : EditRecordControl
    {
        /// <summary>
        /// Positions of the context menu items that follow the read-only state; they assume the
        /// create item sits first and the modify item second in the record list's menu.
        /// </summary>
        private const int IndexOfCreateMenuItem = 0;
        private const int IndexOfModifyMenuItem = 1;
        /// <summary>
        /// Stays -1 when no convert item exists, and OnReadOnlyChanged skips that item in that
        /// case.
        /// </summary>
        private int IndexOfConvertTokenMenuItem = -1;
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadJsonEditControl"/> type.
        /// </summary>
        public ReadJsonEditControl()
        {
            InitializeComponent();

            this.RecordList.AllowReordering = true;
            this.RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
            this.RecordList.DefaultTitle = Resources.ReadJson_TokenTitle;
            // A new record starts with one empty value.
            this.RecordList.DefaultValues = new object[] { string.Empty };

            // Column headings for each record, in the same order GetValuesAsStrings returns its
            // values: path, match type, then where the result goes.
            RecordList.Subjects = new string[]
            {
                Resources.ReadJson_JsonPathLabelFormat,
                Resources.ReadJson_ReturnFormat,
                Resources.ReadJson_TokenResultFormat
            };
        }

        /// <summary>
        /// Gets the type of values this edit control works with.
        /// </summary>
        protected override Type ExpectedValueTypeInternal
        {
            get
            {
                return typeof(List<JsonParsingOptions>);
            }
        }

        /// <summary>
        /// Displays unexpanded values in the UI.
        /// </summary>
        protected override void LoadInternal()
        {
            // PreventLoad guards against re-entry, because clearing and adding records can raise
            // change events that would call LoadInternal again.
            if (!PreventLoad)
            {
                PreventLoad = true;

                List<JsonParsingOptions> proxyItems = Value as List<JsonParsingOptions>;
                // The list is cleared even when Value is not a list of options, so a null or
                // foreign value shows as no records.
                RecordList.ClearRecords(false);
                if (proxyItems != null)
                {
                    List<Pair<string, object[]>> recordHeadersToAdd = new List<Pair<string, object[]>>();
                    foreach (JsonParsingOptions item in proxyItems)
                    {
                        string title = item.Name;
                        if (string.IsNullOrEmpty(title))
                        {
                            // An entry with no name gets a generated unique title so that every
                            // record has a heading.
                            title = GetUniqueTitle(Resources.ReadJson_TokenTitle);
                        }
                        object[] values = GetValuesAsStrings(item);
                        recordHeadersToAdd.Add(new Pair<string, object[]>(title, values));
                    }
                    // Records are added in one batch, with each options object as the tag of its
                    // record, in the same order as the list.
                    RecordList.Record[] recordsAdded = RecordList.AddRecordRange(recordHeadersToAdd.ToArray(), proxyItems.ToArray());
                }
                PreventLoad = false;

            }
        }

        /// <summary>
        /// Saves unexpanded values being set in the UI.
        /// </summary>
        protected override void SaveInternal()
        {
            // The saved order is the order of the records on screen, so reordering in the list
            // changes the order the rules run in.
            List<JsonParsingOptions> newValues = new List<JsonParsingOptions>();
            foreach (RecordList.Record record in RecordList.Records)
            {
                newValues.Add((JsonParsingOptions)record.Tag);
            }


            var existingValues = Value as List<JsonParsingOptions>;
            // Value is only reassigned when the content differs, so a save with no edits does not
            // count as a change.
            if (existingValues == null || !IsEqualTo(existingValues, newValues))
            {
                Value = newValues;
            }
        }

        /// <summary>
        /// Compares position by position with Equals, so the same options in a different order are
        /// not equal.
        /// </summary>
        private bool IsEqualTo(List<JsonParsingOptions> x, List<JsonParsingOptions> y)
        {
            if (x.Count == y.Count)
            {
                for (int index = 0; index < x.Count; index++)
                {
                    JsonParsingOptions a = x[index];
                    JsonParsingOptions b = y[index];

                    if (!a.Equals(b))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Called when ReadOnly changes values.  Use this to update the disabled state of the UI.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.RecordList.ContextMenuStrip.Items[IndexOfCreateMenuItem].Enabled = !this.ReadOnly;
            this.RecordList.ContextMenuStrip.Items[IndexOfModifyMenuItem].Enabled = !this.ReadOnly;
            if (IndexOfConvertTokenMenuItem != -1)
            {
                this.RecordList.ContextMenuStrip.Items[IndexOfConvertTokenMenuItem].Enabled = !this.ReadOnly;
            }
        }

        /// <summary>
        /// Called to check whether the to-be-added item can use the specified title.
        /// The record will be added with a unique title if this method returns false.
        /// Handle the OnGetIsTitleUnique event to add custom behavior.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        /// <returns>True if the title is unique.</returns>
        protected override bool OnGetIsTitleUnique(RecordList.IsTitleUniqueArgs e)
        {
            // A title clashing with any token already known to the activity, compared ignoring
            // case, is reported as not unique so a new record does not shadow an existing token.
            IActivityProxyEx proxy = Context != null ? Context.Instance as IActivityProxyEx : null;
            if (proxy != null)
            {
                IProxyTokenService tokenService = proxy.GetTokenService();
                if (tokenService != null)
                {
                    var allTokens = tokenService.RetrieveTokenDataFromContextActivity(proxy).GetAllTokens();
                    foreach (var token in allTokens)
                    {
                        if (string.Equals(e.Title, token.FullName, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }
            }
            return base.OnGetIsTitleUnique(e);
        }

        /// <summary>
        /// Re-reads all values from the Value property. If there are any unsaved changes
        /// they will be lost if this is called.
        /// </summary>
        public override void RefreshValue()
        {
            // PreventLoad is cleared for the reload and then restored, so a forced refresh works
            // even in the middle of a load.
            bool preventLoad = PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = preventLoad;
        }

        /// <summary>
        /// Called when a record is about to be added or double clicked.
        /// </summary>
        /// <param name="e">Event information.</param>
        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            try
            {
                bool createNew = (e.Action == RecordList.EditRecordSourceAction.CreateNew);
                bool makeFromExisting = (e.Action == RecordList.EditRecordSourceAction.CreateFromExisting);
                // Every current option is passed to the dialog along with the one being edited.
                List<JsonParsingOptions> existingOptions = new List<JsonParsingOptions>();
                foreach (RecordList.Record record in RecordList.Records)
                {
                    JsonParsingOptions options = record.Tag as JsonParsingOptions;
                    if (options != null)
                    {
                        existingOptions.Add((JsonParsingOptions)record.Tag);
                    }
                }

                JsonParsingOptions curOptions;
                if (createNew)
                {
                    curOptions = new JsonParsingOptions();
                    curOptions.Name = e.Title;
                }
                else if (makeFromExisting)
                {
                    JsonParsingOptions sourceOptions = (JsonParsingOptions)e.RecordTag;
                    // A copy made from an existing record is a clone with a new title and a new
                    // TokenId, so it never shares identity with its source.
                    curOptions = sourceOptions.Clone();
                    curOptions.Name = e.Title;
                    curOptions.TokenId = Guid.NewGuid();
                }
                else
                {
                    // Plain edits change the tagged object itself, so the dialog's result can be
                    // the same instance the list already holds.
                    curOptions = (JsonParsingOptions)e.RecordTag;
                }
                using (ReadJsonDialog jsonDlg = new ReadJsonDialog((IActivityProxyEx)Context.Instance, curOptions, existingOptions))
                {
                    jsonDlg.Text = createNew ? Resources.ReadJson_CreatingNew : Resources.ReadJson_EditExpression;
                    jsonDlg.ReadOnly = this.ReadOnly;

                    if (jsonDlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        JsonParsingOptions options = jsonDlg.GetJsonParsingOptions();
                        e.NewValues = GetValuesAsStrings(options);
                        e.NewTitle = options.Name;
                        e.NewRecordTag = options;
                        e.Cancel = false;
                    }
                    else
                    {
                        // Cancelling the dialog cancels the add or edit, leaving the list
                        // unchanged.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown; e.Cancel is not set on this path.
                Project.BaseProject.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Translates from internal values to exposed values.
        /// </summary>
        /// <returns>items as strings.</returns>
        private object[] GetValuesAsStrings(JsonParsingOptions item)
        {
            object[] values =
                new string[]
                {
                        item.JPathExpression,
                        AttributeHelper.GetEnumDisplayName(item.MatchType),
                        item.GenerateToken ? Resources.ReadJson_GenerateToken : string.Format(Resources.ReadJson_StoreValueInto, item.SurrogateTokenName)                    };
            return values;
        }

        /// <summary>
        /// Override to give custom value comparison against oldValue. Used to
        /// test if Value changed in a method.
        /// </summary>
        /// <param name="oldValue">The value before the current value.</param>
        /// <param name="newValue">The current value.</param>
        /// <returns>True if they are equal, false if they are not.</returns>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            List<JsonParsingOptions> oldOptions = oldValue as List<JsonParsingOptions>;
            List<JsonParsingOptions> newOptions = newValue as List<JsonParsingOptions>;
            if (oldOptions == newOptions)
            {
                return true;
            }
            if (oldOptions == null || newOptions == null)
            {
                return false;
            }
            if (oldOptions.Count != newOptions.Count)
            {
                return false;
            }
            for (int index = 0; index < oldOptions.Count; index++)
            {
                // This compares references, not Equals, so two lists holding equal but separate
                // option objects count as different.
                if (oldOptions[index] != newOptions[index])
                {
                    return false;
                }
            }
            return true;
        }


    }
}
