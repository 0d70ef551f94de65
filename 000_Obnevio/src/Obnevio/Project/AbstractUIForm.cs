using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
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
