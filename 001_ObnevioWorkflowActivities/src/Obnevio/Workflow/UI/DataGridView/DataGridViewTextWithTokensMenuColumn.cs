using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.DataGridView
{
    /// <summary>A text cell edited through a token text box with the tokens menu.</summary>
    public class DataGridViewTextWithTokensMenuCell : DataGridViewControlWithTokensMenuCell
    {
        public DataGridViewTextWithTokensMenuCell()
        { }

        public DataGridViewTextWithTokensMenuCell(IActivityProxyEx proxy)
            : base(proxy)
        { }

        /// <summary>Raised for each token of the edited text, with this cell as the sender.</summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>Changes the token menu of the editor while this cell is edited.</summary>
        public Action<TokenMenuBuilder> TokenMenuModifier { get; set; }

        protected override void OnAttachingEditor(ControlWithTokensMenu control)
        {
            control.TokenMenuModifier = this.TokenMenuModifier;
            DataGridViewTextWithTokensMenuEditingControl editor = control as DataGridViewTextWithTokensMenuEditingControl;
            if (editor != null)
                editor.ValidateToken += this.HandleValidateToken;
        }

        protected override void OnDetachingEditor(ControlWithTokensMenu control)
        {
            DataGridViewTextWithTokensMenuEditingControl editor = control as DataGridViewTextWithTokensMenuEditingControl;
            if (editor != null)
                editor.ValidateToken -= this.HandleValidateToken;
        }

        private void HandleValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            this.ValidateToken?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Column whose cells default to <see cref="DataGridViewTextWithTokensMenuCell"/>; its Proxy
    /// offers the tokens to cells that have no proxy of their own.
    /// </summary>
    public class DataGridViewTextWithTokensMenuColumn : DataGridViewColumn
    {
        public DataGridViewTextWithTokensMenuColumn()
            : base(new DataGridViewTextWithTokensMenuCell())
        { }

        public IActivityProxyEx Proxy { get; set; }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is DataGridViewControlWithTokensMenuCell))
                    throw new InvalidCastException("Must be a DataGridViewControlWithTokensMenuCell");
                base.CellTemplate = value;
            }
        }

        public override object Clone()
        {
            DataGridViewTextWithTokensMenuColumn column = (DataGridViewTextWithTokensMenuColumn)base.Clone();
            column.Proxy = this.Proxy;
            return column;
        }
    }

    /// <summary>A text cell edited through a text box beside the regular-expression button.</summary>
    public class DataGridViewTextWithRegularExpressionsCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get { return typeof(DataGridViewTextWithRegularExpressionsEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        public override object DefaultNewRowValue
        {
            get { return string.Empty; }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            DataGridViewTextWithRegularExpressionsEditingControl control = this.DataGridView.EditingControl as DataGridViewTextWithRegularExpressionsEditingControl;
            if (control != null)
                control.EditingControlFormattedValue = initialFormattedValue as string ?? string.Empty;
        }
    }
}
