/*
 * Edits one property in an edit panel through a check box or a set of radio buttons, and declares
 * the texts a two-choice true/false editor shows. Both editors share one cycle: LoadInternal
 * copies Value into the controls and SaveInternal writes the controls back, a user's change calls
 * Save, and an outside change of the value calls Load again. A loading flag stands during
 * LoadInternal so that setting Checked there does not save the value straight back. ReadOnly
 * disables the controls rather than hiding them.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using PropertyValueChangedEventArgs = Obnevio.ComponentModel.PropertyValueChangedEventArgs;

namespace Obnevio.UI.EditPanel
{
    /// <summary>Edits a true/false property with a check box (its text given, else the property's name).</summary>
    public class EditCheckboxControl : EditPanelControlBase
    {
        private readonly AutoSizingCheckBox checkBox = new AutoSizingCheckBox();
        /// <summary>
        /// Null means the label follows the property's display name once a context arrives; an
        /// empty string keeps the label blank.
        /// </summary>
        private readonly string text;
        private bool loading;

        public EditCheckboxControl()
            : this(null)
        {
        }

        public EditCheckboxControl(string text)
        {
            this.text = text;
            this.checkBox.Dock = DockStyle.Top;
            this.checkBox.Text = text ?? string.Empty;
            // Ignored while loading, so showing a value never saves it back.
            this.checkBox.CheckedChanged += (s, e) => { if (!this.loading) this.Save(); };
            this.Controls.Add(this.checkBox);
            // Starts at the check box's height; GetHeight gives the height for a given width.
            this.Height = this.checkBox.Height;
        }

        public CheckBox CheckBox
        {
            get { return this.checkBox; }
        }

        protected override void LoadInternal()
        {
            this.loading = true;
            try
            {
                // Anything but a boxed true, including null or a value of another type, shows
                // unchecked.
                this.checkBox.Checked = this.Value is bool && (bool)this.Value;
            }
            finally
            {
                this.loading = false;
            }
        }

        protected override void SaveInternal()
        {
            this.Value = this.checkBox.Checked;
        }

        protected override void OnValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Reloads on every value change, so a change made elsewhere shows in the box.
            this.Load();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // Only a control made without text takes the property's display name.
            if (this.text == null && this.Context != null && this.Context.PropertyDescriptor != null)
                this.checkBox.Text = this.Context.PropertyDescriptor.DisplayName;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.checkBox.Enabled = !this.ReadOnly;
        }

        public override int GetHeight(int proposedWidth)
        {
            return this.checkBox.GetHeight(proposedWidth);
        }

        public override void EditProperty()
        {
            this.checkBox.Focus();
        }
    }

    /// <summary>Edits an enumeration property with one radio button per value, each named by its display name.</summary>
    public class EditRadioEnumControl : EditPanelControlBase
    {
        private readonly FlowPanel panel = new FlowPanel();
        private readonly Type enumType;
        private bool loading;

        public EditRadioEnumControl(Type enumType)
        {
            this.enumType = enumType;
            this.panel.Orientation = Orientation.Vertical;
            this.panel.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Width;
            this.panel.Dock = DockStyle.Top;
            // One radio per value from Enum.GetValues, in that order; each Tag holds the boxed
            // value, so loading and saving match by Equals.
            foreach (object value in Enum.GetValues(enumType))
            {
                AutoSizingRadioButton radio = new AutoSizingRadioButton();
                radio.Text = EnumText(enumType, value);
                radio.Tag = value;
                radio.CheckedChanged += this.HandleCheckedChanged;
                this.panel.Controls.Add(radio);
            }
            this.Controls.Add(this.panel);
            // The control's height follows the panel as it reflows.
            this.panel.HeightChanged += (s, e) => this.Height = this.panel.Height;
        }

        /// <summary>
        /// Picks DisplayName first, then Description, then the member name; e.g. a value with only
        /// a Description of "Large" shows "Large".
        /// </summary>
        internal static string EnumText(Type enumType, object value)
        {
            // When ToString gives no single member name, GetField finds nothing and the name
            // itself is shown.
            FieldInfo field = enumType.GetField(value.ToString());
            DisplayNameAttribute display = field == null ? null : (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
            if (display != null)
                return display.DisplayName;
            DescriptionAttribute description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return this.enumType; }
        }

        protected override void LoadInternal()
        {
            this.loading = true;
            try
            {
                foreach (RadioButton radio in this.panel.Controls)
                    radio.Checked = Equals(radio.Tag, this.Value);
            }
            finally
            {
                this.loading = false;
            }
        }

        protected override void SaveInternal()
        {
            // With none checked Value is left as it was.
            foreach (RadioButton radio in this.panel.Controls)
                if (radio.Checked)
                    this.Value = radio.Tag;
        }

        private void HandleCheckedChanged(object sender, EventArgs e)
        {
            // Only the radio becoming checked saves; the one losing its check also raises
            // CheckedChanged and is skipped, so one click saves once.
            if (!this.loading && ((RadioButton)sender).Checked)
                this.Save();
        }

        protected override void OnValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            foreach (Control radio in this.panel.Controls)
                radio.Enabled = !this.ReadOnly;
        }

        public override int GetHeight(int proposedWidth)
        {
            return this.panel.GetHeight(proposedWidth);
        }

        public override void EditProperty()
        {
            // Focus goes to the checked radio; with none checked, the base behaviour applies.
            foreach (RadioButton radio in this.panel.Controls)
                if (radio.Checked)
                {
                    radio.Focus();
                    return;
                }
            base.EditProperty();
        }
    }
}

namespace Obnevio.UI.EditPanel.EditRadioBooleanControl
{
    /// <summary>Gives the texts that stand for true and false when a true/false property is edited with two choices.</summary>
    public interface IDesigner
    {
        string TrueValueText { get; }

        string FalseValueText { get; }
    }
}
