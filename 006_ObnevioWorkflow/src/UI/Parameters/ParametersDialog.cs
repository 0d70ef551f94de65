/*
 * Loads parameters into a four-column grid through the Parameters setter and builds them back from
 * the rows through the getter. Each loaded row's Tag holds a WorkflowParameter that carries what
 * the grid does not show, such as token tags and source names. The getter works on a Clone() of
 * that Tag, not on the Tag itself. The check box takes its state from a ParameterCollection when
 * one is set. Read-only mode turns off all editing in OnReadOnlyChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.Parameters
{
    /// <summary>
    /// Edits the parameters of a workflow, one row each: the token name, whether starters pass it
    /// in, get it out or both, whether it holds several values, and its default values (separated
    /// by ';'). A parameter renamed keeps its old name among its source names.
    /// </summary>
    public class ParametersDialog : AbstractDialogForm
    {
        private readonly System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true };
        private readonly CheckBox viaTokens = new CheckBox { Dock = DockStyle.Top, Text = "Set output values through tokens" };

        public ParametersDialog()
        {
            this.ClientSize = new Size(600, 360);
            // The getter and setter address cells by position: 0 is the name, 1 the style, 2
            // multivalued and 3 the default values, so this column order must stay.
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Name", Width = 160 });
            // ValueType lets the style cell hold the ParameterStyle value itself, which the
            // getter's "is ParameterStyle" test relies on.
            this.grid.Columns.Add(new DataGridViewComboBoxColumn { HeaderText = "Style", DataSource = new[] { ParameterStyle.In, ParameterStyle.Out, ParameterStyle.InOut }, ValueType = typeof(ParameterStyle) });
            this.grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Multivalued" });
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Default value", Width = 200 });
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.CancelButton = cancel;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.viaTokens);
            this.Controls.Add(buttons);
        }

        /// <summary>The workflow whose parameters are edited.</summary>
        public IParameterizedWorkflow ContextActivity { get; set; }

        public bool SetOutputValuesViaTokens
        {
            get { return this.viaTokens.Checked; }
            set { this.viaTokens.Checked = value; }
        }

        /// <summary>The parameters as the rows give them (rows without a name are left out).</summary>
        public IEnumerable<IWorkflowParameter> Parameters
        {
            get
            {
                var parameters = new List<IWorkflowParameter>();
                foreach (DataGridViewRow row in this.grid.Rows)
                {
                    string name = row.Cells[0].Value as string;
                    // Skips the grid's empty add-row at the bottom and any row whose name is blank
                    // or whitespace.
                    if (row.IsNewRow || string.IsNullOrWhiteSpace(name))
                        continue;
                    // Rows loaded by the setter have a Tag. Rows the user added have none and get
                    // a new WorkflowParameter, whose null TokenName means no rename is recorded.
                    WorkflowParameter parameter = row.Tag as WorkflowParameter != null ? (WorkflowParameter)((WorkflowParameter)row.Tag).Clone() : new WorkflowParameter();
                    // Example: a Tag with TokenName "Amount" and a name cell of "Total" appends
                    // "Amount" to SourceNames and then sets TokenName to "Total". Each later read
                    // of the same row starts again from the Tag, so the old name is appended only
                    // once per read.
                    if (parameter.TokenName != null && parameter.TokenName != name)
                        parameter.SourceNames = parameter.SourceNames.Concat(new[] { parameter.TokenName }).ToArray();
                    parameter.TokenName = name;
                    // An empty style cell falls back to In.
                    parameter.Style = row.Cells[1].Value is ParameterStyle ? (ParameterStyle)row.Cells[1].Value : ParameterStyle.In;
                    // Only a boxed true counts; a null or DBNull cell gives false.
                    parameter.IsMultivalued = true.Equals(row.Cells[2].Value);
                    // Example: "a;;b" gives { "a", "b" } and an empty cell gives an empty array.
                    // Spaces are kept, so "a; b" gives "a" and " b".
                    parameter.Value = ((row.Cells[3].Value as string) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    parameters.Add(parameter);
                }
                return parameters;
            }
            set
            {
                this.grid.Rows.Clear();
                // Only a ParameterCollection carries the check box value; for any other sequence
                // the check box keeps its current state.
                var collection = value as ParameterCollection;
                if (collection != null)
                    this.SetOutputValuesViaTokens = collection.SetOutputValuesViaTokens;
                // A null value just leaves the grid empty.
                foreach (IWorkflowParameter parameter in value ?? Enumerable.Empty<IWorkflowParameter>())
                {
                    // The default values are joined with ';', the same separator the getter splits
                    // on.
                    int index = this.grid.Rows.Add(parameter.TokenName, parameter.Style, parameter.IsMultivalued, string.Join(";", parameter.Value ?? new string[0]));
                    // Parameters that are not WorkflowParameter are replaced by a new
                    // WorkflowParameter carrying their name, tags and source names, so the getter
                    // always finds a WorkflowParameter in the Tag.
                    this.grid.Rows[index].Tag = parameter as WorkflowParameter ?? new WorkflowParameter { TokenName = parameter.TokenName, TokenTags = parameter.TokenTags, SourceNames = parameter.SourceNames ?? new string[0] };
                }
            }
        }

        protected override void OnReadOnlyChanged()
        {
            this.grid.ReadOnly = this.ReadOnly;
            // Adding and deleting rows are turned off together with editing, so a read-only grid
            // also has no add-row.
            this.grid.AllowUserToAddRows = this.grid.AllowUserToDeleteRows = !this.ReadOnly;
            this.viaTokens.Enabled = !this.ReadOnly;
        }
    }
}
