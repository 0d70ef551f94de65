/*
 * Asks the user for a value for each key of a caller-supplied dictionary and writes each committed
 * grid value straight back into that same dictionary. The grid lists each key in a read-only first
 * column, with an empty value cell beside it. Entering a value cell starts editing, and committing
 * a value moves editing to the next row or to OK. Help opens from F1 or from the Help button
 * through the shared help provider.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Scripting.UI
{
    [Obnevio.ComponentModel.HelpTopic("Token Request")]
    public class TokenRequestDialog : Form
    {
        /// <summary>
        /// The caller's dictionary, updated in place: its keys come from the grid's first column,
        /// and each value becomes a string or null.
        /// </summary>
        Dictionary<string, object> tokens;

        /// <summary>
        /// Topic passed to the help provider for both F1 and the Help button.
        /// </summary>
        string helpTopic = "Running a Script";
        
        public TokenRequestDialog(Dictionary<string, object> tokens)
        {
            this.InitializeComponent();
            this.tokens = tokens;
            foreach (string token in this.tokens.Keys)
            {
                // Value cells start empty, whatever values the dictionary already holds.
                uxTokens.Rows.Add(token, string.Empty);
            }
            this.uxTokens.CellValueChanged += new DataGridViewCellEventHandler(this.HandleParameterValueChanged);
            this.uxTokens.CellEnter += new DataGridViewCellEventHandler(this.HandleParametersCellEnter);
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            this.uxTokens.Focus();
            // Selects the first value cell, and the CellEnter handler then starts editing it; this
            // expects at least one row.
            this.uxTokens.CurrentCell = this.uxTokens[1, 0];
        }
        private void HandleParameterValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Column 1 holds the typed value and column 0 the key, so an empty cell is stored as
            // null and any other value is stored as its string.
            object value = this.uxTokens[1, e.RowIndex].Value;
            this.tokens[this.uxTokens[0, e.RowIndex].Value.ToString()] = value != null ? value.ToString() : null;
            // After a value is committed, editing moves to the next row so tokens can be typed in
            // sequence. After the last row, focus moves to OK so Enter accepts. This runs after
            // the grid's own cell change, and a cell the user chose in another row is kept.
            int rowIndex = e.RowIndex;
            this.BeginInvoke((MethodInvoker)delegate
            {
                DataGridViewCell current = this.uxTokens.CurrentCell;
                // Example: after committing row 2, a current cell in row 2, or in row 3's value
                // cell, lets the move go ahead, while a cell the user picked in row 5 returns
                // early.
                if (current != null && current.RowIndex != rowIndex && !(current.RowIndex == rowIndex + 1 && current.ColumnIndex == 1))
                    return;
                // A next row exists when Count - 1 > rowIndex: with 3 rows, rows 0 and 1 move
                // down, and row 2 moves focus to OK.
                if (this.uxTokens.Rows.Count - 1 > rowIndex)
                {
                    this.uxTokens.CurrentCell = uxTokens[1, rowIndex + 1];
                    this.uxTokens.BeginEdit(true);
                }
                else
                {
                    this.uxOK.Focus();
                }
            });
        }
        private void HandleParametersCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Only the value column is edited, because the key column is read-only.
            if (e.ColumnIndex == 1)
            {
                this.uxTokens.BeginEdit(true);
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Prevents forms from opening additional help pages when F1 is pressed.
            hevent.Handled = true;

            // F1 reaches the help provider with the keyboard-shortcut source.
            this.ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClick(object sender, System.EventArgs e)
        {
            // The Help button reaches the help provider with the button source.
            this.ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            // The fromButton flag chooses which event source is reported to the provider.
            Obnevio.Project.LfHelpProvider.ShowHelp(
                this,
                HelpNavigator.Topic,
                this.helpTopic,
                true,
                fromButton ? Project.HelpEventSource.HelpButton : Project.HelpEventSource.KeyboardShortcut,
                null);
        }

        /// <summary>
        ///  Cleans up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unregistering runs on every Dispose call, whether or not disposing is true.
            Obnevio.Project.LfHelpProvider.UnregisterControl(this);
            if (disposing && this.components != null) { this.components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TokenRequestDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxTokens = new System.Windows.Forms.DataGridView();
            this.uxParameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).BeginInit();
            this.SuspendLayout();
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
            // uxTokens
            // 
            this.uxTokens.AllowUserToAddRows = false;
            resources.ApplyResources(this.uxTokens, "uxTokens");
            this.uxTokens.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxTokens.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxTokens.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxParameter,
            this.uxValue});
            this.uxTokens.MultiSelect = false;
            this.uxTokens.Name = "uxTokens";
            this.uxTokens.RowHeadersVisible = false;
            this.uxTokens.RowTemplate.DividerHeight = 1;
            this.uxTokens.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTokens.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            // 
            // uxParameter
            // 
            this.uxParameter.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.uxParameter.DividerWidth = 1;
            resources.ApplyResources(this.uxParameter, "uxParameter");
            this.uxParameter.Name = "uxParameter";
            this.uxParameter.ReadOnly = true;
            this.uxParameter.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelpClick);
            // 
            // TokenRequestDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxTokens);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TokenRequestDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.uxTokens)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Button uxCancel;
        private Button uxOK;
        private DataGridView uxTokens;
        private DataGridViewTextBoxColumn uxParameter;
        private DataGridViewTextBoxColumn uxValue;
        private Button uxHelp;
    }
}
