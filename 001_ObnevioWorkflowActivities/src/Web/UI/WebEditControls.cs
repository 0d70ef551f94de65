/*
 * Editor panels for an HTTP request activity's advanced flags, request headers, response header
 * names and target web service, each bound to one option value. Every panel makes the same round
 * trip: OnLoadValue copies Value into its controls, a UI event calls Save, and OnSaveValue applies
 * the controls to a clone of the current value and assigns Value only when the result differs by
 * Equals. OnReadOnlyChanged switches editing off or on before passing on to the base.
 * NameValueGrid is the two-column grid the request-header panel fills and reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Web.UI
{
    /// <summary>The advanced options of a web request: warn on a failed request, follow redirects, copy the source cookie jar.</summary>
    public class AdvancedOptionsEditControl : ActivityEditPanelControl
    {
        private readonly CheckBox uxWarnOnFailedRequest = new CheckBox { Text = "Warn when the request fails", AutoSize = true };
        private readonly CheckBox uxAllowAutoRedirect = new CheckBox { Text = "Follow redirects", AutoSize = true };
        private readonly CheckBox uxCloneSourceCookieJar = new CheckBox { Text = "Copy the input cookies", AutoSize = true };

        public AdvancedOptionsEditControl()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.AddRange(new Control[] { this.uxWarnOnFailedRequest, this.uxAllowAutoRedirect, this.uxCloneSourceCookieJar });
            this.Controls.Add(panel);
            this.Height = 75;
            // Each tick saves at once, and every save writes all three flags.
            foreach (CheckBox box in panel.Controls)
                box.CheckedChanged += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(HttpWebRequestAdvancedOptions); }
        }

        protected override void OnLoadValue()
        {
            // A null Value or one of another type leaves the boxes as they are.
            HttpWebRequestAdvancedOptions options = this.Value as HttpWebRequestAdvancedOptions;
            if (options == null)
                return;
            this.uxWarnOnFailedRequest.Checked = options.WarnOnFailedRequest;
            this.uxAllowAutoRedirect.Checked = options.AllowAutoRedirect;
            this.uxCloneSourceCookieJar.Checked = options.CloneSourceCookieJar;
        }

        protected override void OnSaveValue()
        {
            HttpWebRequestAdvancedOptions current = this.Value as HttpWebRequestAdvancedOptions;
            if (current == null)
                return;
            // Edits go to the clone, so the current Value object itself is left unchanged.
            HttpWebRequestAdvancedOptions options = current.Clone();
            options.WarnOnFailedRequest = this.uxWarnOnFailedRequest.Checked;
            options.AllowAutoRedirect = this.uxAllowAutoRedirect.Checked;
            options.CloneSourceCookieJar = this.uxCloneSourceCookieJar.Checked;
            // Equals decides whether anything changed, so an unchanged set of boxes does not
            // replace Value with an equal copy.
            if (!options.Equals(current))
                this.Value = options;
        }

        protected override void OnReadOnlyChanged()
        {
            // ReadOnly greys out all three boxes together.
            this.uxWarnOnFailedRequest.Enabled = this.uxAllowAutoRedirect.Enabled = this.uxCloneSourceCookieJar.Enabled = !this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }

    /// <summary>The headers sent with a web request, one row (name, value) each.</summary>
    public class HttpRequestHeadersEditControl : ActivityEditPanelControl
    {
        private readonly DataGridView uxHeaders = NameValueGrid.Create("Header", "Value");

        public HttpRequestHeadersEditControl()
        {
            this.Controls.Add(this.uxHeaders);
            this.Height = 120;
            // Saved when a cell edit ends or a row is deleted, not on each keystroke.
            this.uxHeaders.CellEndEdit += (s, e) => this.Save();
            this.uxHeaders.UserDeletedRow += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(HttpWebRequestHeadersOptions); }
        }

        protected override void OnLoadValue()
        {
            HttpWebRequestHeadersOptions options = this.Value as HttpWebRequestHeadersOptions;
            if (options != null)
                NameValueGrid.Fill(this.uxHeaders, options.RequestHeaders.Select(h => new KeyValuePair<string, string>(h.Name, h.Value)));
        }

        protected override void OnSaveValue()
        {
            HttpWebRequestHeadersOptions current = this.Value as HttpWebRequestHeadersOptions;
            if (current == null)
                return;
            HttpWebRequestHeadersOptions options = current.Clone();
            // The list is rebuilt from the grid in row order; a row with a value but no name is
            // dropped by NameValueGrid.Read, so it disappears on save.
            options.RequestHeaders.Clear();
            foreach (KeyValuePair<string, string> row in NameValueGrid.Read(this.uxHeaders))
                options.RequestHeaders.Add(new HttpHeader { Name = row.Key, Value = row.Value });
            if (!options.Equals(current))
                this.Value = options;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxHeaders.ReadOnly = this.ReadOnly;
            // With adding off, the grid also hides its empty new-row line.
            this.uxHeaders.AllowUserToAddRows = this.uxHeaders.AllowUserToDeleteRows = !this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }

    /// <summary>The names of the response headers read into tokens, one a line.</summary>
    public class HttpResponseHeadersEditControl : ActivityEditPanelControl
    {
        private readonly TextBox uxHeaders = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };

        public HttpResponseHeadersEditControl()
        {
            this.Controls.Add(this.uxHeaders);
            this.Height = 80;
            // Saved only when focus leaves the box.
            this.uxHeaders.Leave += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(HttpWebResponseHeadersOptions); }
        }

        protected override void OnLoadValue()
        {
            HttpWebResponseHeadersOptions options = this.Value as HttpWebResponseHeadersOptions;
            if (options != null)
                this.uxHeaders.Lines = options.ResponseHeaders.ToArray();
        }

        protected override void OnSaveValue()
        {
            HttpWebResponseHeadersOptions current = this.Value as HttpWebResponseHeadersOptions;
            if (current == null)
                return;
            HttpWebResponseHeadersOptions options = current.Clone();
            options.ResponseHeaders.Clear();
            // Each line is trimmed and blank lines are removed, e.g. lines "  Location", "" and
            // "ETag " become Location and ETag.
            options.ResponseHeaders.AddRange(this.uxHeaders.Lines.Select(l => l.Trim()).Where(l => l.Length > 0));
            if (!options.Equals(current))
                this.Value = options;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxHeaders.ReadOnly = this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }

    /// <summary>The web service a web request goes to: one of the workflow's web services, by its ID.</summary>
    public class WebServerEditControl : ActivityEditPanelControl
    {
        private readonly ComboBox uxServers = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        public WebServerEditControl()
        {
            this.Controls.Add(this.uxServers);
            // Sized to the combo box, the panel's only control.
            this.Height = this.uxServers.Height;
            this.uxServers.SelectedIndexChanged += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(string); }
        }

        protected override void OnLoadValue()
        {
            this.uxServers.Items.Clear();
            // Without a context activity, or with a root that holds no attached properties, the
            // list stays empty.
            IAttachedPropertyContainer root = this.ContextActivity == null ? null : this.ContextActivity.RootActivity as IAttachedPropertyContainer;
            WorkflowWebServiceCollection services = root == null ? null : root.GetWebServices();
            if (services != null)
                for (int i = 0; i < services.Count; i++)
                    this.uxServers.Items.Add(new Display<WorkflowWebService>(services[i], services[i].Name));
            string id = this.Value as string;
            // FirstOrDefault gives null when no service has the stored ID, which leaves nothing
            // selected.
            this.uxServers.SelectedItem = this.uxServers.Items.Cast<Display<WorkflowWebService>>().FirstOrDefault(d => d.Value.InternalId == id);
        }

        protected override void OnSaveValue()
        {
            Display<WorkflowWebService> selected = this.uxServers.SelectedItem as Display<WorkflowWebService>;
            string id = selected == null ? string.Empty : selected.Value.InternalId;
            // No selection saves as an empty string, and a null Value counts as empty, so
            // switching between null and empty never assigns Value.
            if (!string.Equals(id, this.Value as string ?? string.Empty))
                this.Value = id;
        }

        protected override void OnReadOnlyChanged()
        {
            this.uxServers.Enabled = !this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }

    /// <summary>A two-column grid of names and values; rows without a name are left out.</summary>
    internal static class NameValueGrid
    {
        public static DataGridView Create(string nameHeader, string valueHeader)
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersVisible = false };
            // Read takes names from cell 0 and values from cell 1, so the columns must stay in
            // this order.
            grid.Columns.Add("Name", nameHeader);
            grid.Columns.Add("Value", valueHeader);
            return grid;
        }

        public static void Fill(DataGridView grid, IEnumerable<KeyValuePair<string, string>> rows)
        {
            // Clearing first makes Fill replace the rows rather than add to them.
            grid.Rows.Clear();
            foreach (KeyValuePair<string, string> row in rows)
                grid.Rows.Add(row.Key, row.Value);
        }

        public static List<KeyValuePair<string, string>> Read(DataGridView grid)
        {
            // The placeholder row shown while adding is allowed is skipped, as are rows with an
            // empty name; e.g. rows (Accept, json) and (empty, x) give one pair, and an empty
            // value cell reads as an empty string.
            return grid.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow && !string.IsNullOrEmpty(Convert.ToString(r.Cells[0].Value)))
                .Select(r => new KeyValuePair<string, string>(Convert.ToString(r.Cells[0].Value), Convert.ToString(r.Cells[1].Value) ?? string.Empty))
                .ToList();
        }
    }
}
