using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Project.CommandManager;
using Obnevio.UI;

namespace Obnevio.Project
{
    /// <summary>
    /// The application's main window. Derived windows prepare themselves in
    /// PreInitializeComponent (called before their own InitializeComponent), assign the command
    /// keys in AssignCommandKeys (applied to the registered commands when the window loads), and
    /// set the look of their parts through IAbstractUIFormTheme.
    /// </summary>
    public partial class AbstractUIForm : Form, IAbstractUIFormTheme
    {
        private readonly Dictionary<string, object> themeValues = new Dictionary<string, object>(StringComparer.Ordinal);

        public AbstractUIForm()
        {
            this.PreInitializeComponent();
            this.DocumentTabs.Name = "Documents";
            this.items.ItemAdded += this.OnItemAdded;
            this.items.ItemRemoved += this.OnItemRemoved;
        }

        protected virtual void PreInitializeComponent()
        {
        }

        /// <summary>Takes the bounds saved under the window's name (SaveFormPosition), when the reader is on them; on a failure the window keeps those it had.</summary>
        public virtual void LoadFormPosition(XmlReader reader)
        {
            this.LoadPosition(reader, this.Name);
        }

        public virtual void SaveFormPosition(XmlWriter writer)
        {
            this.SavePosition(writer, this.Name);
        }

        /// <summary>Reads the bounds SavePosition wrote under <paramref name="name"/>, if the reader is on them.</summary>
        protected void LoadPosition(XmlReader reader, string name)
        {
            Rectangle bounds = this.Bounds;
            FormStartPosition start = this.StartPosition;
            try
            {
                reader.MoveToContent();
                if (reader.IsStartElement(name))
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Bounds = new Rectangle(XmlConvert.ToInt32(reader.GetAttribute("X")), XmlConvert.ToInt32(reader.GetAttribute("Y")),
                        XmlConvert.ToInt32(reader.GetAttribute("Width")), XmlConvert.ToInt32(reader.GetAttribute("Height")));
                    reader.Skip();
                }
            }
            catch
            {
                this.StartPosition = start;
                this.Bounds = bounds;
                throw;
            }
        }

        protected void SavePosition(XmlWriter writer, string name)
        {
            Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            writer.WriteStartElement(name);
            writer.WriteAttributeString("X", XmlConvert.ToString(bounds.X));
            writer.WriteAttributeString("Y", XmlConvert.ToString(bounds.Y));
            writer.WriteAttributeString("Width", XmlConvert.ToString(bounds.Width));
            writer.WriteAttributeString("Height", XmlConvert.ToString(bounds.Height));
            writer.WriteEndElement();
        }

        /// <summary>Fills the key map with the keys of the commands; derived windows add theirs.</summary>
        protected virtual void AssignCommandKeys(CommandKeyMap keyMap)
        {
        }

        /// <summary>The themed value of a part, or null when the theme does not set it.</summary>
        protected object GetThemeValue(AbstractUIFormThemeComponent component, string name)
        {
            object value;
            return this.themeValues.TryGetValue(component + "." + name, out value) ? value : null;
        }

        /// <summary>Applies a themed value that changed to the part it belongs to.</summary>
        protected virtual void OnThemeChanged(AbstractUIFormThemeComponent component, string name, object value)
        {
        }

        /// <summary>The window's setup ends here: the command keys are applied and the window enabled.</summary>
        protected override void OnLoad(EventArgs e)
        {
            CommandKeyMap keyMap = new CommandKeyMap();
            this.AssignCommandKeys(keyMap);
            keyMap.Apply(BaseProject.CommandManager);
            this.Enabled = true;
            base.OnLoad(e);
        }

        /// <summary>Keys assigned to a command run it before the focused control sees them.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return BaseProject.CommandManager.ProcessKeys(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        void IAbstractUIFormTheme.SetColor(AbstractUIFormThemeComponent component, string name, Color color)
        {
            this.SetThemeValue(component, name, color);
        }

        void IAbstractUIFormTheme.SetFont(AbstractUIFormThemeComponent component, string name, Font font)
        {
            this.SetThemeValue(component, name, font);
        }

        void IAbstractUIFormTheme.SetProperty(AbstractUIFormThemeComponent component, string name, object value)
        {
            this.SetThemeValue(component, name, value);
        }

        private void SetThemeValue(AbstractUIFormThemeComponent component, string name, object value)
        {
            this.themeValues[component + "." + name] = value;
            this.OnThemeChanged(component, name, value);
        }
    }
}
