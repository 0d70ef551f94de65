/*
 * Two dialogs for criteria. AddCriteriaDialog offers a column list and a token-aware value box.
 * When closed with OK, it writes the choice into the criterion it was given, or into a new one,
 * and exposes the result as EditedCriterion. CustomQueryEditor is loaded through SetTokens and
 * SetCriteria, and the caller reads CustomQuery and CustomParameters after it closes. Both dialogs
 * pass their text box's request for the token dialog on through their own ShowTokenDialog event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using Obnevio.Workflow.UI;

namespace Obnevio.Project.Data.UI
{
    /// <summary>
    /// Makes a criterion (a column of the table and its value) or edits one: the column is picked
    /// from the table's columns, the value typed with tokens. OK with a column picked keeps it
    /// (EditedCriterion; an edited criterion is changed in place).
    /// </summary>
    public class AddCriteriaDialog : AbstractDialogForm
    {
        /// <summary>
        /// Hidden until InstructionText receives non-empty text.
        /// </summary>
        private readonly Label instruction = new Label { Dock = DockStyle.Top, AutoSize = true, Visible = false };
        private readonly ComboBox column = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TokenTextboxWithMenu value = new TokenTextboxWithMenu { Dock = DockStyle.Top };
        /// <summary>
        /// Null when making a new criterion; otherwise the criterion that OK changes in place.
        /// </summary>
        private readonly Criterion criterion;

        /// <summary>A dialog making a new criterion on one of the columns.</summary>
        public AddCriteriaDialog(string caption, string instructionText, ColumnCollection columns, List<TokenListMenuItem> columnTokens, List<TokenListMenuItem> valueTokens)
            : this(caption, instructionText, columns, null, columnTokens, valueTokens)
        {
        }

        /// <summary>A dialog editing the criterion.</summary>
        public AddCriteriaDialog(string caption, string instructionText, Criterion criterion, List<TokenListMenuItem> columnTokens, List<TokenListMenuItem> valueTokens)
            : this(caption, instructionText, new ColumnCollection(criterion.Column == null ? new Column[0] : new[] { criterion.Column }), criterion, columnTokens, valueTokens)
        {
        }

        /// <summary>
        /// When editing, the column list holds only the criterion's own column, so the column
        /// cannot be switched. A criterion without a column leaves the list empty and OK disabled.
        /// </summary>
        private AddCriteriaDialog(string caption, string instructionText, ColumnCollection columns, Criterion criterion, List<TokenListMenuItem> columnTokens, List<TokenListMenuItem> valueTokens)
        {
            this.criterion = criterion;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // Docked controls are laid out from the end of the collection. The instruction
            // therefore sits topmost, then the column list, then the value box, with the buttons
            // along the bottom.
            this.Controls.AddRange(new Control[] { buttons, this.value, this.column, this.instruction });
            this.Padding = new Padding(8);
            this.ClientSize = new Size(360, 130);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.column.Items.AddRange(columns.ToArray());
            // The first column is preselected; with no columns, nothing is selected.
            this.column.SelectedIndex = this.column.Items.Count > 0 ? 0 : -1;
            this.column.SelectedIndexChanged += (s, e) => ok.Enabled = this.column.SelectedItem != null;
            // SelectedIndex was set before the handler was attached, so OK's starting state has to
            // be set here.
            ok.Enabled = this.column.SelectedItem != null;
            // Null token lists count as empty. Union keeps the column tokens first and drops
            // duplicates by the items' own equality. The one resulting list serves as both Tokens
            // and AllTokens.
            List<TokenListMenuItem> tokens = (columnTokens ?? new List<TokenListMenuItem>()).Union(valueTokens ?? new List<TokenListMenuItem>()).ToList();
            this.value.Tokens = this.value.AllTokens = tokens.AsReadOnly();
            // With no subscriber, the request is dropped.
            this.value.ShowTokenDialogEvent += (s, e) => this.ShowTokenDialog?.Invoke(s, e);
            if (criterion != null)
                this.value.Value = criterion.Value;
            if (caption != null)
                this.Text = caption;
            if (instructionText != null)
                this.InstructionText = instructionText;
        }

        /// <summary>Raised (by the value box) when the token dialog is asked for.</summary>
        public event HandledEventHandler ShowTokenDialog;

        public string InstructionText
        {
            get { return this.instruction.Text; }
            set
            {
                this.instruction.Text = value;
                // Empty text hides the label, so it takes no space at the top.
                this.instruction.Visible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>The criterion made or edited; null until OK.</summary>
        public Criterion EditedCriterion { get; private set; }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Only OK stores a result. Cancel leaves EditedCriterion null and the given criterion
            // unchanged.
            if (this.DialogResult == DialogResult.OK)
            {
                // When editing, the original object is changed, so any other reference to it sees
                // the new column and value.
                Criterion edited = this.criterion ?? new Criterion();
                edited.Column = (Column)this.column.SelectedItem;
                edited.Value = this.value.Value;
                this.EditedCriterion = edited;
            }
            base.OnFormClosed(e);
        }
    }

    /// <summary>
    /// Edits a custom query: its text (typed with tokens) and its parameters (name and value, the
    /// names as the query gives them). OK keeps them (CustomQuery, CustomParameters).
    /// </summary>
    public class CustomQueryEditor : AbstractDialogForm
    {
        private readonly TokenTextboxWithMenu query = new TokenTextboxWithMenu { Dock = DockStyle.Fill, MultilineCount = 8 };
        /// <summary>
        /// The grid's empty last row lets the user add parameters.
        /// </summary>
        private readonly DataGridView parameters = new DataGridView { Dock = DockStyle.Bottom, Height = 120, AllowUserToAddRows = true };
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };

        public CustomQueryEditor()
        {
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, this.ok });
            this.parameters.Columns.Add("Name", "Name");
            this.parameters.Columns.Add("Value", "Value");
            // Docking starts from the end of the collection. The buttons take the bottom, the
            // parameter grid sits above them, and the query fills the rest.
            this.Controls.AddRange(new Control[] { this.query, this.parameters, buttons });
            this.Padding = new Padding(8);
            this.ClientSize = new Size(480, 340);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            // With no accept button, pressing Enter does not close the dialog as OK.
            this.AcceptButton = null;
            this.CancelButton = cancel;
            this.query.ShowTokenDialogEvent += (s, e) => this.ShowTokenDialog?.Invoke(s, e);
        }

        /// <summary>Raised (by the query box) when the token dialog is asked for.</summary>
        public event HandledEventHandler ShowTokenDialog;

        public bool ShowTokenDialogItem
        {
            get { return this.query.ShowTokenDialogItem; }
            set { this.query.ShowTokenDialogItem = value; }
        }

        public void SetTokens(List<TokenListMenuItem> tokens, List<TokenListMenuItem> allTokens)
        {
            // AsReadOnly wraps the lists rather than copying them, so later changes to them show
            // through. A null list throws.
            this.query.Tokens = tokens.AsReadOnly();
            this.query.AllTokens = allTokens.AsReadOnly();
        }

        public void SetCriteria(Criteria criteria)
        {
            this.query.Value = criteria.CustomCriteriaQuery;
            // Existing rows are cleared first, and null parameters are treated as none.
            this.parameters.Rows.Clear();
            foreach (InputParameter parameter in criteria.CustomCriteriaParameters ?? new InputParameterCollection())
                this.parameters.Rows.Add(parameter.Name, parameter.Value);
        }

        public string CustomQuery
        {
            get { return this.query.Value; }
        }

        /// <summary>The parameters of the rows that have a name or a value.</summary>
        public InputParameterCollection CustomParameters
        {
            get
            {
                InputParameterCollection result = new InputParameterCollection();
                // The placeholder row for adding is skipped. Empty cells come through
                // Convert.ToString as empty strings.
                foreach (DataGridViewRow row in this.parameters.Rows)
                    if (!row.IsNewRow)
                        result.Add(new InputParameter { Name = Convert.ToString(row.Cells[0].Value), Value = Convert.ToString(row.Cells[1].Value) });
                return result;
            }
        }

        /// <summary>
        /// Read-only mode locks the query and grid, stops new rows and disables OK, which leaves
        /// Cancel to close the dialog.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            this.query.ReadOnly = this.ReadOnly;
            this.parameters.ReadOnly = this.ReadOnly;
            this.parameters.AllowUserToAddRows = !this.ReadOnly;
            this.ok.Enabled = !this.ReadOnly;
        }
    }
}
