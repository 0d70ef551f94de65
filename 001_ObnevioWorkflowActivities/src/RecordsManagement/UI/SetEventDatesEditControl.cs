/*
 * Displays a list of records-management event dates as rich text, each entry shown as a bold event
 * name followed by its date. Editing opens a modal dialog bound to the activity in
 * Context.Instance. The control's Value is replaced only when the user confirms and the list's
 * contents actually changed.
 */
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    public partial class SetEventDatesEditControl : Workflow.UI.RichTextBoxEditControl
    {
        private const string EventNameFontKey = "EventNameFontKey";

        public SetEventDatesEditControl()
        {
            InitializeComponent();
        }

        public override Type ExpectedValueType
        {
            get
            {
                return typeof(List<RecordsManagementEventDate>);
            }
        }
        /// <summary>
        /// Registers the bold variant of the text box font under EventNameFontKey, which
        /// WriteValueText uses for the event names.
        /// </summary>
        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);

            writer.SetFont(EventNameFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
        }

        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);

            List<RecordsManagementEventDate> eventDate = (List<RecordsManagementEventDate>)this.Value;
            // Value is cast without a null check, so it must already hold a list; an empty list
            // shows the blank-value message instead of text.
            showBlankValueMessage = eventDate.Count == 0;

            for (int i = 0; i < eventDate.Count; i++)
            {
                RecordsManagementEventDate child = eventDate[i];
                // Between entries, a space in the inherited MiniLineBreakFontKey font is placed
                // between two line breaks, separating one entry from the next.
                if (i > 0)
                {
                    writer.AddLineBreak();
                    writer.Add(" ", RtfWriter.DefaultColorKey, MiniLineBreakFontKey);
                    writer.AddLineBreak();
                }

                writer.Add(string.Format("{0}: ", child.Name), RtfWriter.DefaultColorKey, EventNameFontKey);
                writer.Add(child.Date);
            }
        }

        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();
            using (EditEventDatesDialog form = new EditEventDatesDialog())
            {
                form.Activity = (IActivityProxyEx)this.Context.Instance;
                List<RecordsManagementEventDate> eventDates = (List<RecordsManagementEventDate>)this.Value;
                form.EventDates = eventDates;
                form.ReadOnly = this.ReadOnly;

                // The wait cursor only covers building the dialog; it is reset before the modal
                // dialog appears.
                Cursor.Current = Cursors.Default;

                if (form.ShowDialogRtl(this) == DialogResult.OK)
                {
                    List<RecordsManagementEventDate> origList = (List<RecordsManagementEventDate>)this.Value;
                    List<RecordsManagementEventDate> newList = form.EventDates;

                    // Value is reassigned only when the edited list differs from the current one,
                    // so an OK with no changes leaves Value untouched.
                    if (!origList.HasSameContents(newList, false))
                    {
                        this.Value = newList;
                    }
                }
            }
        }
    }
}
