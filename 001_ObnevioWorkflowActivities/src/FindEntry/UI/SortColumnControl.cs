/*
 * Shows sort settings as rich text, one bold summary line per sort property in priority order, and
 * edits them in a dialog. ShowEditor opens SortColumnDialog with the current priority list and the
 * available properties and passes on the control's ReadOnly state. On OK it applies the dialog's
 * priorities to a clone of the options and assigns the clone to Value when it compares unequal to
 * the original.
 */
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    public class SortColumnControl : RichTextBoxEditControl
    {
        private const string FieldNameFontKey = "FieldNameFontKey";
        private const string ListNameColorKey = "ListName";

        public SortColumnControl()
        {
            BlankValueMessage = Obnevio.Workflow.Resources.FindEntry_SortingNoColumnsSelected;
        }
        /// <summary>
        /// ShowEditor and WriteValueText both cast Value to this type.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(SortingOptions); }
        }

        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            // Focus is taken before the dialog opens, while the wait cursor is showing.
            Focus();
            try
            {
                SortingOptions sortingOptions = (SortingOptions)Value;
                using (SortColumnDialog sortColumnDialog = new SortColumnDialog(sortingOptions.SortPriorityList, sortingOptions.AvailablePropertyList))
                {
                    // The dialog receives the control's read-only state, so the editor can still
                    // be opened when the control is read-only.
                    sortColumnDialog.ReadOnly = this.ReadOnly;
                    if (sortColumnDialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // The new priorities go onto a clone, so the SortingOptions object held in
                        // Value is not changed in place.
                        SortingOptions sortingOptionsToEdit = sortingOptions.Clone();
                        sortingOptionsToEdit.SortPriorityList = sortColumnDialog.GetSortingPriorities();

                        if (sortingOptionsToEdit != sortingOptions)
                        {
                            Value = sortingOptionsToEdit;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }

        }

        /// <summary>
        /// Registers the blue color and bold font keys for the summary lines written below.
        /// </summary>
        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetColor(ListNameColorKey, Color.Blue);
            writer.SetFont(FieldNameFontKey, new Font(TextBox.Font, FontStyle.Bold));
        }

        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            // The base call runs first. The flag it sets is then recomputed from this control's
            // SortingOptions.
            base.WriteValueText(writer, out showBlankValueMessage);
            SortingOptions sortingOptions = (SortingOptions)Value;

            showBlankValueMessage = sortingOptions == null || sortingOptions.Count == 0;

            if (showBlankValueMessage)
                return;

            foreach (SortingProperty sortProperty in sortingOptions.SortPriorityList)
            {
                // Each summary is preceded by a space in the mini line-break font and a line
                // break, which leaves a small gap between entries.
                writer.Add(" ", RtfWriter.DefaultColorKey, MiniLineBreakFontKey);
                writer.AddLineBreak();
                writer.Add(sortProperty.GetSummary(), FieldNameFontKey, FieldNameFontKey);
                writer.AddLineBreak();
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortColumnControl));
            this.SuspendLayout();
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "SortColumnControl";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
