using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.DataGridView;

namespace Obnevio.UI
{
    /// <summary>
    /// A cell choosing among Items in a combo box that also offers the activity's tokens (edited by
    /// DataGridViewComboBoxWithTokensMenuEditingControl); an editable cell also takes typed text.
    /// With EnsureValueInList a value that is none of the items and holds no token is marked invalid.
    /// </summary>
    public class DataGridViewComboBoxWithTokensMenuCell : DataGridViewControlWithTokensMenuCell
    {
        private readonly List<object> items = new List<object>();

        public DataGridViewComboBoxWithTokensMenuCell()
            : this(false, null)
        {
        }

        public DataGridViewComboBoxWithTokensMenuCell(bool isEditable, IActivityProxyEx proxy)
            : base(proxy)
        {
            this.IsEditable = isEditable;
            this.EnsureValueInList = true;
        }

        public bool IsEditable { get; set; }

        public bool EnsureValueInList { get; set; }

        public List<object> Items
        {
            get { return this.items; }
        }

        public override Type EditType
        {
            get { return typeof(DataGridViewComboBoxWithTokensMenuEditingControl); }
        }

        public override object Clone()
        {
            DataGridViewComboBoxWithTokensMenuCell cell = (DataGridViewComboBoxWithTokensMenuCell)base.Clone();
            cell.Proxy = this.Proxy;
            cell.IsEditable = this.IsEditable;
            cell.EnsureValueInList = this.EnsureValueInList;
            cell.items.AddRange(this.items);
            return cell;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewComboBoxWithTokensMenuEditingControl editor = this.DataGridView.EditingControl as DataGridViewComboBoxWithTokensMenuEditingControl;
            if (editor == null)
                return;
            // One editor serves every cell of the grid: it takes this cell's items, then its text
            // (while typing is allowed, so a text outside the items stays), then its style.
            editor.Items.Clear();
            editor.Items.AddRange(this.items.ToArray());
            editor.IsEditable = true;
            editor.Text = initialFormattedValue as string ?? string.Empty;
            editor.IsEditable = this.IsEditable;
            editor.EditingControlValueChanged = false;
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            string text = value as string;
            this.ErrorText = this.EnsureValueInList && !string.IsNullOrEmpty(text) && !this.items.Contains(text) && !TokenParser.HasTokens(text)
                ? Obnevio.Workflow.Resources.InvalidCellValue
                : string.Empty;
            return base.SetValue(rowIndex, value);
        }
    }
}
