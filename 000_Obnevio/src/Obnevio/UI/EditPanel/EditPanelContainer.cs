using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI.Properties;

namespace Obnevio.UI.EditPanel
{
    /// <summary>How the panels of an edit panel container mark the selected one.</summary>
    public enum SelectionStyle
    {
        None,
        Border,
        LabelBackground,
        LeftBorderLabelBackground,
    }

    /// <summary>The margins, border and selection look of the panels of an edit panel container.</summary>
    public class EditPanelDisplayOptionsAttribute : Attribute
    {
        public int Border { get; set; }

        public int MarginLeft { get; set; }

        public int MarginRight { get; set; }

        public int MarginTop { get; set; }

        public int MarginBottom { get; set; }

        public SelectionStyle SelectionStyle { get; set; }

        public ToolStripRenderer TitleBarRenderer { get; set; }
    }

    /// <summary>A scrolling container of edit panels.</summary>
    public abstract class EditPanelContainer : RtlUserControl
    {
        /// <summary>Shows the panel and scrolls it into view.</summary>
        public abstract void ShowPanel(PropertyEditPanel panel);
    }

    /// <summary>A plain text edit control: the value shown through its type converter and parsed back from the text.</summary>
    public class EditTextControl : EditPanelControlBase
    {
        private readonly LfTextBox textBox = new LfTextBox();
        private bool loading;

        public EditTextControl()
        {
            this.textBox.Dock = DockStyle.Top;
            this.textBox.UseInternalContextMenu = true;
            this.textBox.TextChanged += (s, e) => { if (!this.loading) this.Save(); };
            this.Controls.Add(this.textBox);
            this.Height = this.textBox.Height;
        }

        private TypeConverter Converter
        {
            get { return this.Context != null && this.Context.PropertyDescriptor != null ? this.Context.PropertyDescriptor.Converter : TypeDescriptor.GetConverter(this.ExpectedValueType); }
        }

        protected override void LoadInternal()
        {
            this.loading = true;
            try
            {
                this.textBox.Text = this.Value == null ? string.Empty : this.Converter.ConvertToString(this.Context, System.Globalization.CultureInfo.CurrentCulture, this.Value);
            }
            finally
            {
                this.loading = false;
            }
        }

        protected override void SaveInternal()
        {
            if (this.ExpectedValueType == typeof(string) || this.ExpectedValueType == typeof(object))
            {
                this.Value = this.textBox.Text;
                return;
            }
            try
            {
                this.Value = this.Converter.ConvertFromString(this.Context, System.Globalization.CultureInfo.CurrentCulture, this.textBox.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is System.Xml.XmlException || ex.InnerException is FormatException)
            {
                // A value the type cannot take is left in the box until it becomes one.
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.textBox.ReadOnly = this.ReadOnly;
        }

        public override void EditProperty()
        {
            this.textBox.Focus();
            this.textBox.SelectAll();
        }
    }
}
