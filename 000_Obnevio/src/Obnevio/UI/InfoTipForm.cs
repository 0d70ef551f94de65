using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// The tips shown at start-up: one tip at a time (its text loaded when shown), with previous
    /// and next buttons and the choice to show the tips at start-up.
    /// </summary>
    public class InfoTipForm : Form
    {
        private readonly List<KeyValuePair<string, Func<string, string>>> tips = new List<KeyValuePair<string, Func<string, string>>>();
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DialogFont.FontFamily, 11f, FontStyle.Bold) };
        private readonly TextBox text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, BorderStyle = BorderStyle.None };
        private readonly CheckBox showOnStartup = new CheckBox { Text = "Show tips at startup", AutoSize = true };
        private readonly Button previous = new Button { Text = "<" }, next = new Button { Text = ">" }, close = new Button { Text = "Close", DialogResult = DialogResult.OK };
        private int current;

        public InfoTipForm()
        {
            this.Size = new Size(480, 300);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { this.close, this.next, this.previous, this.showOnStartup });
            this.Controls.Add(this.text);
            this.Controls.Add(this.title);
            this.Controls.Add(buttons);
            this.AcceptButton = this.CancelButton = this.close;
            this.previous.Click += (s, e) => this.NavigateTo(this.current - 1);
            this.next.Click += (s, e) => this.NavigateTo(this.current + 1);
        }

        /// <summary>Orders the tips by their IDs; in the order added when not set.</summary>
        public IComparer<string> TipComparer { get; set; }

        /// <summary>The text put before each tip's number in the title.</summary>
        public string TitlePrefix { get; set; }

        public bool ShowInfoTipsOnStartup
        {
            get { return this.showOnStartup.Checked; }
            set { this.showOnStartup.Checked = value; }
        }

        public int InfoTipCount
        {
            get { return this.tips.Count; }
        }

        /// <summary>The index of the tip shown.</summary>
        public int CurrentTipIndex
        {
            get { return this.current; }
        }

        /// <summary>Adds a tip whose text the loader gives for its ID when it is shown.</summary>
        public void AddTip(string category, string id, Func<string, string> loader)
        {
            this.tips.Add(new KeyValuePair<string, Func<string, string>>(id, loader));
            if (this.TipComparer != null)
                this.tips.Sort((a, b) => this.TipComparer.Compare(a.Key, b.Key));
        }

        /// <summary>Shows the tip of the index, wrapping around at either end.</summary>
        public void NavigateTo(int index)
        {
            if (this.tips.Count == 0)
                return;
            this.current = ((index % this.tips.Count) + this.tips.Count) % this.tips.Count;
            KeyValuePair<string, Func<string, string>> tip = this.tips[this.current];
            this.title.Text = (this.TitlePrefix ?? string.Empty) + " " + (this.current + 1) + "/" + this.tips.Count;
            this.text.Text = tip.Value(tip.Key) ?? string.Empty;
        }
    }

    /// <summary>The about box of an application: its image, product name, version and copyright, from its assembly.</summary>
    public class About : Form
    {
        public About(Assembly assembly, Image image)
        {
            this.Text = "About " + Application.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Size = new Size(420, 280);
            string copyright = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false).OfType<AssemblyCopyrightAttribute>().Select(a => a.Copyright).FirstOrDefault();
            Label info = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(8),
                Text = string.Join(Environment.NewLine, new[] { Application.ProductName, "Version " + assembly.GetName().Version, copyright }.Where(s => !string.IsNullOrEmpty(s)))
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            this.Controls.Add(info);
            if (image != null)
                this.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Top, Height = Math.Min(image.Height, 120), SizeMode = PictureBoxSizeMode.Zoom });
            this.Controls.Add(ok);
            this.AcceptButton = this.CancelButton = ok;
        }
    }

    public static class ComboBoxExtensions
    {
        /// <summary>Makes the box as wide as its widest item (and its drop-down button).</summary>
        public static void AutoSizeComboBox(this ComboBox comboBox)
        {
            int width = 0;
            foreach (object item in comboBox.Items)
                width = Math.Max(width, TextRenderer.MeasureText(comboBox.GetItemText(item), comboBox.Font).Width);
            comboBox.Width = width + SystemInformation.VerticalScrollBarWidth + 8;
        }
    }
}
