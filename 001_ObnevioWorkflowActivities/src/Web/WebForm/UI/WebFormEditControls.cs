/*
 * A grid editor for the fields a web form posts. Loading copies each field's name and value into
 * the grid, and every finished cell edit or deleted row writes the grid back into the options.
 * Saving builds new FormDataOptions from a clone, matches rows to the old fields by name, and
 * assigns Value only when the result differs. WebFormEditControl adds nothing to the HTTP request
 * editor it derives from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.Web.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Web.WebForm.UI
{
    /// <summary>The fields a web form posts, one row (name, value) each; a field keeps its file and options while its name stays.</summary>
    public class FormDataEditControl : ActivityEditPanelControl
    {
        private readonly DataGridView uxFields = NameValueGrid.Create("Field", "Value");

        public FormDataEditControl()
        {
            this.Controls.Add(this.uxFields);
            this.Height = 120;
            // Saving when a cell edit ends or a row is deleted keeps Value current without a
            // separate apply step.
            this.uxFields.CellEndEdit += (s, e) => this.Save();
            this.uxFields.UserDeletedRow += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(FormDataOptions); }
        }

        protected override void OnLoadValue()
        {
            FormDataOptions options = this.Value as FormDataOptions;
            if (options != null)
                NameValueGrid.Fill(this.uxFields, options.FormFields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
        }

        protected override void OnSaveValue()
        {
            FormDataOptions current = this.Value as FormDataOptions;
            if (current == null)
                return;
            // Changes go into a clone, so the current options stay as they are until the
            // comparison below.
            FormDataOptions options = current.Clone();
            FormFieldCollection fields = new FormFieldCollection();
            foreach (KeyValuePair<string, string> row in NameValueGrid.Read(this.uxFields))
            {
                // Rows match old fields by exact name. If two rows share a name, both start from
                // the first old field of that name. A renamed row starts as a new field holding
                // only its name and value.
                FormField old = current.FormFields.FirstOrDefault(f => f.Name == row.Key);
                FormField field = old != null ? old.Clone() : new FormField { Name = row.Key };
                field.Value = row.Value;
                fields.Add(field);
            }
            options.FormFields = fields;
            // Value is left untouched when nothing changed, for example when a cell is left with
            // its old text.
            if (!options.Equals(current))
                this.Value = options;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxFields.ReadOnly = this.ReadOnly;
            // Read-only also hides the new-row line and blocks deleting rows.
            this.uxFields.AllowUserToAddRows = this.uxFields.AllowUserToDeleteRows = !this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }

    /// <summary>The request of a web form: method, URL and timeout as for any web request; its body and type are the form's.</summary>
    public class WebFormEditControl : HttpWebRequestEditControl
    {
    }
}
