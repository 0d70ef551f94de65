/*
 * A dialog that gathers a connection profile and one test value per token for testing a search
 * URL. The constructor fills the grid from the token names, pre-filling values from the dictionary
 * it is given, then attaches the grid handlers and lists the profile names, selecting the first.
 * Each committed value edit is written straight into that same dictionary instance, which callers
 * read back through TokenTestValues. Profile turns the selected name back into its profile object.
 */
namespace Obnevio.Workflow.Activities.WebUrl.SearchUrl.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using Obnevio.Collections;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;

    /// <summary>
    /// Dialog for TestConfiguration for SearchWebUrlActivity.
    /// </summary>
    public class SearchWebUrlTestDialog : AbstractDialogForm
    {
        private WorkflowConnectionProfileCollection profiles;
        private Dictionary<string, string> tokenTestValues;
        /// <summary>
        /// Default topic returned by HelpTopic until a caller assigns another through the setter.
        /// </summary>
        private string helpTopic = "WebAccess Search URLs";

        /// <summary>
        /// Creates a new SearchWebUrlTestDialog instance.
        /// </summary>
        /// <param name="profiles">Profiles of the activity.</param>
        /// <param name="tokens">Tokens of the activity.</param>
        /// <param name="tokenTestValues">Token test values of the activity.</param>
        public SearchWebUrlTestDialog(WorkflowConnectionProfileCollection profiles, IEnumerable<string> tokens, Dictionary<string, string> tokenTestValues)
        {
            InitializeComponent();

            // Must be set before InitializeGrid, which reads this dictionary to pre-fill the value
            // cells.
            this.tokenTestValues = tokenTestValues;

            this.InitializeGrid(tokens);

            this.uxTokens.CellValueChanged += this.HandleTokensValueChanged;
            this.uxTokens.CellEnter += this.HandleTokensCellEnter;

            this.profiles = profiles;
            foreach (WorkflowConnectionProfile profile in this.profiles)
            {
                this.uxProfile.Items.Add(profile.ProfileName);
            }

            // Needs at least one profile, because setting index 0 on an empty combo box throws.
            this.uxProfile.SelectedIndex = 0;
        }

        /// <inheritdoc/>
        public override String HelpTopic
        {
            get
            {
                return this.helpTopic;
            }

            set
            {
                this.helpTopic = value;
            }
        }

        /// <summary>
        /// Gets the selected profile.
        /// </summary>
        public WorkflowConnectionProfile Profile
        {
            get
            {
                // Matches by name, so with duplicate names the first profile in collection order
                // wins, and an unmatched name yields null.
                foreach (WorkflowConnectionProfile prof in this.profiles)
                {
                    if (this.uxProfile.SelectedItem.ToString() == prof.ProfileName)
                    {
                        return prof;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the token test value.
        /// </summary>
        public Dictionary<string, string> TokenTestValues
        {
            get
            {
                return this.tokenTestValues;
            }
        }

        /// <inheritdoc/>
        protected override void OnShown(EventArgs e)
        {
            this.uxProfile.Focus();

            base.OnShown(e);
        }

        /// <summary>
        /// Handles tokens cell entry to begin edit.
        /// </summary>
        /// <param name="sender"> The object which raise the event. </param>
        /// <param name="e"> An EventArgs that contains the event data. </param>
        private void HandleTokensCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Column 1 is the editable test value column (the token column is read-only), and
            // BeginEdit(true) opens it with its text selected so typing replaces it.
            if (e.ColumnIndex == 1)
            {
                this.uxTokens.BeginEdit(true);
            }
        }

        /// <summary>
        /// Handles tokens value change.
        /// </summary>
        /// <param name="sender"> The object which raise the event. </param>
        /// <param name="e"> An EventArgs that contains the event data. </param>
        private void HandleTokensValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips the header row, which reports index -1.
            if (e.RowIndex >= 0 && e.RowIndex < this.uxTokens.Rows.Count)
            {
                var tokenName = this.uxTokens.Rows[e.RowIndex].Cells[0].Value.ToString();
                var testValue = this.uxTokens.Rows[e.RowIndex].Cells[1].Value.ToString();
                // The indexer adds a token seen for the first time and overwrites an existing
                // entry.
                this.tokenTestValues[tokenName] = testValue;

                // After a value is committed, editing moves to the next row's value cell. After
                // the last row, focus goes to OK, the accept button, so Enter closes the dialog.
                // This runs after the grid's own cell change, and a cell the user chose in another
                // row is kept.
                var rowIndex = e.RowIndex;
                this.BeginInvoke(new Action(() =>
                {
                    var current = this.uxTokens.CurrentCell;
                    // Example: the user commits row 2, then clicks row 5; the current cell is in
                    // neither row 2 nor row 3's value cell, so the jump is skipped. If the grid
                    // has already moved to row 3's value cell, the jump still runs.
                    if (current != null && current.RowIndex != rowIndex && !(current.RowIndex == rowIndex + 1 && current.ColumnIndex == 1))
                        return;
                    // With 3 rows, committing row 1 gives 2 > 1, so editing moves to row 2;
                    // committing row 2 gives 2 > 2, which is false, so focus goes to OK.
                    if (this.uxTokens.Rows.Count - 1 > rowIndex)
                    {
                        DataGridViewCell nextCell = this.uxTokens[1, rowIndex + 1];
                        this.uxTokens.CurrentCell = nextCell;
                        this.uxTokens.BeginEdit(true);
                    }
                    else
                    {
                        this.uxOK.Focus();
                    }
                }));
            }
        }

        private void InitializeGrid(IEnumerable<string> tokens)
        {
            this.uxTokens.Rows.Clear();
            // A null or empty token list shows the message and leaves the grid with no rows.
            if (tokens != null && !tokens.IsEmpty())
            {
                this.uxNoTokensMessage.Visible = false;
                foreach (var token in tokens)
                {
                    // Tokens without a stored value start blank, and no dictionary entry is made
                    // until that cell is edited.
                    var testValue = this.tokenTestValues.ContainsKey(token) ? this.tokenTestValues[token] : string.Empty;
                    this.uxTokens.Rows.Add(new object[] { token, testValue });
                }
            }
            else
            {
                this.uxNoTokensMessage.Visible = true;
            }
        }

        #region Windows Form Designer generated code

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout, with text and positions taken from the form's resources. Enter
        /// triggers OK and Escape triggers Cancel through AcceptButton and CancelButton, and the
        /// dialog result comes from each button's DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchWebUrlTestDialog));
            this.uxTokens = new System.Windows.Forms.DataGridView();
            this.uxToken = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTestValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxProfile = new Obnevio.UI.LfWhiteComboBox();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.uxNoTokensMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).BeginInit();
            this.SuspendLayout();
            //
            // uxTokens
            //
            this.uxTokens.AllowUserToAddRows = false;
            resources.ApplyResources(this.uxTokens, "uxTokens");
            this.uxTokens.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxTokens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTokens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxToken,
            this.uxTestValue});
            this.uxTokens.MultiSelect = false;
            this.uxTokens.Name = "uxTokens";
            this.uxTokens.RowHeadersVisible = false;
            this.uxTokens.RowTemplate.DividerHeight = 1;
            this.uxTokens.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTokens.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            //
            // uxToken
            //
            this.uxToken.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.uxToken.DividerWidth = 1;
            resources.ApplyResources(this.uxToken, "uxToken");
            this.uxToken.Name = "uxToken";
            this.uxToken.ReadOnly = true;
            this.uxToken.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // uxTestValue
            //
            this.uxTestValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxTestValue, "uxTestValue");
            this.uxTestValue.Name = "uxTestValue";
            this.uxTestValue.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTestValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // uxProfile
            //
            resources.ApplyResources(this.uxProfile, "uxProfile");
            this.uxProfile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxProfile.FormattingEnabled = true;
            this.uxProfile.Name = "uxProfile";
            //
            // uxHelp
            //
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            //
            // uxCancel
            //
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            //
            // uxOK
            //
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.AutoEllipsis = true;
            this.label1.Name = "label1";
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.AutoEllipsis = true;
            this.label3.Name = "label3";
            //
            // uxNoTokensMessage
            //
            resources.ApplyResources(this.uxNoTokensMessage, "uxNoTokensMessage");
            this.uxNoTokensMessage.Name = "uxNoTokensMessage";
            //
            // SearchWebUrlTestDialog
            //
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxProfile);
            this.Controls.Add(this.uxNoTokensMessage);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.uxTokens);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.HelpButton = this.uxHelp;
            this.Name = "SearchWebUrlTestDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DataGridView uxTokens;
        private LfWhiteComboBox uxProfile;
        private Button uxHelp;
        private Button uxCancel;
        private Button uxOK;
        private Label label1;
        private Label label3;
        private Label uxNoTokensMessage;
        private DataGridViewTextBoxColumn uxToken;
        private DataGridViewTextBoxColumn uxTestValue;
    }
}
