using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Project.TabbedUI
{
    /// <summary>
    /// A main window whose documents stand in tabs filling the space that menus, toolbars and
    /// tool windows leave. The theme's document tab colors and fonts apply to that tab strip.
    /// </summary>
    public class TabbedUIForm : AbstractUIForm
    {
        private readonly TabControl documents = new TabControl();

        public TabbedUIForm()
        {
            this.documents.Dock = DockStyle.Fill;
            this.documents.Name = "Documents";
            this.Controls.Add(this.documents);
        }

        /// <summary>The tabs of the open documents.</summary>
        public TabControl Documents
        {
            get { return this.documents; }
        }

        protected override void OnThemeChanged(AbstractUIFormThemeComponent component, string name, object value)
        {
            if (component == AbstractUIFormThemeComponent.Root && name == "TabbedMdiRootContainerBackgroundFill")
                this.documents.BackColor = (Color)value;
            else if (component == AbstractUIFormThemeComponent.Primary && name == "TabStripTabSelectedFont")
                this.documents.Font = (Font)value;
            else if (component == AbstractUIFormThemeComponent.Primary && name == "TabStripTabSelectedForeColor")
                this.documents.ForeColor = (Color)value;
            base.OnThemeChanged(component, name, value);
        }
    }
}
