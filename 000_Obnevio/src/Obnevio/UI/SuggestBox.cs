using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A list of suggestions (tokens) that pops up over a window while text is typed.</summary>
    public class SuggestBox : ListBox
    {
        /// <summary>The images of the suggestions.</summary>
        public ImageList ImageList { get; set; }

        /// <summary>The text that, typed, opens the list.</summary>
        public string PopupKey { get; set; }
    }

    /// <summary>A window that holds a suggestion list for its text boxes.</summary>
    public interface ISuggestBoxContainer
    {
        SuggestBox SuggestBox { get; }
    }
}
