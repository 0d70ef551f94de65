using System.Text;

namespace Obnevio.Workflow.UI.DataGridView
{
    /// <summary>
    /// Column whose cells default to DataGridViewCheckedListWithTokensMenuCell.
    /// </summary>
    public class DataGridViewCheckedListWithTokensMenuColumn : System.Windows.Forms.DataGridViewColumn
    {

        /// <summary>
        /// the default constructor, a DataGridViewCheckedListWithTokensMenuCell template is assigned to the CellTemplate in base constructor.
        /// </summary>
        public DataGridViewCheckedListWithTokensMenuColumn() : base(new DataGridViewCheckedListWithTokensMenuCell()) { }

        /// <summary>
        /// Ensure that the cell used for the template is a DataGridViewCheckedListWithTokensMenuCell.
        /// </summary>
        public override System.Windows.Forms.DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Null is let through to the base class; any other cell type is refused, so every
                // new cell in the column is of this type.
                if (value != null &&
                    !(value is DataGridViewCheckedListWithTokensMenuCell))
                {
                    throw new System.InvalidCastException("Must be a DataGridViewCheckedListBoxCell");
                }
                base.CellTemplate = value;
            }
        }

        public override string ToString()
        {
            // Same shape as the text produced by the standard grid columns, for debugging output.
            StringBuilder sb = new StringBuilder(64);
            sb.Append("DataGridViewCheckedListBoxColumn { Name=");
            sb.Append(this.Name);
            sb.Append(", Index=");
            sb.Append(this.Index.ToString(System.Globalization.CultureInfo.CurrentCulture));
            sb.Append(" }");
            return sb.ToString();
        }
    }
}
