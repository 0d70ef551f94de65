using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project.Data;

namespace Obnevio.UI
{
    /// <summary>
    /// Asks for test values: one row per token of a text (ValueMapping gives each token text its
    /// value) or per parameter of a query (OK writes the values into the parameters).
    /// </summary>
    public class ReplaceParametersDialog : AbstractDialogForm
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        private readonly List<InputParameter> parameters;

        /// <summary>A row for each distinct token of the text.</summary>
        public ReplaceParametersDialog(List<TokenParserMatch> tokens)
            : this(tokens.Select(t => t.DelimitedFullTokenName).Distinct().Select(t => Tuple.Create(t, string.Empty)))
        {
        }

        /// <summary>A row for each parameter, starting from its value.</summary>
        public ReplaceParametersDialog(List<InputParameter> parameters)
            : this(parameters.Select(p => Tuple.Create(p.Name, p.Value)))
        {
            this.parameters = parameters;
        }

        protected ReplaceParametersDialog(IEnumerable<Tuple<string, string>> rows)
        {
            this.grid.Columns.Add("Name", "Name");
            this.grid.Columns.Add("Value", "Value");
            this.grid.Columns[0].ReadOnly = true;
            foreach (Tuple<string, string> row in rows)
                this.grid.Rows.Add(row.Item1, row.Item2);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            this.Controls.AddRange(new Control[] { this.grid, buttons });
            this.ClientSize = new Size(400, 240);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>The value typed for each row's name (token text or parameter name).</summary>
        public Dictionary<string, string> ValueMapping
        {
            get { return this.grid.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => Convert.ToString(r.Cells[1].Value)); }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this.grid.EndEdit();
            if (this.DialogResult == DialogResult.OK && this.parameters != null)
                for (int i = 0; i < this.parameters.Count; i++)
                    this.parameters[i].Value = Convert.ToString(this.grid.Rows[i].Cells[1].Value);
            base.OnFormClosed(e);
        }
    }

    /// <summary>
    /// Test values for the tokens of a formula, each kept with the token's type (FormulaTokenForm's test link).
    /// </summary>
    public class ReplaceParametersDialog2 : ReplaceParametersDialog
    {
        private readonly Dictionary<string, Obnevio.Workflow.TokenMetaTypes> tokenTypes;

        /// <summary>A row for each token text.</summary>
        public ReplaceParametersDialog2(Dictionary<string, Obnevio.Workflow.TokenMetaTypes> tokenTypes)
            : base(tokenTypes.Keys.Select(t => Tuple.Create(t, string.Empty)))
        {
            this.tokenTypes = tokenTypes;
        }

        /// <summary>The value typed for each token text, with the token's type.</summary>
        public Dictionary<string, Tuple<object, Obnevio.Workflow.TokenMetaTypes>> GetValueMapping()
        {
            return this.ValueMapping.ToDictionary(v => v.Key, v => Tuple.Create((object)v.Value, this.tokenTypes[v.Key]));
        }
    }
}
