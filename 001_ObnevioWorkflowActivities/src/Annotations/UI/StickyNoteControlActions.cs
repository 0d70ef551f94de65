/*
 * Lets the sticky note control be edited from the keyboard: EditProperty selects and focuses the
 * note text, and EditValue does the same unless the text box or the color combo already has focus.
 */
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    public partial class StickyNoteControl
    {
        internal void EditProperty()
        {
            this.uxText.SelectAll();
            this.uxText.Focus();
        }

        internal bool EditValue()
        {
            if (this.uxText.ContainsFocus)
            {
                // let the standard behaviour take care of the task.
                return true;
            }
            else if (this.uxColor.ContainsFocus)
            {
                // The color combo keeps focus, and false is returned instead of moving focus to
                // the text.
                return false;
            }

            this.uxText.SelectAll();
            this.uxText.Focus();

            return true;
        }

    }
}
