namespace Obnevio.Workflow.Activities.Data
{
    using System;
    using System.Collections.Generic;
    using auto=System.ComponentModel;
    using Forms=System.Windows.Forms;

    [Obnevio.ComponentModel.HelpTopicAttribute("Data to Insert")]
    public class InsertDataDialog : Obnevio.UI.AbstractDialogForm
    {
        private auto.IContainer components;

        private Forms.Button uxCancel;

        private Forms.Button uxOK;
        
        private Obnevio.UI.DataGridViewEx uxCriteria;

        private Forms.Button uxHelp;

        private Forms.DataGridViewCheckBoxColumn uxIncludeColumn;
        private Forms.DataGridViewTextBoxColumn uxColumn;

        private Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn uxValue;

        public InsertDataDialog(Obnevio.Project.Data.Criteria criteria, Obnevio.Workflow.ComponentModel.IActivityProxyEx proxy)
        {
            this.InitializeComponent();

            foreach (Obnevio.Project.Data.Criterion criterion in criteria)
            {
                Forms.DataGridViewRow row = this.uxCriteria.Rows[this.uxCriteria.Rows.Add(
                    criterion.HasFlag(Obnevio.Project.Data.CriterionFlags.CriterionOn),
                                  criterion.Column.Name,
                                  criterion.Value)];

                var valueCell = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuCell(proxy);
                valueCell.TokenMenuModifier = TokenMenuModifier;
                valueCell.Value = criterion.Value;

                row.Cells[this.uxValue.Index] = valueCell;
                row.Tag = criterion;
            }

            this.uxCriteria.CellEnter += this.HandleParametersCellEnter;
            Obnevio.Project.LfHelpProvider.RegisterControl(this);
        }

        private void TokenMenuModifier(Obnevio.Workflow.ComponentModel.TokenMenuBuilder builder)
        {
            // add a "DB.NULL" token
            builder.MenuList.Add(new Obnevio.UI.ControlWithTokens.TokenListMenuItem("NULL", "DB.NULL"));
            builder.AllTokens.Add(new Obnevio.UI.ControlWithTokens.TokenListMenuItem("NULL", "DB.NULL"));
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxOK.Visible = !this.ReadOnly;
            this.uxCancel.Text = this.ReadOnly ? Obnevio.Workflow.CommonWorkflowSR.Buttons.CloseButton : Obnevio.Workflow.CommonWorkflowSR.Buttons.CancelButton;
            this.uxCriteria.ReadOnly = this.ReadOnly;
            base.OnReadOnlyChanged();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.uxCriteria.Focus();
        }

        private void HandleColumnValueChanged(object sender, Forms.DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < this.uxCriteria.Rows.Count && e.ColumnIndex != this.uxIncludeColumn.Index)
            {
                this.uxCriteria[this.uxIncludeColumn.Index, e.RowIndex].Value = true;
            }
        }

        private void HandleParametersCellEnter(object sender, Forms.DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                this.uxCriteria.BeginEdit(true);
            }
        }


        internal void UpdateCriteria(Obnevio.Project.Data.Criteria newCriteria)
        {
            Dictionary<string,string> includedCriteria = new Dictionary<string,string>();


            foreach (Forms.DataGridViewRow row in this.uxCriteria.Rows)
            {
                Obnevio.Project.Data.Criterion tag = row.Tag as Obnevio.Project.Data.Criterion;
                if (tag != null && (bool)row.Cells[this.uxIncludeColumn.Index].Value)
                {
                    includedCriteria[tag.Column.Name] = Convert.ToString(row.Cells[this.uxValue.Index].Value);
                }
            }

            foreach (Obnevio.Project.Data.Criterion criterion in newCriteria)
            {
                string value;

                if (includedCriteria.TryGetValue(criterion.Column.Name, out value))
                {
                    criterion.SetFlag(Obnevio.Project.Data.CriterionFlags.CriterionOn, true);
                    criterion.Value = value;
                }
                else
                {
                    criterion.Value = null;
                    criterion.SetFlag(Obnevio.Project.Data.CriterionFlags.CriterionOn, false);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new auto.ComponentResourceManager(typeof(InsertDataDialog));
            this.uxCancel = new Forms.Button();
            this.uxOK = new Forms.Button();
            this.uxCriteria = new Obnevio.UI.DataGridViewEx();
            this.uxIncludeColumn = new Forms.DataGridViewCheckBoxColumn();
            this.uxColumn = new Forms.DataGridViewTextBoxColumn();
            this.uxValue = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn();
            this.uxHelp = new Forms.Button();
            ((auto::ISupportInitialize)(this.uxCriteria)).BeginInit();
            SuspendLayout();
            // uxCancel
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // uxOK
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // uxCriteria
            this.uxCriteria.AllowUserToAddRows = false;
            resources.ApplyResources(this.uxCriteria, "uxCriteria");
            this.uxCriteria.ColumnHeadersHeightSizeMode = Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxCriteria.Columns.AddRange(new Forms.DataGridViewColumn[] {
            this.uxIncludeColumn,
            this.uxColumn,
            this.uxValue});
            this.uxCriteria.CustomSecondarySortColumn = null;
            this.uxCriteria.CustomSecondarySortDescending = true;
            this.uxCriteria.CustomSortColumn = null;
            this.uxCriteria.CustomSortDescending = true;
            this.uxCriteria.DefaultCustomSortOrder = Forms.SortOrder.Descending;
            this.uxCriteria.Name = "uxCriteria";
            this.uxCriteria.RowHeadersVisible = false;
            this.uxCriteria.RowTemplate.Resizable = Forms.DataGridViewTriState.False;
            this.uxCriteria.SelectionMode = Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxCriteria.StandardTab = true;
            this.uxCriteria.CellValueChanged += this.HandleColumnValueChanged;
            // uxIncludeColumn
            this.uxIncludeColumn.AutoSizeMode = Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxIncludeColumn, "uxIncludeColumn");
            this.uxIncludeColumn.Name = "uxIncludeColumn";
            // uxColumn
            this.uxColumn.AutoSizeMode = Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumn, "uxColumn");
            this.uxColumn.Name = "uxColumn";
            this.uxColumn.ReadOnly = true;
            this.uxColumn.SortMode = Forms.DataGridViewColumnSortMode.NotSortable;
            // uxValue
            this.uxValue.AutoSizeMode = Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.Resizable = Forms.DataGridViewTriState.True;
            // uxHelp
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // InsertDataDialog
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCriteria);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.HelpButton = this.uxHelp;
            this.Name = "InsertDataDialog";
            this.SizeGripStyle = Forms.SizeGripStyle.Show;
            ((auto::ISupportInitialize)(this.uxCriteria)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
