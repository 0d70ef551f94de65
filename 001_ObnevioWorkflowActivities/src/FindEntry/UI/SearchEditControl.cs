/*
 * Edits an AdvancedQuery value in a property panel. Load copies the query's fields into the child
 * controls, and changes to those controls call Save, which builds a new AdvancedQuery only when
 * some field differs and assigns it to Value. Assigning Value raises OnValueChanged, which runs
 * Load again; the inLoad flag makes Save return early so events raised while Load sets controls
 * don't write back half-loaded state. The test link runs the current settings against the
 * repository: it asks for values of any tokens, takes the result size from the owning search
 * activity, opens a connection from the context's connection profile and reports the row count.
 * Height-change and move handlers stack the lower checkboxes, label and combo box vertically, and
 * GetHeight sums that same stack.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio;
    using Obnevio.UI;
    using Obnevio.UI.EditPanel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.ComponentModel;
    using Obnevio.Workflow.Activities.Common;
    using Obnevio.Connection.Lfso;
    using Obnevio.Connection;

    public partial class SearchEditControl : EditPanelControlBase, IHeightDependsOnWidth
    {
        #region ExpectedValueType

        /// <summary>
        /// Load casts Value to this type and Save reads it through it, so the panel must always
        /// hold an AdvancedQuery.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(AdvancedQuery); }
        }

        #endregion

        #region Variables

        /// <summary>
        /// A single progress object is reused by every test search that RunSearch starts.
        /// </summary>
        LFSearchProgress progress = new LFSearchProgress();

        #endregion

        #region Properties

        /// <summary>
        /// Null when there is no context or its instance is not an IActivityProxyEx;
        /// GetResultSetSize casts this result further.
        /// </summary>
        IActivityProxyEx ContextActivity
        {
            get
            {
                if (Context != null && Context.Instance is IActivityProxyEx)
                    return Context.Instance as IActivityProxyEx;

                return null;
            }
        }

        /// <summary>
        /// Null when the context instance carries no connection profile; TestSearch then throws
        /// NoProfileSpecified.
        /// </summary>
        Obnevio.Connection.ConnectionProfile Profile
        {
            get
            {
                if (Context != null && Context.Instance is IConnectionProfile)
                {
                    return (Context.Instance as IConnectionProfile).ConnectionProfile;
                }

                return null;
            }
        }

        /// <summary>
        /// The getter falls back to DefaultRepositoryOption when nothing is selected. The setter
        /// picks the item holding the value; if no item matches, the selection stays as it was. The
        /// constructor fills the items from every enum value.
        /// </summary>
        private AdvancedQuery.CaseAccentSensitivity SelectedCaseAccent
        {
            get
            {
                if (uxCaseSensitivity.SelectedItem is Obnevio.Collections.Display<AdvancedQuery.CaseAccentSensitivity> selectedItem)
                    return selectedItem.Value;
                else
                    return AdvancedQuery.CaseAccentSensitivity.DefaultRepositoryOption;
            }
            set
            {
                foreach (Obnevio.Collections.Display<AdvancedQuery.CaseAccentSensitivity> item in this.uxCaseSensitivity.Items)
                {
                    if (item.Value == value)
                    {
                        this.uxCaseSensitivity.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Replaces Value with a fresh AdvancedQuery rather than changing the old one, and only
        /// when at least one field differs, so unchanged edits don't raise OnValueChanged and a
        /// Load.
        /// </summary>
        public override void Save()
        {
            // Load sets checkboxes and up-downs whose change handlers call Save; without this
            // guard Save would build a query from a mix of loaded and not-yet-loaded controls.
            if (inLoad)
                return;

            AdvancedQuery.CaseAccentSensitivity accentSensitivity = this.SelectedCaseAccent;
            int numberOfLetters = Convert.ToInt32(uxNumberOfLetters.Value);
            int percentage = Convert.ToInt32(uxPercentage.Value);

            AdvancedQuery q = Value as AdvancedQuery;
            // Every field is compared, so toggling only uxExcludePathColumn makes the last test
            // true and a whole new query is built from all controls.
            if (q.ResolveShortcuts != uxResolveShortcut.Checked ||
                !string.Equals(q.Query, uxQuery.Value) ||
                q.FuzzySearch != uxUseFuzzySearch.Checked ||
                q.FuzzySearchNumberOfLetters != numberOfLetters ||
                q.FuzzySearchPercentageOfWord != percentage ||
                q.IncludeVariationsOfRoot != uxIncludeVariations.Checked ||
                q.UsePercentageOfWord != uxUsePercentage.Checked ||
                q.CaseAccentSensitivityType != accentSensitivity
                || q.ExcludePathColumn != uxExcludePathColumn.Checked
                )
            {
                AdvancedQuery args = new AdvancedQuery(uxQuery.Value, uxResolveShortcut.Checked);
                args.CaseAccentSensitivityType = accentSensitivity;
                args.FuzzySearch = uxUseFuzzySearch.Checked;
                args.FuzzySearchNumberOfLetters = numberOfLetters;
                args.FuzzySearchPercentageOfWord = percentage;
                args.UsePercentageOfWord = uxUsePercentage.Checked;
                args.IncludeVariationsOfRoot = uxIncludeVariations.Checked;
                args.ExcludePathColumn = uxExcludePathColumn.Checked;

                Value = args;
            }
        }

        /// <summary>
        /// True only while Load runs; read by Save.
        /// </summary>
        private bool inLoad = false;
        public override void Load()
        {
            // Set before any control changes and cleared in finally, so a failing cast or
            // out-of-range value doesn't leave Save disabled for good.
            inLoad = true;
            try
            {
                AdvancedQuery args = (AdvancedQuery)Value;

                this.SelectedCaseAccent = args.CaseAccentSensitivityType;
                uxUseFuzzySearch.Checked = args.FuzzySearch;
                uxUsePercentage.Checked = args.UsePercentageOfWord;
                // The two radio buttons are set as a pair from one flag: UsePercentageOfWord false
                // means number of letters.
                uxUseNumberOfLetters.Checked = !args.UsePercentageOfWord;
                uxIncludeVariations.Checked = args.IncludeVariationsOfRoot;
                // NumericUpDown throws ArgumentOutOfRangeException outside its range, so stored
                // values must lie in 1 to 99 for percentage and 1 to 9 for letters, as set in the
                // designer.
                uxPercentage.Value = args.FuzzySearchPercentageOfWord;
                uxNumberOfLetters.Value = args.FuzzySearchNumberOfLetters;
                uxQuery.Value = args.Query;
                uxResolveShortcut.Checked = args.ResolveShortcuts;
                uxExcludePathColumn.Checked = args.ExcludePathColumn;
                // Runs after the checkboxes above, because the enabled states it computes depend
                // on them.
                RefreshRadioButtons();
            }
            finally
            {
                inLoad = false;
            }
        }

        /// <summary>
        /// After the base class enters edit mode, places the caret in the query box and gives it
        /// focus.
        /// </summary>
        public override void EditProperty()
        {
            base.EditProperty();

            uxQuery.TextBox.SelectionStart = uxQuery.TextBox.SelectionLength;
            uxQuery.SetSelectionFocus(false);
        }

        /// <summary>
        /// Repeated calls move focus through a cycle: from the query box to the resolve-shortcut
        /// checkbox, from there to the next property, and from anywhere else back to the query box
        /// with all text selected.
        /// </summary>
        public override void EditValue()
        {
            if (uxQuery.ContainsFocus)
            {
                uxResolveShortcut.Select();
                return;
            }

            if (uxResolveShortcut.ContainsFocus)
            {
                SelectNextProperty();
                return;
            }

            uxQuery.TextBox.SelectAll();
            uxQuery.SetSelectionFocus(false);
        }

        /// <summary>
        /// Calculates the height that this control should be when it is is showing properties on a
        /// width at the specified proposed width.
        /// </summary>
        /// <returns> Desired height of this control with specified proposed width. </returns>
        public override int GetHeight(int proposedWidth)
        {
            // Starts from uxResolveShortcut.Top, so everything above it is counted through that
            // offset. Wrapping checkboxes report their height for the proposed width; the label
            // and combo box use their current Height. With Top 120, a 17-pixel checkbox and a
            // 3-pixel margin, the first line gives 140.
            int height = uxResolveShortcut.Top + uxResolveShortcut.GetHeight(proposedWidth) + uxResolveShortcut.Margin.Bottom;
            height += uxIncludeVariations.Margin.Top + uxIncludeVariations.GetHeight(proposedWidth) + uxIncludeVariations.Margin.Bottom;
            height += uxCaseSensitivityLabel.Margin.Top + uxCaseSensitivityLabel.Height + uxCaseSensitivityLabel.Margin.Bottom;
            height += uxCaseSensitivity.Margin.Top + uxCaseSensitivity.Height;
            height += uxExcludePathColumn.Margin.Top + uxExcludePathColumn.Height;

            return height;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // A new context can bring a different activity, so the query's tokens are rebuilt.
            this.RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            // Old tokens are cleared first so none from a previous context remain; new ones are
            // offered only when the instance is an IActivityProxyEx.
            uxQuery.ClearProxyTokens();
            if (Context != null)
                if (Context.Instance is IActivityProxyEx)
                    uxQuery.SetProxyTokens(((IActivityProxyEx)Context.Instance), TokenMetaTypes.None, TokenMetaTypes.OutContextOfCurrentActivity | TokenMetaTypes.OutVariableGlobal);
            // Re-parses the existing text against the token set just installed.
            uxQuery.TextBox.ReparseTokens();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxQuery.ReadOnly = this.ReadOnly;
            uxResolveShortcut.Enabled = !this.ReadOnly;
            uxUseFuzzySearch.Enabled = !this.ReadOnly;
            // The fuzzy radio buttons also need fuzzy search checked, as in RefreshRadioButtons.
            uxUsePercentage.Enabled = !this.ReadOnly && uxUseFuzzySearch.Checked;
            uxUseNumberOfLetters.Enabled = !this.ReadOnly && uxUseFuzzySearch.Checked;
            uxNumberOfLetters.ReadOnly = this.ReadOnly;
            // The up/down buttons also need the number-of-letters radio checked.
            uxNumberOfLetters.UpDownButtons.Enabled = !this.ReadOnly && uxUseNumberOfLetters.Checked;
            uxPercentage.ReadOnly = this.ReadOnly;
            uxIncludeVariations.Enabled = !this.ReadOnly;
            uxCaseSensitivity.Enabled = !this.ReadOnly;
            uxExcludePathColumn.Enabled = !this.ReadOnly;
        }

        /// <summary>
        /// Runs for outside changes and for Save's own assignment, so the controls always show the
        /// value just stored.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        #endregion

        #region Event Handlers

        private void Query_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            Save();
        }

        private void uxResolveShortcut_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Reads the controls directly, not Value, and reports the row count in a message box; a
        /// cancelled token dialog ends it without searching.
        /// </summary>
        private void TestSearch()
        {
            LFSearchOptions options = new LFSearchOptions();
            // Shortcuts are left out of the test whatever uxResolveShortcut says.
            options.IncludeShortcuts = false;
            options.EnableStemming = uxIncludeVariations.Checked;

            if (uxUseFuzzySearch.Checked)
            {
                // With fuzzy on, the letters radio checked and 3 letters, this gives LetterNumber
                // with value 3; with the percentage radio at 25 it gives Percentage with value 25.
                options.FuzzyLevel = uxUseNumberOfLetters.Checked ? LFFuzzyType.LetterNumber : LFFuzzyType.Percentage;
                options.FuzzyValue = uxUseNumberOfLetters.Checked ?
                    Convert.ToInt32(uxNumberOfLetters.Value) : Convert.ToInt32(uxPercentage.Value);
            }
            else
            {
                options.FuzzyLevel = LFFuzzyType.None;
            }

            AdvancedQuery.CaseAccentSensitivity accentSensitivity = this.SelectedCaseAccent;
            // DefaultRepositoryOption matches no case, so ComparisonCollation is then not set by
            // this code.
            switch (accentSensitivity)
            {
                case AdvancedQuery.CaseAccentSensitivity.CaseInsensitiveAccentInsensitive:
                    options.ComparisonCollation = "CI,AI";
                    break;
                case AdvancedQuery.CaseAccentSensitivity.CaseInsensitiveAccentSensitive:
                    options.ComparisonCollation = "CI,AS";
                    break;
                case AdvancedQuery.CaseAccentSensitivity.CaseSensitiveAccentSensitive:
                    options.ComparisonCollation = "CS,AS";
                    break;
            }

            Common.ResultSetSize resultSetSize = GetResultSetSize();
            string commandWithTokens = uxQuery.TextBox.Text;
            List<TokenParserMatch> tokenMatches = TokenParser.RetrieveTokens(uxQuery.TextBox.Text);
            Dictionary<string, string> replacedTokens = null;

            // Tokens in a specified row count join the query's tokens, so one dialog asks for all
            // of them.
            if (resultSetSize.Rows == ResultSetSizeType.Specified && TokenParser.HasTokens(resultSetSize.CountWithTokens))
            {
                tokenMatches.AddRange(TokenParser.RetrieveTokens(resultSetSize.CountWithTokens));
            }

            if (tokenMatches.Count > 0)
            {
                using (ReplaceParametersDialog replacementDialog = new ReplaceParametersDialog(tokenMatches))
                {
                    // Cancelling returns without searching; replacedTokens stays null when there
                    // were no tokens.
                    if (replacementDialog.ShowDialogRtl(this) == DialogResult.OK)
                        replacedTokens = replacementDialog.ValueMapping;
                    else
                        return;
                }
            }

            if (replacedTokens != null)
            {
                foreach (string token in replacedTokens.Keys)
                {
                    // Each token is replaced by plain string replacement, in the order of the
                    // dictionary's keys.
                    commandWithTokens = commandWithTokens.Replace(token, replacedTokens[token]);
                }
            }

            options.Command = commandWithTokens;

            // Auto asks for 1 row and Unlimited for 0; RunSearch treats 0 as no cap.
            switch (resultSetSize.Rows)
            {
                case ResultSetSizeType.Auto:
                    options.ResultCount = 1;
                    break;
                case ResultSetSizeType.Unlimited:
                    options.ResultCount = 0;
                    break;
                case ResultSetSizeType.Specified:
                    {
                        string tokenCount = resultSetSize.CountWithTokens;
                        int parsedVal;

                        if (TokenParser.HasTokens(resultSetSize.CountWithTokens))
                        {
                            // Reaching here with tokens means they were added above and the dialog
                            // returned OK.
                            foreach (string token in replacedTokens.Keys)
                            {
                                tokenCount = tokenCount.Replace(token, replacedTokens[token]);
                            }
                        }

                        // Text that isn't a number or is negative, such as "abc" or "-5", gives 0;
                        // "10" gives 10.
                        options.ResultCount = (int.TryParse(tokenCount, out parsedVal) && parsedVal >= 0) ? parsedVal : 0;
                        break;
                    }
            }
            // Checked only after the token dialog, so the user may enter values before this error;
            // Test_LinkClicked shows it.
            if (this.Profile == null)
            {
                throw WER.NewInvalidOperationException(WFErr.NoProfileSpecified);
            }
            var connInfo = this.Profile.ToConnectionInfo();

            // Errors inside the connection are shown here; an error from opening it reaches
            // Test_LinkClicked, which shows the same dialog.
            using (var connection = LFConnection.OpenConnection(connInfo))
            {
                try
                {
                    LFDatabase database = connection.Repository;
                    using (LFSearchListingParams parameters = database.CreateSearchListingParams())
                    {
                        int resultCount = RunSearch(options, parameters, database);

                        // Exactly one row gets the singular message; any other count, zero
                        // included, gets the plural format.
                        string message = (resultCount == 1) ? Resources.SearchRepository_TestSuccessMessageOne :
                            String.Format(Resources.SearchRepository_TestSuccessMessagePlural, resultCount);

                        RtlMessageBox.Show(this, message, Resources.SearchRepository_SuccessTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    ShortErrorDialog.ShowDialog(ex, this);
                    return;
                }
            }
        }

        /// <summary>
        /// Reports the row count capped at ResultCount when that is positive: cap 10 with 37 rows
        /// gives 10, cap 10 with 4 rows gives 4, cap 0 with 37 rows gives 37.
        /// </summary>
        private int RunSearch(LFSearchOptions searchOptions, LFSearchListingParams parameters, LFDatabase database)
        {
            searchOptions.SetDateFormatToLocalFormat();

            using (LFSearchResultListing listing = database.RunSearchListing(searchOptions, progress, parameters))
            {
                if (searchOptions.ResultCount > 0 && listing.RowCount >= searchOptions.ResultCount)
                    return searchOptions.ResultCount;
                else
                    return listing.RowCount;
            }
        }

        private Common.ResultSetSize GetResultSetSize()
        {
            // Throws when the context activity is missing or is not a SearchActivityProxy;
            // Test_LinkClicked catches this.
            return ((SearchActivityProxy)ContextActivity).ResultSetSize;
        }

        /// <summary>
        /// Catches anything TestSearch throws outside its own connection block and shows it in the
        /// short error dialog.
        /// </summary>
        private void Test_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                TestSearch();
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void UseFuzzySearch_CheckedChanged(object sender, EventArgs e)
        {
            // Enabled states are updated before saving so they match the new fuzzy setting.
            RefreshRadioButtons();

            Save();
        }

        private void RefreshRadioButtons()
        {
            // The radio buttons need fuzzy search and a writable panel; the up-downs below need
            // their radio button and fuzzy search.
            uxUsePercentage.Enabled = uxUseFuzzySearch.Checked && !this.ReadOnly;

            uxUseNumberOfLetters.Enabled = uxUseFuzzySearch.Checked && !this.ReadOnly;

            uxPercentage.Enabled = uxUsePercentage.Checked && uxUseFuzzySearch.Checked;

            uxNumberOfLetters.Enabled = uxUseNumberOfLetters.Checked && uxUseFuzzySearch.Checked;
        }

        /// <summary>
        /// Switching modes raises this event on both radio buttons; saving only for the one now
        /// checked gives one Save per switch.
        /// </summary>
        private void UsePercentage_CheckedChanged(object sender, EventArgs e)
        {
            uxPercentage.Enabled = uxUsePercentage.Checked && uxUseFuzzySearch.Checked;
            if (uxUsePercentage.Checked)
            {
                Save();
            }
        }

        private void UseNumberOfLetters_CheckedChanged(object sender, EventArgs e)
        {
            uxNumberOfLetters.Enabled = uxUseNumberOfLetters.Checked && uxUseFuzzySearch.Checked;
            if (uxUseNumberOfLetters.Checked)
            {
                Save();
            }
        }

        private void IncludeVariations_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void CaseSensitivity_SelectedIndexChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void Percentage_ValueChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void NumberOfLetters_ValueChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void uxExcludePathColumn_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// When the resolve-shortcut checkbox rewraps, every control below it is restacked from its
        /// new bottom, then the whole control is resized to GetHeight.
        /// </summary>
        private void ResolveShortcut_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            uxIncludeVariations.Top = uxResolveShortcut.Bottom + uxResolveShortcut.Margin.Bottom + uxIncludeVariations.Margin.Top;
            uxCaseSensitivityLabel.Top = uxIncludeVariations.Top + uxIncludeVariations.GetHeight(this.Width) + uxIncludeVariations.Margin.Bottom + uxCaseSensitivityLabel.Margin.Top;
            uxCaseSensitivity.Top = uxCaseSensitivityLabel.Bottom + uxCaseSensitivityLabel.Margin.Bottom + uxCaseSensitivity.Margin.Top;
            uxExcludePathColumn.Top = uxCaseSensitivity.Bottom + uxCaseSensitivity.Margin.Bottom + uxExcludePathColumn.Margin.Top;
            this.Height = this.GetHeight(this.Width);
        }

        /// <summary>
        /// Same as above, starting below the include-variations checkbox.
        /// </summary>
        private void IncludeVariations_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            uxCaseSensitivityLabel.Top = uxIncludeVariations.Bottom + uxIncludeVariations.Margin.Bottom + uxCaseSensitivityLabel.Margin.Top;
            uxCaseSensitivity.Top = uxCaseSensitivityLabel.Bottom + uxCaseSensitivityLabel.Margin.Bottom + uxCaseSensitivity.Margin.Top;
            uxExcludePathColumn.Top = uxCaseSensitivity.Bottom + uxCaseSensitivity.Margin.Bottom + uxExcludePathColumn.Margin.Top;
            this.Height = this.GetHeight(this.Width);
        }

        /// <summary>
        /// This and the other Move handlers put each control back at the Top computed from the
        /// control above, so other moves are undone.
        /// </summary>
        private void uxIncludeVariations_Move(object sender, EventArgs e)
        {
            uxIncludeVariations.Top = uxResolveShortcut.Bottom + uxResolveShortcut.Margin.Bottom + uxIncludeVariations.Margin.Top;
        }

        private void uxCaseSensitivityLabel_Resize(object sender, EventArgs e)
        {
            // This and the handler below keep the label and combo box as wide as the whole
            // control.
            uxCaseSensitivityLabel.Width = this.Width;
        }

        private void uxCaseSensitivity_Resize(object sender, EventArgs e)
        {
            uxCaseSensitivity.Width = this.Width;
        }

        private void uxCaseSensitivityLabel_Move(object sender, EventArgs e)
        {
            uxCaseSensitivityLabel.Top = uxIncludeVariations.Top + uxIncludeVariations.GetHeight(this.Width) + uxIncludeVariations.Margin.Bottom + uxCaseSensitivityLabel.Margin.Top;
        }

        private void uxCaseSensitivity_Move(object sender, EventArgs e)
        {
            uxCaseSensitivity.Top = uxCaseSensitivityLabel.Bottom + uxCaseSensitivityLabel.Margin.Bottom + uxCaseSensitivity.Margin.Top;
        }

        private void uxExcludePathColumn_Move(object sender, EventArgs e)
        {
            uxExcludePathColumn.Top = uxCaseSensitivity.Bottom + uxCaseSensitivity.Margin.Bottom + uxExcludePathColumn.Margin.Top;
        }

        #endregion

        #region Constructor

        public SearchEditControl()
        {
            InitializeComponent();

            // These handlers are attached here rather than in the designer file.
            this.uxQuery.ValueChanged += new EventHandler<ChangedEventArgs<string>>(Query_ValueChanged);
            this.uxResolveShortcut.HeightChanged += new EventHandler<ChangedEventArgs<int>>(ResolveShortcut_HeightChanged);
            this.uxIncludeVariations.HeightChanged += new EventHandler<ChangedEventArgs<int>>(IncludeVariations_HeightChanged);

            // Overrides the designer's value of 0.
            this.uxFuzzySearchContainer.MinimumControlWidth = 50;
            // Fills the combo box with every enum value under its display name before any Load, so
            // the SelectedCaseAccent setter has items to match.
            foreach (AdvancedQuery.CaseAccentSensitivity value in Enum.GetValues(typeof(AdvancedQuery.CaseAccentSensitivity)))
            {
                this.uxCaseSensitivity.Items.Add(new Obnevio.Collections.Display<AdvancedQuery.CaseAccentSensitivity>(value, Obnevio.AttributeHelper.GetEnumDisplayName(value)));
            }
        }
        #endregion
    }
}
