using System.Drawing;

namespace Obnevio.Workflow.UI
{
    /// <summary>The colors of the designer's property panels and the windows around them.</summary>
    public static class PropertiesTheme
    {
        public static readonly Color OffWhiteBackground = Color.FromArgb(255, 250, 250, 250);

        /// <summary>The background of a properties pane: that of the "Properties" theme.</summary>
        public static Color PanelBackground
        {
            get { return ((Obnevio.UI.EditPanel.IEditPanelTheme)Obnevio.UI.Theme.GetTheme("Properties")).PanelBackColor; }
        }
    }
}
