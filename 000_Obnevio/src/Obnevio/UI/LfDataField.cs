using System;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// Edits the data of a picture (binary) field as the text that gives it: the path of a file
    /// (the button picks one) or tokens. ValidateData tells of a value taken: the box left after a
    /// change, or a file picked.
    /// </summary>
    public class LfDataField : UserControl
    {
        private readonly TextBox text = new TextBox { Dock = DockStyle.Fill };
        private readonly Button browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 24 };
        private bool changed;

        public LfDataField()
        {
            this.text.TextChanged += (s, e) => this.changed = true;
            this.text.Validated += (s, e) =>
            {
                if (this.changed)
                    this.OnValidateData();
            };
            this.browse.Click += this.HandleBrowseClick;
            this.Controls.Add(this.text);
            this.Controls.Add(this.browse);
            this.Height = this.text.PreferredHeight;
        }

        public event EventHandler ValidateData;

        /// <summary>The field's data as text.</summary>
        public object FieldValue
        {
            get { return this.text.Text; }
            set
            {
                this.text.Text = Convert.ToString(value);
                this.changed = false;
            }
        }

        protected virtual void OnValidateData()
        {
            this.changed = false;
            this.ValidateData?.Invoke(this, EventArgs.Empty);
        }

        private void HandleBrowseClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                this.text.Text = dialog.FileName;
                this.OnValidateData();
            }
        }
    }
}
