using System;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents parameters passed to the browse dialog.
    /// </summary>
    /// <example>
    /// <code language="cs" source="..\Examples\FolderDlgExamples.cs"/>
    /// </example>
    public class FolderBrowserOptions
    {
        /// <summary>
        /// Set here so that FoldersOnly defaults to true; a plain auto-property would default to
        /// false.
        /// </summary>
        private bool foldersOnly = true;
        /// <summary>
        /// Left at false, so the dialog returns a path rather than an entry ID unless the caller
        /// opts in.
        /// </summary>
        private bool returnEntryId;

        /// <summary>
        /// Initial path to use in the browse dialog, such as "\\tasks". The default is "\".
        /// </summary>
        public string InitialPath { get; set; }

        /// <summary>
        /// Determines whether to display only folders in the browse dialog, or also documents. The default is true.
        /// </summary>
        public bool FoldersOnly
        {
            // Backing field kept so that the true default holds without a constructor.
            get { return foldersOnly; }
            set { foldersOnly = value; }
        }

        /// <summary>
        /// Determines whether to return the entry ID as the selected location instead of the full path. The default is false.
        /// </summary>
        public bool ReturnId
        {
            get { return returnEntryId; }
            set { returnEntryId = value; }
        }

        /// <summary>
        /// Gets the full path of the entry selected by the user (if OK is pressed).
        /// </summary>
        public string ResultPath { get; set; }

        /// <summary>
        /// Gets and sets window object that owns the dialog.
        /// </summary>
        public IWin32Window ParentWindow { get; set; }

        /// <summary>
        /// Gets the exception if the dialog throws an exception.
        /// </summary>
        public Exception Error { get; set; }

        /// <summary>
        /// Gets and sets hot key behavior based on the direction of the frames window. The default is
        /// <see cref="F:System.Windows.Forms.RightToLeft.Yes"/> if the <see cref="P:System.Windows.Forms.Form.RightToLeftLayout"/> property is true;
        /// otherwise, <see cref="F:System.Windows.Forms.RightToLeft.No"/>.
        /// </summary>
        public RightToLeft RightToLeft { get; set; }

        /// <summary>
        /// Gets and sets the HTML Help topic. The default is an empty string. The value of this property
        /// will be appended to the path of the Obnevio Connection Manager documentation.
        /// </summary>
        public string HelpTopic { get; set; }
    }

    /// <summary>
    /// Represents the results of the dialog.
    /// </summary>
    /// <example>
    /// <code language="cs" source="..\Examples\FolderDlgExamples.cs"/>
    /// </example>
    public class FolderBrowserResults
    {
        /// <summary>
        /// Gets the result from the dialog to determine whether "OK" or "Cancel" was selected.
        /// </summary>
        public DialogResult Result { get; set; }

        /// <summary>
        /// Gets the full path that the user selected. Includes the entry name at the end of the full path.
        /// Users can edit this textbox. For example, "\Documents\My Documents".
        /// </summary>
        public string SelectedPath { get; set; }

        /// <summary>
        /// Gets the entry ID that the user selected.
        /// </summary>
        public int SelectedEntryId { get; set; }

        /// <summary>
        /// Determines whether the user selected the same folder as the initial path.
        /// This property will return true if the user pressed "OK" 
        /// without selecting a different folder than the initial path.
        /// </summary>
        public bool SameAsInitialPath { get; set; }

        /// <summary>
        /// Gets the entry object that the user selected.
        /// </summary>
        public ILFEntry SelectedEntry { get; set; }

        /// <summary>
        /// Gets the exception if the dialog throws an exception.
        /// </summary>
        public Exception Error { get; set; }
    }
}
