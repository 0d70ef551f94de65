using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Obnevio.Connection.Lfso;
using Obnevio.Connection.Properties;

using Obnevio.Workflow;

using Obnevio.RepositoryAccess;

using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    using Resources = Obnevio.Connection.Properties.Resources;

	/// <summary>
	/// A tree of repository entries that loads each folder's children on demand: an unopened folder
	/// holds a single "loading" placeholder child until it is first expanded.
	/// </summary>
	public class EntryTreeView : System.Windows.Forms.TreeView
	{
		/// <summary>
		/// Constant for the eraseBackground message. This messages erases the background of the
		/// control.
		/// </summary>
		public const int EraseBackground = 0x0014;

		/// <summary>
		/// A regular nonexpandable placeholder node with no parent.
		/// </summary>
		private static TreeNode PlaceHolder = new TreeNode(CommonWorkflowStrings.LoadingDotDotDot);

		/// <summary>
		/// Represents the dataabse we are connected to.
		/// </summary>
		private LFDatabase database;

		/// <summary>
		/// Gets or sets the starting entry Id.
		/// </summary>
		private int startingEntryId;

		/// <summary>
		/// Indicates whether or not to show documents.
		/// </summary>
		private bool showDocuments;

		/// <summary>
		/// The container owns the image list, so it is disposed together with this control.
		/// </summary>
		System.ComponentModel.IContainer components;

		ImageList imageList = new ImageList();

		/// <summary>
		/// Indicates whether or not to detect grandchildren.
		/// </summary>
		private bool autoDetectChildren = true;

		#region EntryTreeView Constructor
		/// <summary>
		/// Initializes an instance of an EntryTreeView.
		/// </summary>
		public EntryTreeView()
		{
            this.InitializeComponent();
            // Keeping the selection highlighted when focus leaves the tree lets the selected path
            // stay visible next to other controls.
            this.HideSelection = false;
			this.DoubleBuffered = true;
            // set image list and initialize props.
            this.IntializeImageList();
            // Until AddRootNode is called, the tree points at entry 1.
            this.startingEntryId = 1;
        }

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the startingEntryId, the entry id of the child folder the tree view is showing.
        /// This value is within the range of [1, 2147483647].
        /// </summary>
        [Browsable(false)]
        public int StartingEntryId
        {
            get
            {
                return this.startingEntryId;
            }
        }

		/// <summary>
		/// Gets the LFDatabase object.
		/// </summary>
		[Browsable(false)]
		public LFDatabase Database
		{
			get
			{
                return this.database;
			}
		}

		/// <summary>
        /// Gets or sets whether or not the tree will detect grandchildren.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(true)]
		public bool AutoDetectChildren
		{
			get
			{
				return this.autoDetectChildren;
			}
			set
			{
				this.autoDetectChildren = value;
			}
		}

		/// <summary>
        /// Gets or sets whether or not the entry tree view shows documents.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool ShowDocuments
        {
            get
            {
                return this.showDocuments;
            }
            set
            {
                this.showDocuments = value;
            }
        }
		#endregion Public Properties

		#region Public Methods

        /// <summary>
        /// Adds the root node.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <param name="startingEntry">The starting entry.</param>
        /// <param name="initialPath">The initial path.</param>
		public void AddRootNode( LFDatabase database, int startingEntry, string initialPath )
		{
			if( database == null )
			{
				throw WER.NewArgumentNullException("database");
			}

			this.database = database;
			this.startingEntryId = startingEntry;

			// The starting entry is fetched only to copy its type and shortcut flag, and is not
			// disposed here.
			ILFEntry entry = database.GetEntryById( startingEntry );
			BrowsableTreeNode node = new BrowsableTreeNode();
			node.EntryType = entry.EntryType;
			node.EntryId = startingEntry;
			// The root is labelled with the repository name rather than the entry's own name.
			node.Text = this.database.DatabaseName;
			node.IsShortcut = entry.IsShortcut;

			// Children are loaded before the root is added so that the tree has something to draw
			// straight away.
			this.EnumerateChildren( node );
			this.Nodes.Add( node );

            node.Expand();

            // load node's children
            if (!String.IsNullOrEmpty(initialPath) && initialPath != "\\")
            {
                // Splitting on backslashes gives empty parts for leading, trailing or doubled
                // separators; those are skipped below. For example "\A\B" splits into "", "A" and
                // "B".
                string[] parts = initialPath.Split('\\');
                TreeNode parent = node;
                // traverse each subdirectory
                foreach (string part in parts)
                {
                    if (part != "\\" && !string.IsNullOrEmpty(part))
                    {
                        // now loop through all the nodes
                        foreach (TreeNode current in parent.Nodes)
                        {
                            // if this name == part, we found a match
                            // and need to get this node's children
                            if (string.Equals(current.Text, part, System.StringComparison.OrdinalIgnoreCase))
                            {
                                // we need to get the children of this node
                                parent = current;
                                // A name that matches a document or shortcut stops the search at
                                // that node; its children are never listed.
                                if (!((BrowsableTreeNode)parent).IsExpandable)
                                {
                                    // This only ends the inner loop, so later parts of the path
                                    // are still searched, but among the children of this
                                    // non-expandable node.
                                    break;
                                }
                                this.EnumerateChildren((BrowsableTreeNode)parent);
                                break;
                            }
                        }
                    }
                }

                // Select and expand the last directory in initialPath            
                if (parent != null)
                {
                    // When no part matches, parent is still the root, so a path that does not
                    // exist leaves the root selected.
                    this.SelectedNode = parent;
                    parent.Expand();
                    parent.EnsureVisible();
                }                
            }
            else // no path selected; select root node
            {
                this.SelectedNode = node;
            }
		}

		#endregion

		#region Task Pane Event Handlers

		/// <summary>
		/// Called before a node expands; loads its children when they have not been loaded yet.
		/// </summary>
		/// <param name="e">Event Arguments.</param>
        protected override void OnBeforeExpand ( TreeViewCancelEventArgs e )
		{
			BrowsableTreeNode node = e.Node as BrowsableTreeNode;
			// The cast above yields null for a node that is not a BrowsableTreeNode; every node
			// this tree adds is one.
			if( !node.IsExpandable )
			{
				// Cancel
				e.Cancel = true;
				return;
			}
			// expand the node
			if( node.Nodes.Count == 1 && node.Nodes[ 0 ].Text == PlaceHolder.Text )
			{
				node.Nodes.Clear();

				TreeNode cur = this.SelectedNode;

				this.EnumerateChildren( node );

				node.Expand();

				// Clearing and refilling the children can move the selection, so it is put back to
				// the node that was selected before.
				if( node == cur )
				{
					// the node selection changed when it shouldnt have
					this.SelectedNode = cur;
				}
			}

			base.OnBeforeExpand (e);
		}

		protected override void OnAfterExpand ( TreeViewEventArgs e )
		{
			base.OnAfterExpand (e);

			BrowsableTreeNode node = e.Node as BrowsableTreeNode;
			// The icon is refreshed after the base handler runs, once IsExpanded already reports
			// the new state.
			node.SetImage();
		}

		protected override void OnAfterCollapse (TreeViewEventArgs e)
		{
			base.OnAfterCollapse (e);

			BrowsableTreeNode node = e.Node as BrowsableTreeNode;
            node.SetImage();
        }

		[System.Diagnostics.DebuggerStepThroughAttribute()]
		protected override void WndProc( ref System.Windows.Forms.Message m )
		{
			// Dropping the erase-background message, together with double buffering, keeps the
			// tree from flickering while it redraws.
			if( m.Msg == EraseBackground )
			{
				//Don't let the alphablend bitmap flash wnd erase it for drawing.
				m.Msg = 0x0000;
			}
			base.WndProc(ref m);
		}

		#endregion Task Pane Event Handlers

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose( disposing );
        }
		#endregion Dispose

		#region Private Methods

		private static TreeNode ClonePlaceholder()
		{
			return new TreeNode( PlaceHolder.Text );
		}

		private void EnumerateChildren(BrowsableTreeNode entryNode)
		{
			// This entry is disposed in the finally block even when it is only used to reach the
			// parent folder.
			ILFEntry entry = this.database.GetEntryById( entryNode.EntryId );
			ILFFolder m_folder = null;
			LFEntryListing listing = null;
			LFEntryListingParams paramsForList = this.database.CreateEntryListingParams();

			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Always get 'folder' for entry listing
				if(entryNode.EntryType == LFEntryType.Folder || entryNode.EntryType == LFEntryType.Series)
				{
					m_folder = ( ILFFolder )this.database.GetEntryById( entryNode.EntryId );
				}
				else
				{
					// For an entry that is not a folder, the listing comes from its parent folder,
					// so it is the siblings that get listed.
					m_folder = entry.ParentFolder;
				}

				// Name is added twice. The tooltip below reads column 2 by position, so reordering
				// or removing these columns changes what the tooltip shows.
				paramsForList.AddStandardColumn( LFColumnType.Name );
				paramsForList.AddStandardColumn( LFColumnType.Id );
				paramsForList.AddStandardColumn( LFColumnType.DisplayName );
				paramsForList.AddStandardColumn( LFColumnType.Flags );
				paramsForList.AddStandardColumn( LFColumnType.LinkTo );
				paramsForList.AddStandardColumn( LFColumnType.HasChildFolders );
				paramsForList.AddStandardColumn( LFColumnType.Name );
				paramsForList.AddStandardColumn( LFColumnType.EntryType );

				// includes shortcuts in the list.
				paramsForList.IncludeShortcuts = true;

				// Only include the documents in the list when they are shown
				if(this.ShowDocuments)
				{
					paramsForList.EntryFilter = LFEntryFilter.All;
				}
				else
				{
					paramsForList.EntryFilter = LFEntryFilter.Folders;
				}

				// The listing is requested in batches of 100; this number does not limit how many
				// rows are read.
				listing = m_folder.GetEntryListing( paramsForList, 100 );

				// don't let the tree update
				BeginUpdate();
				// remove the placeholder node
				entryNode.Nodes.Clear();

				// start at 1, not 0
				for(int i = 1; i <= listing.RowCount; i++)
				{
					BrowsableTreeNode node = new BrowsableTreeNode();
					ILFEntry eTmp = null;

					try
					{
						LFEntryFlag flags = ( LFEntryFlag )listing.GetDatumByColType(i, LFColumnType.Flags);
						LFEntryType type = ( LFEntryType )listing.GetDatumByColType(i, LFColumnType.EntryType);
						node.EntryId = ( int )listing.GetDatumByColType(i, LFColumnType.Id);
						try
						{
							eTmp = this.database.GetEntryById( node.EntryId );
						}
						catch
						{
							// An entry that cannot be opened is left out of the tree without any
							// message.
							continue;
						}

						node.ToolTipText = listing.GetDatumAsString( i, 2 );
						node.Text = listing.GetDatumByColTypeAsString( i, LFColumnType.DisplayName );
						// A shortcut node takes the type of the entry it points to, so it gets the
						// right icon and IsExpandable returns false for it.
						if(type == LFEntryType.Shortcut)
						{
							// get the type of the shortcut
							ILFShortcut shortcut = ( ILFShortcut )eTmp;
							switch(shortcut.EntryReferencedType)
							{
								case LFEntryType.Document:
									node.EntryType = LFEntryType.DocumentShortcut;
									break;
								case LFEntryType.Folder:
								case LFEntryType.Series:
									node.EntryType = LFEntryType.FolderShortcut;
									break;
								default:
									node.EntryType = LFEntryType.Shortcut;
									break;
							}
						}
						else if((flags & LFEntryFlag.Folder) == LFEntryFlag.Folder)
						{
							if((flags & LFEntryFlag.RecordSeries) == LFEntryFlag.RecordSeries)
							{
								node.EntryType = LFEntryType.Series;
							}
							else if((flags & LFEntryFlag.RecordFolder) == LFEntryFlag.RecordFolder)
							{
								node.EntryType = LFEntryType.Folder;
								node.IsRecordFolder = true;
							}
							else
							{
								node.EntryType = LFEntryType.Folder;
							}
						}
						else
						{
							node.EntryType = LFEntryType.Document;
						}

						// shortcuts check
						node.IsShortcut = (listing.GetDatumByColType(i, LFColumnType.LinkTo) != DBNull.Value);

						// Check to see if they have grandchildren so the TreeView
						// shows the + next to child folders. We won't do this for
						// Folder shortcuts.
						if( (bool)listing.GetDatumByColType( i, LFColumnType.HasChildFolders )
						    && (flags & LFEntryFlag.Folder) == LFEntryFlag.Folder
						    && node.EntryType != LFEntryType.FolderShortcut )
						{
							// dummy node to indicate to user node can be expandable, but
							// we dont want to retrieve the actual child until the user
							// clicks on the plus sign.
							node.Nodes.Add( ClonePlaceholder() );
						}
					
						entryNode.Nodes.Add( node );
					}
					catch (System.Exception e)
					{
						// The node's details are attached to the exception so that one bad row is
						// logged and the rest of the listing still loads.
						e.Data[ "Entry Id" ] = node.EntryId;
						e.Data[ "Entry Type" ] = node.EntryType;
						e.Data[ "Entry Name" ] = node.Text;

						ExceptionHandler.DiagnosticException(e);
					}
					finally
					{
						if( eTmp != null )
						{
							eTmp.Dispose();
						}
					}
				}
			}
			catch(System.Exception e)
			{
				// Any failure in the listing as a whole is shown to the user, and the node keeps
				// whatever children were added before the failure.
				Obnevio.UI.RtlMessageBox.Show(this, e.Message, "Obnevio Workflow", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if( listing != null )
				{
					listing.Dispose();
				}
				if( m_folder != null )
				{
					m_folder.Dispose();
				}
				if( entry != null )
				{
					entry.Dispose();
				}
				Cursor.Current = System.Windows.Forms.Cursors.Default;
				this.EndUpdate();
			}
		}

		private void IntializeImageList()
		{
			imageList.Images.Add (BrowsableTreeNode.FolderClosedKey, Resources.FolderClosed16);
			imageList.Images.Add (BrowsableTreeNode.FolderOpenedKey, Resources.FolderOpen16);
			imageList.Images.Add (BrowsableTreeNode.RecordClosedKey, Resources.RecordFolder16);
			imageList.Images.Add (BrowsableTreeNode.RecordOpenedKey, Resources.RecordFolderOpen16);
			imageList.Images.Add (BrowsableTreeNode.RecordSeriesClosedKey, Resources.RecordSeries16);
			imageList.Images.Add (BrowsableTreeNode.RecordSeriesOpenedKey, Resources.RecordSeriesOpen16);
			imageList.Images.Add (BrowsableTreeNode.RecordSeriesShortcutClosedKey, Resources.RecordSeriesShort);
			imageList.Images.Add (BrowsableTreeNode.RecordSeriesShortcutOpenedKey, Resources.recordSeriesOpenShort);
			imageList.Images.Add (BrowsableTreeNode.RecordShortcutClosedKey, Resources.recordFolderShort);
			imageList.Images.Add (BrowsableTreeNode.RecordShortcutOpenedKey, Resources.recordFolderOpenShort);
			imageList.Images.Add (BrowsableTreeNode.ShortcutClosedKey, Resources.FolderClosedShort16);
			imageList.Images.Add (BrowsableTreeNode.ShortcutOpenedKey, Resources.folderOpenShort16);
			// Document icons come from icon resources and are scaled to 16 by 16 to match the
			// folder bitmaps.
			imageList.Images.Add (BrowsableTreeNode.DocumentKey, new Icon (Resources.document, 16, 16));
            imageList.Images.Add(BrowsableTreeNode.DocumentShortcutKey, new Icon(Resources.docShortcut, 16, 16));
            
            this.ImageList = imageList;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.components.Add(imageList);
			this.SuspendLayout();
			// 
			// EntryTreeView
			// 
			this.ResumeLayout(false);

		}
		#endregion Private Methods
	}
}
