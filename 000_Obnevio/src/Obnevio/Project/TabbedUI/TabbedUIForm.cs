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
        protected override void OnThemeChanged(AbstractUIFormThemeComponent component, string name, object value)
        {
            if (component == AbstractUIFormThemeComponent.Root && name == "TabbedMdiRootContainerBackgroundFill")
                this.DocumentTabs.BackColor = (Color)value;
            else if (component == AbstractUIFormThemeComponent.Primary && name == "TabStripTabSelectedFont")
                this.DocumentTabs.Font = (Font)value;
            else if (component == AbstractUIFormThemeComponent.Primary && name == "TabStripTabSelectedForeColor")
                this.DocumentTabs.ForeColor = (Color)value;
            base.OnThemeChanged(component, name, value);
        }
    }
}
