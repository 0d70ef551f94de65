/*
 * Shows a variable list of date/time adjustments; each row has an operator list, a token text box
 * for the value, a unit list and a remove button. Each row adds its four inputs straight to this
 * control and later removes and disposes them, and the control places them by hand, one below the
 * other, with the add link under the last row. The operator and unit lists and the tokens are
 * pushed into every existing row and kept for rows added later. Validity is recomputed after each
 * row change or value edit, and IsValidChanged fires only when it flips.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{
    /// <summary>
    /// The list of adjustments of the "Create Date/Time" dialog: one row per adjustment (operator,
    /// value and unit by their display names, and a remove button) and a link under them that adds
    /// a row with the default operator, value and unit.
    /// </summary>
    public class AdjustDateTimeControl : RtlUserControl
    {
        /// <summary>
        /// Vertical pixels between rows, and between the last row and the add link.
        /// </summary>
        private const int RowSpacing = 4;

        private readonly List<Row> rows = new List<Row>();
        private readonly LfLinkLabel uxAdd = new LfLinkLabel();
        private List<string> operators = new List<string>();
        private List<string> units = new List<string>();
        /// <summary>
        /// Kept so that rows added later get the same tokens; null until SetTokens is called.
        /// </summary>
        private List<ControlWithTokens.TokenListMenuItem> tokenMenu;
        private List<ControlWithTokens.TokenListMenuItem> allTokens;
        private bool readOnly;
        /// <summary>
        /// Starts true, matching an empty list, so the first invalid row raises IsValidChanged.
        /// </summary>
        private bool isValid = true;

        public AdjustDateTimeControl()
        {
            AutoScroll = true;
            SupportMouseWheel = true;
            uxAdd.AutoSize = true;
            // A new row takes the defaults; an unset operator or unit selects the first item, and
            // an unset value leaves the row invalid.
            uxAdd.LinkClicked += (s, e) => AddRow(new Adjustment(DefaultOperator, DefaultValue, DefaultUnit));
            Controls.Add(uxAdd);
            // With no rows yet, this places the add link at the top.
            LayoutRows();
        }

        /// <summary>Raised when the rows become valid or invalid.</summary>
        public event EventHandler IsValidChanged;

        /// <summary>Raised when a value input asks for the token dialog; the sender is that input.</summary>
        public event HandledEventHandler ShowTokenDialog;

        /// <summary>The text of the link that adds an adjustment.</summary>
        public string AddLinkText
        {
            get { return uxAdd.Text; }
            set { uxAdd.Text = value; }
        }

        public string DefaultOperator { get; set; }

        public string DefaultValue { get; set; }

        public string DefaultUnit { get; set; }

        /// <summary>Whether the mouse wheel scrolls the rows.</summary>
        public bool SupportMouseWheel { get; set; }

        /// <summary>Whether every row's value is a whole number or tokens.</summary>
        [Browsable(false)]
        public bool IsValid
        {
            get { return isValid; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                uxAdd.Enabled = !value;
                foreach (Row row in rows)
                    row.SetReadOnly(value);
            }
        }

        /// <summary>The adjustments shown, in row order.</summary>
        [Browsable(false)]
        public ReadOnlyCollection<Adjustment> Adjustments
        {
            get
            {
                // Each read builds new Adjustment objects from the current inputs.
                List<Adjustment> adjustments = new List<Adjustment>();
                foreach (Row row in rows)
                    adjustments.Add(row.Value);
                return adjustments.AsReadOnly();
            }
            set
            {
                SuspendLayout();
                // ToArray is needed because RemoveRow changes the list being iterated; removal
                // skips revalidation, and validity is checked again after the new rows are in.
                foreach (Row row in rows.ToArray())
                    RemoveRow(row, false);
                if (value != null)
                {
                    foreach (Adjustment adjustment in value)
                        AddRow(adjustment);
                }
                ResumeLayout();
                Revalidate();
            }
        }

        /// <summary>The operators and units the rows offer (display names); a row whose unit is not among them takes the first.</summary>
        public void Initialize(List<string> operators, List<string> units)
        {
            // The lists are copied, so later changes to the caller's lists do not reach the rows.
            this.operators = new List<string>(operators);
            this.units = new List<string>(units);
            foreach (Row row in rows)
                row.SetLists(this.operators, this.units);
            Revalidate();
        }

        /// <summary>The tokens the value inputs offer.</summary>
        public void SetTokens(List<ControlWithTokens.TokenListMenuItem> menuItems, List<ControlWithTokens.TokenListMenuItem> allTokens)
        {
            tokenMenu = menuItems;
            this.allTokens = allTokens;
            foreach (Row row in rows)
                row.SetTokens(tokenMenu, this.allTokens);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Without SupportMouseWheel the wheel event is not passed on, so the rows do not
            // scroll.
            if (SupportMouseWheel)
                base.OnMouseWheel(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutRows();
        }

        private void AddRow(Adjustment adjustment)
        {
            // The row's constructor adds its inputs to this control.
            Row row = new Row(this);
            row.SetLists(operators, units);
            row.SetTokens(tokenMenu, allTokens);
            // The lists are set before the value, because selecting the adjustment's operator and
            // unit looks them up in those lists.
            row.Value = adjustment;
            row.SetReadOnly(readOnly);
            rows.Add(row);
            LayoutRows();
            Revalidate();
        }

        private void RemoveRow(Row row, bool revalidate)
        {
            rows.Remove(row);
            // Disposing takes the row's inputs off this control before freeing them; the layout
            // then moves the rows below it up.
            row.Dispose();
            LayoutRows();
            if (revalidate)
                Revalidate();
        }

        private void Revalidate()
        {
            // An empty list counts as valid.
            bool valid = true;
            foreach (Row row in rows)
            {
                if (!row.IsValid)
                    valid = false;
            }
            if (valid != isValid)
            {
                isValid = valid;
                IsValidChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void LayoutRows()
        {
            // Rows are laid out at least 200 pixels wide, so a narrower control gets the same
            // layout and can scroll to it.
            int width = Math.Max(ClientSize.Width, 200);
            // AutoScrollPosition.Y is zero or negative, so starting there keeps rows in place when
            // the control is scrolled.
            int top = AutoScrollPosition.Y;
            foreach (Row row in rows)
            {
                row.Layout(top, width);
                top += row.Height + RowSpacing;
            }
            uxAdd.Location = new System.Drawing.Point(0, top);
        }

        /// <summary>An adjustment as the control shows it: operator and unit by their display names.</summary>
        public class Adjustment
        {
            public Adjustment(string op, string value, string unit)
            {
                Operator = op;
                Value = value;
                Unit = unit;
            }

            public string Operator { get; private set; }
            public string Value { get; private set; }
            public string Unit { get; private set; }
        }

        /// <summary>The inputs of one adjustment.</summary>
        private sealed class Row
        {
            private readonly AdjustDateTimeControl owner;
            private readonly ComboBox uxOperator = new ComboBox();
            private readonly TokenTextboxWithMenu uxValue = new TokenTextboxWithMenu();
            private readonly ComboBox uxUnit = new ComboBox();
            private readonly FlatButton uxRemove = new FlatButton();

            public Row(AdjustDateTimeControl owner)
            {
                this.owner = owner;
                uxOperator.DropDownStyle = ComboBoxStyle.DropDownList;
                uxUnit.DropDownStyle = ComboBoxStyle.DropDownList;
                uxRemove.Text = "X";
                uxRemove.Size = new System.Drawing.Size(20, 20);
                uxRemove.Click += (s, e) => owner.RemoveRow(this, true);
                uxValue.ValueChanged += (s, e) => owner.Revalidate();
                uxValue.ShowTokenDialogEvent += (s, e) => owner.ShowTokenDialog?.Invoke(s, e);
                owner.Controls.AddRange(new Control[] { uxOperator, uxValue, uxUnit, uxRemove });
            }

            public int Height
            {
                // A row is as tall as the taller of its value box and operator list.
                get { return Math.Max(uxValue.Height, uxOperator.Height); }
            }

            public bool IsValid
            {
                get
                {
                    int number;
                    string value = uxValue.Value;
                    // Valid is any text with tokens, or a whole number that fits in an int; for
                    // example "-3" passes, while "2.5", an empty box and "99999999999" fail.
                    return !string.IsNullOrEmpty(value) && (TokenParser.HasTokens(value) || int.TryParse(value, out number));
                }
            }

            public Adjustment Value
            {
                // The operator or unit is null when nothing is selected.
                get { return new Adjustment((string)uxOperator.SelectedItem, uxValue.Value, (string)uxUnit.SelectedItem); }
                set
                {
                    Select(uxOperator, value.Operator);
                    uxValue.Value = value.Value;
                    Select(uxUnit, value.Unit);
                }
            }

            public void SetLists(List<string> operators, List<string> units)
            {
                // The current choices are read before the lists are cleared, so a rebuild keeps
                // them where they are still present.
                string op = (string)uxOperator.SelectedItem;
                string unit = (string)uxUnit.SelectedItem;
                uxOperator.Items.Clear();
                uxOperator.Items.AddRange(operators.ToArray());
                uxUnit.Items.Clear();
                uxUnit.Items.AddRange(units.ToArray());
                Select(uxOperator, op);
                Select(uxUnit, unit);
            }

            public void SetTokens(List<ControlWithTokens.TokenListMenuItem> menuItems, List<ControlWithTokens.TokenListMenuItem> allTokens)
            {
                uxValue.Tokens = menuItems == null ? null : menuItems.AsReadOnly();
                uxValue.AllTokens = allTokens == null ? null : allTokens.AsReadOnly();
            }

            public void SetReadOnly(bool readOnly)
            {
                uxOperator.Enabled = !readOnly;
                uxValue.ReadOnly = readOnly;
                uxUnit.Enabled = !readOnly;
                uxRemove.Enabled = !readOnly;
            }

            public void Layout(int top, int width)
            {
                // The fixed parts are 90 pixels for the operator, 90 for the unit, the button's
                // width and 12 for three 4-pixel gaps. With width 400 and a 20-pixel button, the
                // value box is 400-90-90-20-12 = 188 wide, so the unit starts at 98+188 = 286 and
                // the button at 192+188 = 380, ending at 400. The value box is never narrower than
                // 40.
                int valueWidth = Math.Max(40, width - 90 - 90 - uxRemove.Width - 12);
                uxOperator.SetBounds(0, top, 90, uxOperator.Height);
                uxValue.SetBounds(94, top, valueWidth, uxValue.Height);
                uxUnit.SetBounds(98 + valueWidth, top, 90, uxUnit.Height);
                uxRemove.Location = new System.Drawing.Point(192 + valueWidth, top);
            }

            /// <summary>
            /// The row is not IDisposable: this removes its inputs from the owner and disposes
            /// them, after which the row must not be used again.
            /// </summary>
            public void Dispose()
            {
                owner.Controls.Remove(uxOperator);
                owner.Controls.Remove(uxValue);
                owner.Controls.Remove(uxUnit);
                owner.Controls.Remove(uxRemove);
                uxOperator.Dispose();
                uxValue.Dispose();
                uxUnit.Dispose();
                uxRemove.Dispose();
            }

            private static void Select(ComboBox box, string text)
            {
                // Null or unlisted text selects the first item, or nothing when the list is empty;
                // a unit missing from the list falls back to item 0.
                int index = text == null ? -1 : box.Items.IndexOf(text);
                box.SelectedIndex = index >= 0 ? index : (box.Items.Count > 0 ? 0 : -1);
            }
        }
    }
}
