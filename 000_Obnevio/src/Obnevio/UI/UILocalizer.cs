using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Obnevio.UI
{
    /// <summary>
    /// Translates the texts of a form by hand: lists the texts of its controls and tool strip
    /// items by their name path, takes a translation of each, keeps the translations of the
    /// language given in its dictionary file (the file CreateDictionaryFile names for the language
    /// and the manual method) and puts them on the form.
    /// </summary>
    public abstract class UILocalizer : Form
    {
        private const string TranslationMethod = "manual";
        private const string SubfolderName = "Localization";
        private readonly Dictionary<string, Action<string>> setters = new Dictionary<string, Action<string>>();
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        private readonly TextBox language = new TextBox { Text = CultureInfo.CurrentUICulture.Name, Width = 80 };

        protected UILocalizer(Form baseForm)
        {
            this.BaseForm = baseForm;
            this.Text = baseForm.Text;
            this.Size = new System.Drawing.Size(700, 500);
            this.grid.Columns.Add("Name", "Name");
            this.grid.Columns.Add("Text", "Text");
            this.grid.Columns.Add("Translation", "Translation");
            this.grid.Columns[0].ReadOnly = this.grid.Columns[1].ReadOnly = true;
            Button load = new Button { Text = "Load" }, apply = new Button { Text = "Apply" };
            load.Click += (s, e) => this.LoadDictionary();
            apply.Click += (s, e) => this.ApplyDictionary();
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { this.language, load, apply });
            this.Controls.AddRange(new Control[] { this.grid, top });
            this.Collect(baseForm, baseForm.Name);
        }

        /// <summary>The form whose texts are translated.</summary>
        public Form BaseForm { get; private set; }

        /// <summary>The path of the dictionary file of the language and translation method, in the subfolder of the settings.</summary>
        protected abstract string CreateDictionaryFile(string language, string translationMethod, string subfolderName);

        /// <summary>Takes the translations of the language from its dictionary file (a text without one there loses its translation).</summary>
        public void LoadDictionary()
        {
            string file = this.CreateDictionaryFile(this.language.Text, TranslationMethod, SubfolderName);
            Dictionary<string, string> translations = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement text in document.DocumentElement.ChildNodes.OfType<XmlElement>())
                    translations[text.GetAttribute("name")] = text.InnerText;
            }
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                string translation;
                row.Cells[2].Value = translations.TryGetValue((string)row.Cells[0].Value, out translation) ? translation : null;
            }
        }

        /// <summary>Keeps the translations in the language's dictionary file and puts them on the form.</summary>
        public void ApplyDictionary()
        {
            this.grid.EndEdit();
            using (XmlWriter writer = XmlWriter.Create(this.CreateDictionaryFile(this.language.Text, TranslationMethod, SubfolderName), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("dictionary");
                writer.WriteAttributeString("language", this.language.Text);
                foreach (DataGridViewRow row in this.grid.Rows)
                {
                    string path = (string)row.Cells[0].Value, translation = row.Cells[2].Value as string;
                    if (string.IsNullOrEmpty(translation))
                        continue;
                    writer.WriteStartElement("text");
                    writer.WriteAttributeString("name", path);
                    writer.WriteString(translation);
                    writer.WriteEndElement();
                    this.setters[path](translation);
                }
                writer.WriteEndElement();
            }
        }

        private void Collect(Control control, string path)
        {
            this.Add(path, control.Text, t => control.Text = t);
            foreach (Control child in control.Controls)
                this.Collect(child, path + "." + child.Name);
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                foreach (ToolStripItem item in strip.Items)
                    this.Collect(item, path + "." + item.Name);
        }

        private void Collect(ToolStripItem item, string path)
        {
            this.Add(path, item.Text, t => item.Text = t);
            ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
            if (dropDown != null)
                foreach (ToolStripItem child in dropDown.DropDownItems)
                    this.Collect(child, path + "." + child.Name);
        }

        private void Add(string path, string text, Action<string> set)
        {
            if (string.IsNullOrEmpty(text) || this.setters.ContainsKey(path))
                return;
            this.setters[path] = set;
            this.grid.Rows.Add(path, text, null);
        }
    }
}
