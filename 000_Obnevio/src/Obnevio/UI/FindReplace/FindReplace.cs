using System.Windows.Forms;

namespace Obnevio.UI.FindReplace
{
    /// <summary>A window of a find manager.</summary>
    public interface ILFControlWindowBase
    {
        Control Control { get; }
    }

    /// <summary>The window where text is looked for (in a scope of <typeparamref name="TScope"/>) and its results shown.</summary>
    public interface IFindReplaceResults : IBackendItem, ILFControlWindowBase
    {
        ToolStripRenderer ToolStripRenderer { get; set; }
    }

    public interface IFindReplaceManager<TScope>
    {
        IFindReplaceResults ResultsControl { get; }

        /// <summary>The window holding the text to find.</summary>
        ILFControlWindowBase FindControl { get; }

        /// <summary>Shows the window, ready for the text to find.</summary>
        void ShowFind();
    }
}
