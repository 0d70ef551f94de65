/*
 * Edits an address as five labelled text boxes and gives its value as one XML element. The Value
 * getter joins the non-blank boxes into attributes, and the setter parses the XML through
 * AddressField and fills the boxes. prevValue holds the last value reported, so each text change
 * raises ValueCommitted with the old and new value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Obnevio.UI;

namespace Obnevio.Workflow.UI.FieldControls
{
    /// <summary>
    /// The editor of an address field: one box per part (Street, City, State, Zip, Country); its value is the XML
    /// that AddressField reads (one element, a part per attribute, blank parts left out). Every change of a part
    /// commits the value.
    /// </summary>
    public class AddressFieldControl : FlowLayoutPanel, MultivaluedControl.IValueControl
    {
        /// <summary>
        /// The order must match the texts array in the setter, which is indexed alongside this one;
        /// each part is also its box's Name.
        /// </summary>
        private static readonly string[] Parts = { "Street", "City", "State", "Zip", "Country" };
        private string prevValue;

        public AddressFieldControl()
        {
            this.AutoSize = true;
            foreach (string part in Parts)
            {
                // The box's Name is the part, so Controls[part] finds the box rather than its
                // label, which has no Name.
                LfTextBox box = new LfTextBox { Name = part, Width = 150 };
                this.Controls.Add(new Label { Text = part, AutoSize = true, Anchor = AnchorStyles.Left });
                this.Controls.Add(box);
                box.TextChanged += (sender, e) =>
                {
                    this.ValueCommitted?.Invoke(this, new ChangedEventArgs<string>(this.prevValue, this.Value));
                    this.ValueModified?.Invoke(this, EventArgs.Empty);
                    // prevValue is updated only after both events, so handlers still see the old
                    // value in ValueCommitted.
                    this.prevValue = this.Value;
                };
                box.KeyDown += (sender, e) => this.KeyPressed?.Invoke(this, e);
            }
        }

        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

        public event EventHandler ValueModified;

        public event KeyEventHandler KeyPressed;

        MultivaluedItem MultivaluedControl.IValueControl.Parent { get; set; }

        public string Value
        {
            get
            {
                // Example: Street "1 Main" and City "Oslo", the rest blank, give <Address
                // Street="1 Main" City="Oslo" />; five blank boxes give an empty string.
                XElement address = new XElement("Address", Parts.Where(part => this.Controls[part].Text.Length > 0)
                                                               .Select(part => new XAttribute(part, this.Controls[part].Text)));
                return address.HasAttributes ? address.ToString() : string.Empty;
            }
            set
            {
                AddressField address = new AddressField();
                // A null or empty value skips LoadXml, so the boxes take what a new AddressField
                // holds, with null parts shown as empty text.
                if (!string.IsNullOrEmpty(value))
                    address.LoadXml(value);
                string[] texts = { address.Street, address.City, address.State, address.Zip, address.Country };
                for (int i = 0; i < Parts.Length; i++)
                    this.Controls[Parts[i]].Text = texts[i] ?? string.Empty;
                this.prevValue = this.Value;
            }
        }
    }
}
