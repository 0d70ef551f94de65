/*
 * Modal form for choosing a connection profile, an entry ID and test values for a list of tokens.
 * The constructor lists profiles by ProfileName, selects the first, and fills a two-column grid
 * with each token and its value from the caller's dictionary. Edits in the value column are
 * written straight back into that same dictionary, which TokenTestValues returns. Profile maps the
 * selected name back to a profile. After each edit the grid moves on to the next row's value cell,
 * or focuses OK after the last row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.WebUrl.UI
{
    public partial class WebUrlTestDialog : Form
    {
        public WebUrlTestDialog(WorkflowConnectionProfileCollection profiles, IEnumerable<string> tokens, Dictionary<string, string> tokenTestValues)
        {
            InitializeComponent();
            this.profiles = profiles;
            foreach (var profile in profiles)
            {
                uxProfile.Items.Add(profile.ProfileName);
            }
            uxProfile.SelectedIndex = 0;
            HelpTopic = null;
            // The dictionary is kept by reference, so grid edits change the caller's instance; it
            // must be set before InitializeGrid, which reads it.
            this.tokenTestValues = tokenTestValues;
            InitializeGrid(tokens);
            // Handlers are attached only after the grid is filled, so loading the rows cannot run
            // HandleTokensValueChanged.
            uxTokens.CellValueChanged += new DataGridViewCellEventHandler(HandleTokensValueChanged);
            uxTokens.CellEnter += new DataGridViewCellEventHandler(HandleTokensCellEnter);
        }

        /// <summary>
        /// Gets or sets the help topic for this dialog.
        /// </summary>
        public string HelpTopic { get; set; }

        public WorkflowConnectionProfile Profile
        {
            get
            {
                // Profiles are matched by ProfileName, so with duplicate names the first match
                // wins; null is returned when no name matches.
                foreach (var profile in profiles)
                    if (uxProfile.SelectedItem.ToString() == profile.ProfileName)
                        return profile;
                return null;
            }
        }

        public int EntryID
        {
            // The designer limits uxEntryID to 1 through Int32.MaxValue, so the cast to int cannot
            // overflow; the setter throws ArgumentOutOfRangeException outside that range.
            get { return (int)uxEntryID.Value; }
            set { uxEntryID.Value = value; }
        }

        #region Protected Methods

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The event is marked handled before the base call; F1 help is reported with HelpKey
            // as its source, while the button passes HelpButton.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        #endregion

        #region Private Methods

        private void uxHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, HelpTopic, showErrorMessage: true, helpEventSource: fromButton ? Obnevio.Project.HelpEventSource.HelpButton : Obnevio.Project.HelpEventSource.HelpKey);
        }

        private void uxEntryID_ValueChanged(object sender, EventArgs e)
        {
            uxOK.Enabled = uxEntryID.Value > 0;
        }

        public Dictionary<string, string> TokenTestValues
        {
            get { return tokenTestValues; }
        }

        #endregion

        #region Overridden Methods

        protected override void OnShown(EventArgs e)
        {
            uxProfile.Focus();
            base.OnShown(e);
        }

        #endregion

        #region Private Methods

        private void HandleTokensCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering the value column (index 1) starts editing at once with the cell's text
            // selected.
            if (e.ColumnIndex == 1)
                uxTokens.BeginEdit(true);
        }

        private void HandleTokensValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < uxTokens.Rows.Count)
            {
                var token = uxTokens.Rows[e.RowIndex].Cells[0].Value.ToString();
                var value = uxTokens.Rows[e.RowIndex].Cells[1].Value.ToString();
                // The indexer adds or overwrites the token's entry in the shared dictionary.
                tokenTestValues[token] = value;

                var rowIndex = e.RowIndex;
                // Moving to the next cell is deferred with BeginInvoke so it runs after the grid
                // finishes handling the current value change.
                BeginInvoke(new Action(() =>
                {
                    var current = uxTokens.CurrentCell;
                    // The move goes ahead only when there is no current cell, or it is still on
                    // the edited row, or it is already on the next row's value cell. Example:
                    // after editing row 2, clicking a cell in row 5 leaves the focus there.
                    if (current != null && current.RowIndex != rowIndex && !(current.RowIndex == rowIndex + 1 && current.ColumnIndex == 1))
                        return;
                    // A next row exists when Rows.Count - 1 exceeds rowIndex. With 3 rows, editing
                    // row 1 moves to row 2's value cell, and editing row 2 focuses OK.
                    if (uxTokens.Rows.Count - 1 > rowIndex)
                    {
                        uxTokens.CurrentCell = uxTokens[1, rowIndex + 1];
                        uxTokens.BeginEdit(true);
                    }
                    else
                        uxOK.Focus();
                }));
            }
        }

        private void InitializeGrid(IEnumerable<string> tokens)
        {
            this.uxTokens.Rows.Clear();
            // When tokens is null or empty, the grid stays empty and only the no-tokens message
            // shows.
            if (tokens != null && !tokens.IsEmpty())
            {
                uxNoTokensMessage.Visible = false;
                foreach (var token in tokens)
                {
                    // Tokens without a saved test value start blank; the dictionary gains an entry
                    // only when a cell value changes.
                    var tokenValue = tokenTestValues.ContainsKey(token) ? tokenTestValues[token] : string.Empty;
                    this.uxTokens.Rows.Add(new[] { token, tokenValue });
                }
            }
            else
            {
                uxNoTokensMessage.Visible = true;
            }
        }
        #endregion

        private WorkflowConnectionProfileCollection profiles;
        private Dictionary<string, string> tokenTestValues;
    }
}
