/*
 * Lists the values of one multi-valued field, one EditExchangeItemFieldValueControl per row. The
 * activity, edit mode and field are stored here and pushed to every existing row when they are
 * set. CreateValueControl applies the same stored values to rows added later, so old and new rows
 * stay alike. Every child in Controls is cast to MultivaluedItem with an
 * EditExchangeItemFieldValueControl as its value control, and any other child makes the setters
 * throw.
 */
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    /// <summary>
    /// The values of a multi-valued Exchange item field, an EditExchangeItemFieldValueControl a row (as
    /// EditMVSharePointFieldValueControl lists a SharePoint field's): every row edits the list's field for its
    /// activity, in its edit mode.
    /// </summary>
    public class EditMVExchangeItemFieldValueControl : MultivaluedControl
    {
        /// <summary>
        /// These three fields are what CreateValueControl copies into each new row.
        /// </summary>
        private ExchangeItemFieldData field;
        private IActivityProxyEx activity;
        private bool editMode;

        public ExchangeItemFieldData Field
        {
            get { return this.field; }
        }

        public IActivityProxyEx Activity
        {
            get { return this.activity; }
            set
            {
                this.activity = value;
                // Existing rows are updated here; rows made later take the stored value in
                // CreateValueControl.
                foreach (MultivaluedItem item in this.Controls)
                    ((EditExchangeItemFieldValueControl)item.ValueControl).Activity = value;
            }
        }

        public bool EditMode
        {
            get { return this.editMode; }
            set
            {
                this.editMode = value;
                foreach (MultivaluedItem item in this.Controls)
                    ((EditExchangeItemFieldValueControl)item.ValueControl).EditMode = value;
            }
        }

        public void SetField(ExchangeItemFieldData field)
        {
            this.field = field;
            foreach (MultivaluedItem item in this.Controls)
            {
                EditExchangeItemFieldValueControl control = (EditExchangeItemFieldValueControl)item.ValueControl;
                // SetField also copies this control's ReadOnly to every row, ahead of the field.
                control.ReadOnly = this.ReadOnly;
                control.SetField(field);
            }
        }

        protected override Control CreateValueControl()
        {
            EditExchangeItemFieldValueControl control = new EditExchangeItemFieldValueControl();
            control.Activity = this.activity;
            control.EditMode = this.editMode;
            control.ReadOnly = this.ReadOnly;
            // Same order as SetField: ReadOnly is applied before the field.
            control.SetField(this.field);
            return control;
        }
    }
}
