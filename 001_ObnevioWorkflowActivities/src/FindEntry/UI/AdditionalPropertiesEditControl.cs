/*
 * Shows and edits an AdditionalColumnOptions value, whose Columns list holds LFColumnType values
 * as ints. ShowEditor converts that list for AdditionalEntryPropertiesDialog and, after OK, stores
 * a new options object built from the checked columns. WriteValueText renders each chosen column
 * as a bold name on its own line, using the color and font keys registered in InitializeWriter.
 * When nothing is selected, it falls back to the blank-value message.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio.Workflow.UI;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class AdditionalPropertiesEditControl : RichTextBoxEditControl
    {
        private const string FieldNameFontKey = "FieldNameFontKey";
        private const string ListNameColorKey = "ListName";

        public AdditionalPropertiesEditControl()
        {
            BlankValueMessage = Resources.FindEntry_ExtraColumnsNoColumnsSelected;
        }

        public override Type ExpectedValueType
        {
            get
            {
                return typeof(AdditionalColumnOptions);
            }
        }

        /// <summary>
        /// Any exception while converting the value or running the dialog is shown in an error
        /// dialog rather than thrown to the caller.
        /// </summary>
        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();
            try
            {
                AdditionalColumnOptions value = (AdditionalColumnOptions)Value;
                List<int> list = value.Columns;
                // The dialog can only check columns it lists, so after OK any stored number the
                // dialog doesn't list is dropped from the new list.
                IEnumerable<Obnevio.Connection.Lfso.LFColumnType> enumerable = list.Cast<Obnevio.Connection.Lfso.LFColumnType>();

                using (AdditionalEntryPropertiesDialog dialog = new AdditionalEntryPropertiesDialog())
                {
                    dialog.SetCheckedColumns(enumerable);
                    dialog.ReadOnly = ReadOnly;
                    // If the dialog is cancelled, Value stays unchanged.
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        List<int> newList = dialog.GetCheckedColumns().Cast<int>().ToList();
                        AdditionalColumnOptions newValue = new AdditionalColumnOptions() { Columns = newList };
                        if (newValue != value)
                        {
                            Value = newValue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// After the base setup, adds a black list-name color and a bold copy of the text box font
        /// under the keys WriteValueText writes with.
        /// </summary>
        protected override void InitializeWriter(Obnevio.RtfWriter writer)
        {
            base.InitializeWriter(writer);

            writer.SetColor(ListNameColorKey, Color.Black);
            writer.SetFont(FieldNameFontKey, new Font(TextBox.Font, FontStyle.Bold));
        }

        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);
            AdditionalColumnOptions extraColumn = (AdditionalColumnOptions)Value;
            List<int> additionalColumns = extraColumn.Columns;
            // A null or empty list sets the flag to show BlankValueMessage and writes no names.
            if (additionalColumns == null || additionalColumns.Count == 0)
            {
                showBlankValueMessage = true;
                return;
            }
            foreach (int columnInt in extraColumn.Columns)
            {
                {
                    // Each name is preceded by a spacer line written in the inherited mini
                    // line-break font, which leaves a short gap between names.
                    writer.Add(" ", Obnevio.RtfWriter.DefaultColorKey, MiniLineBreakFontKey);
                    writer.AddLineBreak();
                    Obnevio.Connection.Lfso.LFColumnType columnEnum = (Obnevio.Connection.Lfso.LFColumnType)columnInt;
                    string displayName = Obnevio.AttributeHelper.GetEnumDisplayName(columnEnum);
                    writer.Add(displayName, ListNameColorKey, FieldNameFontKey);
                    writer.AddLineBreak();
                }
            }
        }
    }
}
