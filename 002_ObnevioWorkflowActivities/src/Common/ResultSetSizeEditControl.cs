/*
 * A combo box and a text box that edit a ResultSetSize, plus the summary attribute that turns one
 * into text. The combo's item order matches the static choices array, so a selected index maps
 * straight to a ResultSetSizeType. The count box is enabled only for the third choice. Every
 * selection change or count edit calls Save, which builds a new ResultSetSize from both controls.
 */
using System;
using System.Windows.Forms;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Common
{
    /// <summary>
    /// Edits a <see cref="ResultSetSize"/>: the first row only, all rows, or a given number of
    /// rows (token text allowed). Made for entries, it speaks of entries instead of rows.
    /// </summary>
    public class ResultSetSizeEditControl : ActivityEditPanelControl
    {
        /// <summary>
        /// This order must match the combo items added in the constructor; index 2 is the choice
        /// that enables the count box.
        /// </summary>
        private static readonly ResultSetSizeType[] choices = { ResultSetSizeType.FirstRowOnly, ResultSetSizeType.AllRows, ResultSetSizeType.ReturnThisManyRows };

        private readonly FlowLayoutPanel panel = new FlowLayoutPanel();
        private readonly ComboBox rows = new ComboBox();
        private readonly TextBox count = new TextBox();

        /// <summary>For rows (002 Data names the control with no constructor arguments).</summary>
        public ResultSetSizeEditControl()
            : this(false)
        {
        }

        public ResultSetSizeEditControl(bool entries)
        {
            string one = entries ? "entry" : "row", many = entries ? "entries" : "rows";
            panel.Dock = DockStyle.Top;
            panel.AutoSize = true;
            rows.DropDownStyle = ComboBoxStyle.DropDownList;
            rows.Items.AddRange(new object[] { "First " + one, "All " + many, "This many " + many + ":" });
            rows.Width = 160;
            rows.SelectedIndexChanged += (s, e) => { count.Enabled = !ReadOnly && rows.SelectedIndex == 2; Save(); };
            count.Width = 80;
            count.TextChanged += (s, e) => Save();
            panel.Controls.Add(rows);
            panel.Controls.Add(count);
            Controls.Add(panel);
            Height = panel.PreferredSize.Height;
        }

        protected override void OnLoadValue()
        {
            ResultSetSize value = Value as ResultSetSize ?? new ResultSetSize();
            // A null or foreign value loads as a default ResultSetSize. A Rows value not in
            // choices gives -1, which leaves no selection.
            rows.SelectedIndex = Array.IndexOf(choices, value.Rows);
            count.Text = value.CountWithTokens ?? string.Empty;
            count.Enabled = !ReadOnly && value.Rows == ResultSetSizeType.ReturnThisManyRows;
        }

        protected override void OnSaveValue()
        {
            // With no selection there is nothing to save, so Value keeps what it had.
            if (rows.SelectedIndex < 0)
                return;
            // The count text is saved whatever the choice. A count typed under "This many",
            // followed by a switch to All, is still there on switching back.
            Value = new ResultSetSize { Rows = choices[rows.SelectedIndex], CountWithTokens = count.Text };
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            rows.Enabled = !ReadOnly;
            count.Enabled = !ReadOnly && rows.SelectedIndex == 2;
        }

        public override int GetHeight(int proposedWidth)
        {
            // The height does not depend on the proposed width; it is the flow panel's preferred
            // height.
            return panel.PreferredSize.Height;
        }
    }

    /// <summary>
    /// The summary of a <see cref="ResultSetSize"/>: FirstRow, AllRows, or LimitedRows formatted
    /// with the count.
    /// </summary>
    public class ResultSetSizeSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        public string FirstRow { get; set; }

        public string LimitedRows { get; set; }

        public string AllRows { get; set; }

        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            ResultSetSize value = context.Value as ResultSetSize;
            if (value == null)
                return null;
            switch (value.Rows)
            {
                case ResultSetSizeType.AllRows:
                    return AllRows;
                case ResultSetSizeType.ReturnThisManyRows:
                    // LimitedRows is a format string: with a count of "10" and "First {0} rows" it
                    // gives "First 10 rows". The count may still hold token text.
                    return string.Format(LimitedRows, value.CountWithTokens);
                // FirstRowOnly and any other value use FirstRow.
                default:
                    return FirstRow;
            }
        }
    }
}
