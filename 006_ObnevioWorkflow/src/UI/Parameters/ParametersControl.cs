using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.Parameters
{
    /// <summary>
    /// Configures the arguments of a workflow that an activity invokes, one row each. For input
    /// arguments a row shows the parameter and its values (token expressions, separated by ';');
    /// for output arguments it shows the parameter and the name of the token that receives it,
    /// which ValidateName may refuse. Each edit replaces the row's parameter by a changed copy and
    /// raises ValueChanged.
    /// </summary>
    public class ParametersControl : UserControl
    {
        /// <summary>Which arguments the control configures.</summary>
        public enum ConfigureWhat
        {
            InputArguments,
            OutputArguments,
        }

        /// <summary>Raised after an edit changed Parameters.</summary>
        public class ValueChangedEventArgs : EventArgs
        {
        }

        /// <summary>Asks whether a token name typed for an output argument may be used; ErrorMessage set refuses it.</summary>
        public class ValidateNameEventArgs : EventArgs
        {
            public ValidateNameEventArgs(string name)
            {
                this.Name = name;
            }

            public string Name { get; private set; }

            public string ErrorMessage { get; set; }
        }

        private readonly System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            SelectionMode = DataGridViewSelectionMode.CellSelect,
        };
        private List<IWorkflowParameter> parameters = new List<IWorkflowParameter>();
        private ConfigureWhat purpose;
        private bool readOnly;
        private bool filling;

        public ParametersControl()
        {
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Parameter", ReadOnly = true });
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Value" });
            this.grid.CellValidating += this.HandleCellValidating;
            this.grid.CellValueChanged += this.HandleCellValueChanged;
            this.Controls.Add(this.grid);
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public event EventHandler<ValidateNameEventArgs> ValidateName;

        public ConfigureWhat Purpose
        {
            get { return this.purpose; }
            set
            {
                this.purpose = value;
                this.grid.Columns[1].HeaderText = value == ConfigureWhat.InputArguments ? "Value" : "Token";
            }
        }

        /// <summary>The activity whose tokens the values may use.</summary>
        public IActivityProxyEx ContextActivity { get; set; }

        /// <summary>While set, giving new Parameters keeps the current row; otherwise the first row becomes current.</summary>
        public bool PreserveIndex { get; set; }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                this.grid.Columns[1].ReadOnly = value;
            }
        }

        /// <summary>The rows shown.</summary>
        public int VisibleRowCount
        {
            get { return this.grid.Rows.GetRowCount(DataGridViewElementStates.Visible); }
        }

        /// <summary>The arguments as the rows give them, in their order.</summary>
        public ReadOnlyCollection<IWorkflowParameter> Parameters
        {
            get { return this.parameters.AsReadOnly(); }
            set
            {
                int row = this.grid.CurrentCell != null ? this.grid.CurrentCell.RowIndex : -1;
                this.parameters = value != null ? new List<IWorkflowParameter>(value) : new List<IWorkflowParameter>();
                this.filling = true;
                try
                {
                    this.grid.Rows.Clear();
                    foreach (IWorkflowParameter parameter in this.parameters)
                    {
                        if (this.purpose == ConfigureWhat.InputArguments)
                            this.grid.Rows.Add(parameter.TokenName, string.Join(";", parameter.Value ?? new string[0]));
                        else
                            this.grid.Rows.Add(parameter.SourceNames != null && parameter.SourceNames.Length > 0 ? parameter.SourceNames[0] : parameter.TokenName, parameter.TokenName);
                    }
                    if (this.grid.Rows.Count > 0)
                        this.grid.CurrentCell = this.grid.Rows[this.PreserveIndex && row >= 0 && row < this.grid.Rows.Count ? row : 0].Cells[1];
                }
                finally
                {
                    this.filling = false;
                }
            }
        }

        /// <summary>Leaves the cell being edited without keeping the edit, so that the rows can be replaced.</summary>
        public void CancelEditMenus()
        {
            if (this.grid.IsCurrentCellInEditMode)
                this.grid.CancelEdit();
        }

        private void HandleCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (this.filling || e.ColumnIndex != 1 || this.purpose != ConfigureWhat.OutputArguments || this.ValidateName == null)
                return;
            var args = new ValidateNameEventArgs(Convert.ToString(e.FormattedValue));
            this.ValidateName(this, args);
            this.grid.Rows[e.RowIndex].ErrorText = args.ErrorMessage ?? string.Empty;
            e.Cancel = !string.IsNullOrEmpty(args.ErrorMessage);
        }

        private void HandleCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.filling || e.RowIndex < 0 || e.ColumnIndex != 1)
                return;
            string text = Convert.ToString(this.grid.Rows[e.RowIndex].Cells[1].Value);
            IWorkflowParameter parameter = this.parameters[e.RowIndex];
            this.parameters[e.RowIndex] = this.purpose == ConfigureWhat.InputArguments
                ? parameter.Clone("Value", text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                : parameter.Clone("TokenName", text);
            this.ValueChanged?.Invoke(this, new ValueChangedEventArgs());
        }
    }
}
