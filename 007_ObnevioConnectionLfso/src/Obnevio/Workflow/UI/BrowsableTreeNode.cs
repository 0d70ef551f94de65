using System;
using System.Windows.Forms;

using Obnevio.Connection.Lfso;

using Obnevio.Workflow;

namespace Obnevio.Workflow.UI
{
	/// <summary>
	/// Tree Node class that will change picture based on state and entry type
	/// </summary>
	public class BrowsableTreeNode : System.Windows.Forms.TreeNode
	{
		#region Instance Variables

		/// <summary>
		/// Entry Type: Volume, Bound Document, etc
		/// </summary>
		private LFEntryType entryType;
		/// <summary>
		/// is this a shortcut?
		/// </summary>
		private bool isShortcut;
		/// <summary>
		/// What is the Id of it?
		/// </summary>
		private int entryId;

		/// <summary>
		/// Is this node a record folder or Record series
		/// </summary>
		private bool isRecordFolder;

		#endregion 

        #region Constructors

        /// <summary>
        /// initializes an instance of a BrowsableTreeNode
        /// </summary>
        public BrowsableTreeNode()
        {
            // A new node counts as a plain folder until told otherwise, so it is expandable and
            // SetImage picks a folder icon by default.
            this.entryType = LFEntryType.Folder;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the EntryType of this node. 
        /// </summary>
        public LFEntryType EntryType
        {
            get
            {
                return this.entryType;
            }
            set
            {
                // Each setter redraws the icon straight away, so setting several properties in a
                // row recomputes the image once per property; SetProperties sets all three fields
                // first and redraws only once.
                this.entryType = value;
                this.SetImage();
            }
        }

        /// <summary>
        /// Gets or sets whether this node is a shortcut.
        /// </summary>
        public bool IsShortcut
        {
            get
            {
                return this.isShortcut;
            }
            set
            {
                this.isShortcut = value;
                this.SetImage();
            }
        }

        /// <summary>
        /// Gets or sets whether this node is a record folder.
        /// </summary>
        public bool IsRecordFolder
        {
            get
            {
                return this.isRecordFolder;
            }
            set
            {
                this.isRecordFolder = value;
                this.SetImage();
            }
        }

        /// <summary>
        /// Gets whether this node is expandable based on its entry type.
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                // Folders and series are expandable, and so is any type not listed here; document
                // and shortcut entries never are, which is also what OnBeforeExpand relies on to
                // cancel expansion.
                return this.entryType != LFEntryType.Document &&
                    this.entryType != LFEntryType.DocumentShortcut &&
                    this.entryType != LFEntryType.FolderShortcut &&
                    this.entryType != LFEntryType.Shortcut;
            }
        }

