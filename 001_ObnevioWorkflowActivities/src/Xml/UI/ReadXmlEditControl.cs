/*
 * Edits a list of XmlParsingOptions as rows of a record list, one row per option, with the option
 * object kept in each row's Tag. LoadInternal turns the current Value into titled rows of three
 * display strings, and SaveInternal rebuilds the list from the row tags in row order. Adding,
 * duplicating or editing a row goes through OnEditRecord, which opens a ReadXmlDialog and writes
 * the result back into the row. Proposed titles are checked against the workflow's existing token
 * names. The PreventLoad flag keeps a load from starting while another load is rebuilding the
 * rows.
 */
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    public partial class ReadXmlEditControl : Obnevio.UI.EditPanel.EditRecordControl
    {
        #region Construction and Destruction

        /// <summary>
        /// The three Subjects line up by position with the three strings built in
        /// GetValuesAsStrings: XPath, match type and token result.
        /// </summary>
        public ReadXmlEditControl()
        {
            InitializeComponent();
            RecordList.AllowReordering = true;
            RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
            RecordList.DefaultTitle = Resources.ReadXml_TokenTitle;
            RecordList.DefaultValues = new object[] { string.Empty };
            RecordList.Subjects = new[]
                {
                    Resources.ReadXml_XPathLabelFormat,
                    Resources.ReadXml_ReturnFormat,
                    Resources.ReadXml_TokenResultFormat
                };
        }

        #endregion

        /// <summary>
        /// Gets the expected value type for this control.
        /// </summary>
        protected override Type ExpectedValueTypeInternal
        {
            get
            {
                // The edited value is the whole ordered list of options, not a single option.
                return typeof(List<XmlParsingOptions>);
            }
        }

        #region Loading Options into the list

        /// <summary>
        /// Necessary to override any instances of LoadInternal() for subclasses.
        /// </summary>
        protected override void LoadInternal()
        {
            // A load that starts while another is rebuilding the rows does nothing; RefreshValue
            // clears this flag on purpose to force a reload.
            if (!PreventLoad)
            {
                PreventLoad = true;

                // ensure that the value is understandable
                List<XmlParsingOptions> options = (this.Value as List<XmlParsingOptions>);
                // Rows are cleared even when Value is not a list, so a null or foreign value
                // leaves the list empty.
                RecordList.ClearRecords();

                if (options != null)
                {
                    List<Pair<string, object[]>> records = new List<Pair<string, object[]>>();
                    foreach (var item in options)
                    {
                        var title = item.Name;
                        // An option with no name gets a generated title based on the default token
                        // title, so no row is left untitled.
                        if (string.IsNullOrEmpty(title))
                        {
                            title = GetUniqueTitle(Resources.ReadXml_TokenTitle);
                        }
                        object[] values = GetValuesAsStrings(item);
                        records.Add(new Pair<string, object[]>(title, values));
                    }

                    // The options array goes in alongside the row data, in the same order, so each
                    // row carries its option object and SaveInternal can read it back.
                    var recordsToUpdate = RecordList.AddRecordRange(records.ToArray(), options.ToArray());
                }
               
                PreventLoad = false;
            }
        }

        /// <summary>
        /// Necessary to override any instances of SaveInternal() for subclasses.
        /// </summary>
        protected override void SaveInternal()
        {
            // Get all of the installed Xml Parsing Options
            List<XmlParsingOptions> list = new List<XmlParsingOptions>();
            // Row order decides list order, so reordering rows reorders the saved options.
            foreach (RecordList.Record record in RecordList.Records)
            {
                list.Add((XmlParsingOptions)record.Tag);
            }

            // Save if modified
            List<XmlParsingOptions> old = (this.Value as List<XmlParsingOptions>);
            // Value is assigned only when there was no list before or the options differ, which
            // avoids setting an equal value again.
            if (old == null || !this.IsEqualTo(old, list))
            {
                this.Value = list;
            }
        }

        /// <summary>
        /// Compares two lists position by position with Equals; the same options in a different
        /// order count as different, for example [a, b] against [b, a] gives false.
        /// </summary>
        private bool IsEqualTo(List<XmlParsingOptions> x, List<XmlParsingOptions> y)
        {
            if (x.Count == y.Count)
            {
                for (int i = 0; i < x.Count; ++i)
                {
                    XmlParsingOptions xO = x[i];
                    XmlParsingOptions yO = y[i];
                    if (!xO.Equals(yO))
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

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

        private int IndexOfConvertTokenMenuItem = -1;
        private const int IndexOfCreateMenuItem = 0;
        private const int IndexOfModifyMenuItem = 1;

        /// <summary>
        /// Rejects a title that matches the full name of any token in the workflow, ignoring case,
        /// so "Result" clashes with a token named "result"; any other title is left to the base
        /// check.
        /// </summary>
        protected override bool OnGetIsTitleUnique(Obnevio.UI.RecordList.IsTitleUniqueArgs e)
        {
            var proxy = (Context != null)
                ? Context.Instance as IActivityProxyEx
                : null;
            if (proxy != null)
            {
                var tokenSvc = proxy.GetTokenService();
                if (tokenSvc != null)
                {
                    var tokens = tokenSvc.RetrieveTokenDataFromContextActivity(proxy).GetAllTokens();
                    foreach (var token in tokens)
                    {
                        if (String.Equals(e.Title, token.FullName, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }
            }
            return base.OnGetIsTitleUnique(e);
        }

        #endregion

        /// <summary>
        /// Refreshes the content of the control after all other values have been saved.
        /// </summary>
        public override void RefreshValue()
        {
            // Saves the flag, clears it so LoadInternal is not skipped, then restores it, so a
            // forced refresh does not change the flag for the caller.
            bool lastPreventLoad = this.PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = lastPreventLoad;
        }

        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            try
            {
                // The action decides where the option comes from: a new option for Add, a clone of
                // the selected row's option for Duplicate, and the row's own option object for
                // anything else.
                bool addOperation = (e.Action == RecordList.EditRecordSourceAction.AddButtonClicked);
                bool duplicateOperation = (e.Action == RecordList.EditRecordSourceAction.DuplicateMenuClicked);
                List<XmlParsingOptions> existingOptions = new List<XmlParsingOptions>();

                // Collects the options of every row, including the one being edited, and hands
                // them to the dialog.
                foreach (RecordList.Record r in RecordList.Records)
                {
                    var options = r.Tag as XmlParsingOptions;
                    if (options != null)
                    {
                        existingOptions.Add((XmlParsingOptions)r.Tag);
                    }
                }

                XmlParsingOptions item;
                if (addOperation)
                {
                    item = new XmlParsingOptions();
                    item.Name = e.Title;
                }
                else if (duplicateOperation)
                {
                    var selectedItem = (XmlParsingOptions)e.RecordTag;
                    // The copy is cloned so that editing the duplicate cannot change the row it
                    // was copied from.
                    item = selectedItem.Clone();
                    item.Name = e.Title;
                }
                else
                {
                    item = (XmlParsingOptions)e.RecordTag;
                }

                using (ReadXmlDialog dialog = new ReadXmlDialog((IActivityProxyEx)Context.Instance, item, existingOptions))
                {
                    dialog.Text = (addOperation) ? Resources.ReadXml_CreatingNew : Resources.ReadXml_EditExpression;
                    dialog.ReadOnly = this.ReadOnly;
                    // Namespace settings are passed on only when the context object is a
                    // ReadXmlActivityProxy; other proxies open the dialog without them.
                    if (this.Context.Instance is ReadXmlActivityProxy)
                    {
                        dialog.SetNamespaceOptions((this.Context.Instance as ReadXmlActivityProxy).NamespaceOptions);
                    }
                    var result = dialog.ShowDialogRtl(this);
                    if (result == DialogResult.OK)
                    {
                        var updatedItem = dialog.GetXmlParsingOptions();
                        // On OK the row gets fresh display strings, the possibly renamed title and
                        // the option returned by the dialog as its new tag.
                        e.NewValues = GetValuesAsStrings(updatedItem);
                        e.NewTitle = updatedItem.Name;
                        e.NewRecordTag = updatedItem;
                        e.Cancel = false;
                    }
                    else
                    {
                        // Cancelling the dialog cancels the record edit, so an added or duplicated
                        // row is not created.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while preparing or running the dialog is reported to the user
                // instead of propagating out of the event.
                BaseProject.ShowErrorMessage(ex);
            }
        }

        private object[] GetValuesAsStrings(XmlParsingOptions item)
        {
            // Third column: the fixed generate-token text when GenerateToken is set, otherwise the
            // store-into text formatted with SurrogateTokenName.
            object[] values = new string[]
            {
                item.XPathExpression,
                AttributeHelper.GetEnumDisplayName(item.MatchType),
                (item.GenerateToken)
                    ? Resources.ReadXml_GenerateToken
                    : String.Format(Resources.ReadXml_StoreValueInto, item.SurrogateTokenName)
            };
            return values;
        }

        /// <summary>
        /// Unlike IsEqualTo, this compares items by reference, so a list holding a clone with the
        /// same content counts as changed; two nulls, or the same list, count as equal.
        /// </summary>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            List<XmlParsingOptions> xOld = oldValue as List<XmlParsingOptions>;
            List<XmlParsingOptions> xNew = newValue as List<XmlParsingOptions>;

            if (ReferenceEquals(xOld, xNew))
            {
                return true;
            }
            else if ((xOld == null) || (xNew == null))
            {
                return false;
            }
            else if (xOld.Count != xNew.Count)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < xOld.Count; ++i)
                {
                    if (!ReferenceEquals(xOld[i], xNew[i]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
