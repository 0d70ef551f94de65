/*
 * Shows a list of PatternMatchingInformation entries as reorderable records, each record keeping
 * the entry itself as its tag and four display strings (input, regular expression, case mode,
 * match type) as its columns. LoadInternal turns the bound Value into records, SaveInternal builds
 * a new list from the record tags, and OnEditRecord opens PatternMatchingDialog to add, copy or
 * edit one entry. The base PreventLoad flag stops LoadInternal from re-entering, and RefreshValue
 * lifts it briefly so a reload still runs. AreValuesEqual compares lists by element identity,
 * since an accepted edit supplies a newly built entry as the record tag.
 */
namespace Obnevio.Workflow.Activities.PatternMatching.UI
{
    using Obnevio.Collections;
    using Obnevio.Project;
    using Obnevio.UI;
    using Obnevio.UI.EditPanel;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the list of pattern matching tokens as records.
    /// </summary>
    public partial class PatternMatchingEditControl : EditRecordControl
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PatternMatchingEditControl"/>.
        /// </summary>
        public PatternMatchingEditControl()
        {
            InitializeComponent();
            base.RecordList.AllowReordering = true;
            base.RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
            base.RecordList.DefaultTitle = Resources.CreateToken_TokenTitle;
            // The four defaults line up with the four Subjects columns: empty input, empty
            // expression, case matching on, and FirstMatch.
            base.RecordList.DefaultValues = new object[] { string.Empty, string.Empty, true, PatternMatchingMatchType.FirstMatch };
            base.RecordList.Subjects = new string[] { Resources.PatternMatching_Input, Resources.PatternMatching_RegEx, Resources.PatternMatching_MatchCase, Resources.PatternMatching_MatchType };
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(List<PatternMatchingInformation>); }
        }

        protected override void LoadInternal()
        {
            if (!base.PreventLoad)
            {
                // Held true while the records are rebuilt, so any nested call to LoadInternal
                // returns at once instead of rebuilding again.
                base.PreventLoad = true;
                // When Value is null or not this list type, the records are still cleared and the
                // control is left empty.
                List<PatternMatchingInformation> tokens = this.Value as List<PatternMatchingInformation>;
                base.RecordList.ClearRecords(false);
                if (tokens != null)
                {
                    List<Pair<string, object[]>> records = new List<Pair<string, object[]>>();
                    foreach (PatternMatchingInformation token in tokens)
                    {
                        string title = token.TokenName;
                        if (string.IsNullOrEmpty(title))
                        {
                            // An entry with no name gets a unique title derived from the default
                            // title, so no record is shown untitled.
                            title = GetUniqueTitle(Resources.CreateToken_TokenTitle);
                        }
                        object[] values = GetValuesAsStrings(token);
                        records.Add(new Pair<string, object[]>(title, values));
                    }
                    // Titles with column values and the entries themselves are passed as parallel
                    // arrays in the same order, so record i is tagged with tokens[i].
                    base.RecordList.AddRecordRange(records.ToArray(), tokens.ToArray());
                }
                base.PreventLoad = false;
            }
        }

        protected override void SaveInternal()
        {
            List<PatternMatchingInformation> tokens = new List<PatternMatchingInformation>();
            foreach (RecordList.Record record in base.RecordList.Records)
            {
                // Each tag is saved as is, in the order the record list returns the records, so
                // reordering records changes the order of the saved list.
                tokens.Add((PatternMatchingInformation)record.Tag);
            }
            this.Value = tokens;
        }

        public override void RefreshValue()
        {
            // The flag is saved and restored so a refresh made during a load forces a reload
            // without leaving the guard off afterwards.
            bool preventLoad = base.PreventLoad;
            base.PreventLoad = false;
            LoadInternal();
            base.PreventLoad = preventLoad;
        }

        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            try
            {
                // All current entries are gathered to be passed to the dialog alongside the entry
                // being edited.
                List<PatternMatchingInformation> existingTokens = new List<PatternMatchingInformation>();
                PatternMatchingInformation token;
                foreach (RecordList.Record record in base.RecordList.Records)
                {
                    existingTokens.Add((PatternMatchingInformation)record.Tag);
                }

                if (e.Action == RecordList.EditRecordSourceAction.Add)
                {
                    token = new PatternMatchingInformation();
                    token.TokenName = e.Title;
                }
                else if (e.Action == RecordList.EditRecordSourceAction.Copy)
                {
                    PatternMatchingInformation source = (PatternMatchingInformation)e.RecordTag;
                    token = source.Clone();
                    token.TokenName = e.Title;
                    // A copy gets a fresh TokenId so it does not share the id of its source entry.
                    token.TokenId = Guid.NewGuid();
                }
                else
                {
                    token = (PatternMatchingInformation)e.RecordTag;
                }

                using (PatternMatchingDialog dialog = new PatternMatchingDialog((IActivityProxyEx)this.Context.Instance, token, existingTokens))
                {
                    dialog.Text = e.Action != RecordList.EditRecordSourceAction.Edit
                        ? Resources.PatternMatching_CreatingItem
                        : string.Format("{0} \"{1}\"", CommonWorkflowStrings.Edit, token.TokenName);
                    dialog.ReadOnly = this.ReadOnly;
                    DialogResult result = WindowsFormsExtensions.ShowDialogRtl(dialog, this);
                    if (result == DialogResult.OK)
                    {
                        // The result is a new object built from the dialog fields, reusing the
                        // TokenId of the entry that was opened.
                        PatternMatchingInformation newToken = new PatternMatchingInformation(dialog.TokenName, dialog.TokenValue, dialog.RegularExpression, dialog.MatchCase, dialog.MatchType, token.TokenId, dialog.AllowTokensInPattern);
                        // When Equals reports that an edit changed nothing, the event is cancelled
                        // and the record keeps its old tag.
                        if (e.Action == RecordList.EditRecordSourceAction.Edit && token.Equals(newToken))
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            e.NewValues = GetValuesAsStrings(newToken);
                            e.NewTitle = newToken.TokenName;
                            e.NewRecordTag = newToken;
                            e.Cancel = false;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user and swallowed; e.Cancel keeps whatever value it
                // had before the exception.
                BaseProject.ShowErrorMessage(ex, false);
            }
        }

        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            List<PatternMatchingInformation> oldList = oldValue as List<PatternMatchingInformation>;
            List<PatternMatchingInformation> newList = newValue as List<PatternMatchingInformation>;
            // Same reference counts as equal; this includes both values being null or both failing
            // the cast to the list type.
            if (ReferenceEquals(oldList, newList))
            {
                return true;
            }
            if (oldList == null || newList == null)
            {
                return false;
            }
            if (oldList.Count != newList.Count)
            {
                return false;
            }
            for (int i = 0; i < oldList.Count; i++)
            {
                // Entries are compared by identity, not Equals, so two lists holding equal but
                // separately built entries are reported as different.
                if (!ReferenceEquals(oldList[i], newList[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private object[] GetValuesAsStrings(PatternMatchingInformation token)
        {
            string matchType;
            // AllMatches and AllMatchesMV get their own labels; FirstMatch and any other value
            // fall back to the one-match label.
            if (token.MatchType == PatternMatchingMatchType.AllMatches)
            {
                matchType = Resources.PatternMatching_AllMatches;
            }
            else if (token.MatchType == PatternMatchingMatchType.AllMatchesMV)
            {
                matchType = Resources.PatternMatching_AllMatchesMV;
            }
            else
            {
                matchType = Resources.PatternMatching_OneMatch;
            }
            string matchCase = token.MatchCase ? Resources.PatternMatching_CaseSensitive : Resources.PatternMatching_IgnoreCase;
            return new object[] { token.InputData, token.RegExp, matchCase, matchType };
        }
    }
}