        /// <summary>
        /// Gets whether the node is closed
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // This reads the TreeView's own expanded state, so the open or closed icon is only
                // correct if SetImage runs again after every expand and collapse.
                return !this.IsExpanded;
            }
        }

        /// <summary>
        /// Gets whether the node is neither a folder nor a series.
        /// </summary>
        public bool IsNotFolder
        {
            get
            {
                // Record folders use the Folder type with IsRecordFolder set, so they count as
                // folders here as well.
                return this.EntryType != LFEntryType.Folder && this.EntryType != LFEntryType.Series;
            }
        }

        /// <summary>
        /// Gets or sets the entry id of this node.
        /// </summary>
        public int EntryId
        {
            get
            {
                return this.entryId;
            }
            set
            {
                this.entryId = value;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the properties of this node.
        /// </summary>
        /// <param name="entryType">The entry type of this node; i.e. folder, document, etc.</param>
        /// <param name="isShortcut">Whether this node is a shortcut.</param>
        /// <param name="isRecord">Whether this node is a record folder.</param>
        public void SetProperties(LFEntryType entryType, bool isShortcut, bool isRecord)
        {
            // The fields are written directly rather than through the properties, so the icon is
            // recomputed once at the end instead of three times.
            this.entryType = entryType;
            this.isShortcut = isShortcut;
            this.isRecordFolder = isRecord;

            this.SetImage();
        }

        /// <summary>
        /// Sets the appropriate image for this node.
        /// </summary>
        public void SetImage()
        {
            // The shortcut flag picks which of the two icon tables applies; the entry type then
            // picks within that table.
            if (!this.IsShortcut)
                SetNormalImage(this);
            else
                SetShortcutImage(this);
        }
        #endregion

        #region StaticStringsForColors

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string DocumentKey = "Document";

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string DocumentShortcutKey = "DocumentShortcut";

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string FolderClosedKey = "ClosedFolder";

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string FolderOpenedKey = "OpenedFolder";

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string ShortcutOpenedKey = "OpenedShortcut";

        /// <summary>
        /// Returns key       
        /// </summary>
        public static string ShortcutClosedKey = "ClosedShortcut";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordClosedKey = "ClosedRecord";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordOpenedKey = "OpenedRecord";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordShortcutClosedKey = "ClosedRecordShortcut";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordShortcutOpenedKey = "OpenedRecordShortcut";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordSeriesClosedKey = "ClosedRecordSeries";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordSeriesOpenedKey = "OpenedRecordSeries";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordSeriesShortcutClosedKey = "ClosedRecordSeriesShortcut";

        /// <summary>
        /// Returns key
        /// </summary>
        public static string RecordSeriesShortcutOpenedKey = "OpenedRecordSeriesShortcut";
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets a shortcut to the appropriate image based on the node state.
        /// </summary>
        /// <param name="browsableTreeNode">The node to set.</param>
        private static void SetShortcutImage(BrowsableTreeNode browsableTreeNode)
        {
            // The image and selected-image keys are always set to the same value so that selecting
            // a node never changes its icon.
            if (browsableTreeNode.IsClosed)
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                    // A FolderShortcut uses the same closed icons as a folder shortcut, but it is
                    // never expandable, so in practice it only ever reaches this closed branch.
                    case LFEntryType.FolderShortcut:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.RecordShortcutClosedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordShortcutClosedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.ShortcutClosedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.ShortcutClosedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.RecordSeriesShortcutClosedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordSeriesShortcutClosedKey;
                        break;
                    // Document shortcuts get the same icon whether they are open or closed,
                    // because documents never expand.
                    case LFEntryType.Document:
                    case LFEntryType.DocumentShortcut:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.DocumentShortcutKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.DocumentShortcutKey;
                        break;
                    // Any other type, including plain Shortcut, falls back to the generic closed
                    // folder-shortcut icon.
                    default:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.ShortcutClosedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.ShortcutClosedKey;
                        break;
                }
            }
            else
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.RecordShortcutOpenedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordShortcutOpenedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.ShortcutOpenedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.ShortcutOpenedKey;
                        }

                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.RecordSeriesShortcutOpenedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordSeriesShortcutOpenedKey;
                        break;
                    // Only Document is matched here, and DocumentShortcut falls through to the
                    // default; because such nodes cannot expand, this branch is not reached for
                    // them.
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.DocumentShortcutKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.DocumentShortcutKey;
                        break;
                    default:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.ShortcutOpenedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.ShortcutOpenedKey;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets a non-shortcut entry to the appropriate image based on the node state.
        /// </summary>
        /// <param name="browsableTreeNode">The node to set.</param>
        private static void SetNormalImage(BrowsableTreeNode browsableTreeNode)
        {
            // Each key set here has to match a key registered in EntryTreeView's image list, or
            // the node is drawn without an icon.
            if (browsableTreeNode.IsClosed)
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.RecordClosedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordClosedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.FolderClosedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.FolderClosedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.RecordSeriesClosedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordSeriesClosedKey;
                        break;
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.DocumentKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.DocumentKey;
                        break;
                    // Types with no matching case fall back to the closed folder icon rather than
                    // showing no icon.
                    default:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.FolderClosedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.FolderClosedKey;
                        break;
                }
            }
            else
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.RecordOpenedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordOpenedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = BrowsableTreeNode.FolderOpenedKey;
                            browsableTreeNode.SelectedImageKey = BrowsableTreeNode.FolderOpenedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.RecordSeriesOpenedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.RecordSeriesOpenedKey;
                        break;
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.DocumentKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.DocumentKey;
                        break;
                    default:
                        browsableTreeNode.ImageKey = BrowsableTreeNode.FolderOpenedKey;
                        browsableTreeNode.SelectedImageKey = BrowsableTreeNode.FolderOpenedKey;
                        break;
                }
            }
        }

        #endregion
    }
}
