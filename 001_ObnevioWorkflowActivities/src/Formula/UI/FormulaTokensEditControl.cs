/*
 * Shows the tokens of the Formula and Arithmetic activities as a list of records that can be
 * reordered, and turns that list back into a List of FormulaTokenProxy. Each record carries its
 * token as its tag. LoadInternal builds records from the list, and SaveInternal rebuilds the list
 * from the tags in on-screen order. OnEditRecord opens FormulaTokenForm and hands back the new
 * summary, title and tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using static Obnevio.UI.RecordList;

namespace Obnevio.Workflow.Activities.Formula.UI
{
    /// <summary>
    /// Edits the list of formula tokens of the Formula and Arithmetic activities (no file; written from their
    /// callers as the Formula sibling of ArithmeticTokensEditControl): one record per token, its expression as the
    /// value, edited in FormulaTokenForm.
    /// </summary>
    public class FormulaTokensEditControl : EditRecordControl
    {
        public FormulaTokensEditControl()
        {
            this.RecordList.AllowReordering = true;
            this.RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
            this.RecordList.DefaultTitle = Resources.Formula_TokenTitle;
            this.RecordList.DefaultValues = new object[] { string.Empty };
            this.RecordList.Subjects = new string[] { string.Empty };
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(List<FormulaTokenProxy>); }
        }

        protected override void LoadInternal()
        {
            // PreventLoad stays raised for the length of the load. A load started from inside it,
            // or while a caller holds the flag, does nothing.
            if (!PreventLoad)
            {
                PreventLoad = true;
                List<FormulaTokenProxy> tokens = this.Value as List<FormulaTokenProxy>;
                RecordList.ClearRecords(false);
                if (tokens != null)
                {
                    List<Pair<string, object[]>> records = new List<Pair<string, object[]>>();
                    foreach (FormulaTokenProxy token in tokens)
                    {
                        // A token without a name is shown under a unique default title, but the
                        // token's own name stays empty.
                        string name = string.IsNullOrEmpty(token.TokenName) ? GetUniqueTitle(Resources.Formula_TokenTitle) : token.TokenName;
                        records.Add(new Pair<string, object[]>(name, token.GetSummary()));
                    }
                    // Titles and values go in with the tokens themselves as tags, in list order.
                    RecordList.AddRecordRange(records.ToArray(), tokens.ToArray());
                }
                PreventLoad = false;
            }
        }

        protected override void SaveInternal()
        {
            List<FormulaTokenProxy> tokens = new List<FormulaTokenProxy>();
            // Records are read in list order, so a reorder made in the list is saved as the new
            // token order.
            foreach (RecordList.Record record in RecordList.Records)
            {
                tokens.Add((FormulaTokenProxy)record.Tag);
            }
            this.Value = tokens;
        }

        public override void RefreshValue()
        {
            // Forces a load even while PreventLoad is set, then restores the flag to what it was.
            bool oldPreventLoad = PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = oldPreventLoad;
        }

        /// <summary>
        /// Opens FormulaTokenForm on the record: the other tokens (for the name check) and the names of the tokens
        /// before it (offered as previous items).
        /// </summary>
        protected override void OnEditRecord(EditRecordEventArgs e)
        {
            try
            {
                List<FormulaTokenProxy> tokens = new List<FormulaTokenProxy>();
                List<string> tokensBefore = new List<string>();
                bool before = true;
                foreach (RecordList.Record record in RecordList.Records)
                {
                    // Once the edited record is reached, before stays false for the rest of the
                    // loop. For example, editing B in A, B, C gives tokensBefore = [A]. When no
                    // tag matches e.RecordTag, every name is listed.
                    before &= record.Tag != e.RecordTag;
                    if (before)
                        tokensBefore.Add(((FormulaTokenProxy)record.Tag).TokenName);
                    tokens.Add((FormulaTokenProxy)record.Tag);
                }

                FormulaTokenProxy tokenProxy;
                if (e.Action == EditRecordSourceAction.Create)
                {
                    tokenProxy = new FormulaTokenProxy { TokenName = e.Title };
                }
                else if (e.Action == EditRecordSourceAction.Copy)
                {
                    // A copy gets a new TokenId, so it is a separate token from the one it was
                    // cloned from, and it takes the title the list gives.
                    tokenProxy = ((FormulaTokenProxy)e.RecordTag).Clone();
                    tokenProxy.TokenId = Guid.NewGuid();
                    tokenProxy.TokenName = e.Title;
                }
                else
                {
                    tokenProxy = (FormulaTokenProxy)e.RecordTag;
                    // The edited token is taken out of the others it is checked against. In the
                    // example above, tokens becomes A, C.
                    tokens.Remove(tokenProxy);
                }

                using (FormulaTokenForm form = new FormulaTokenForm(Context, tokens, tokensBefore))
                {
                    form.TokenProxy = tokenProxy;
                    form.Text = e.Action == EditRecordSourceAction.Edit
                        ? string.Format("{0} {1}", CommonWorkflowStrings.Edit, tokenProxy.TokenName)
                        : CommonWorkflowStrings.NewTokenCommand;
                    form.ReadOnly = ReadOnly;
                    FormulaTokenProxy result = form.ShowDialogRtl(this) == DialogResult.OK ? form.TokenProxy : null;
                    // The edit is cancelled when the form is not confirmed or returns no token. It
                    // is also cancelled for an Edit whose result equals the original token, so the
                    // record is left as it was.
                    e.Cancel = result == null || (e.Action == EditRecordSourceAction.Edit && tokenProxy.Equals(result));
                    if (!e.Cancel)
                    {
                        e.NewValues = result.GetSummary();
                        e.NewTitle = result.TokenName;
                        e.NewRecordTag = result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and are not thrown on to the record list.
                Project.BaseProject.ShowErrorMessage(ex, false);
            }
        }

        /// <summary>The same tokens in the same order, by reference.</summary>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            List<FormulaTokenProxy> oldList = oldValue as List<FormulaTokenProxy>;
            List<FormulaTokenProxy> newList = newValue as List<FormulaTokenProxy>;
            // The same list, or two nulls, counts as equal. Otherwise the lists must match item by
            // item by reference, so A, B and B, A differ.
            if (oldList == newList)
                return true;
            if (oldList == null || newList == null || oldList.Count != newList.Count)
                return false;
            for (int i = 0; i < oldList.Count; i++)
            {
                if (oldList[i] != newList[i])
                    return false;
            }
            return true;
        }
    }
}
