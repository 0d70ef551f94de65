using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.DownloadEntry;


namespace Obnevio.Workflow.Activities.Email.UI
{
  /// <summary>
  /// Represents a <see cref="UserControl"/> which can be used to show and edit
  /// Obnevio document, folder, and file attachments to an
  /// Email message.
  /// </summary>
  public class AttachmentsControl : Obnevio.UI.RtlUserControl
  {
    /// <summary>
    /// Static, so an attachment copied in one AttachmentsControl can be pasted into any other
    /// instance. Paste adds a Clone of it, so later edits to the pasted entry do not reach the
    /// copied one.
    /// </summary>
    private static ExportedEntryProxy copiedAttachment;

    private ITypeDescriptorContext context = null;
    private bool enterKeyOpensAttachment = true;
    private bool renameItemWasJustClicked = false;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ImageList uxImageList;
    private System.Windows.Forms.ContextMenuStrip uxContextMenu;
    private System.Windows.Forms.ToolStripMenuItem uxChangeEntry;
    private System.Windows.Forms.ToolStripSeparator uxSeparator1;
    private System.Windows.Forms.ToolStripMenuItem uxCopy;
    private System.Windows.Forms.ToolStripMenuItem uxDelete;
    private System.Windows.Forms.ToolStripMenuItem uxRename;
    private System.Windows.Forms.ToolStripMenuItem uxPaste;
    private System.Windows.Forms.ToolStripSeparator uxSeparator2;
    private System.Windows.Forms.ToolStripMenuItem uxGlobalOptions;
    private System.Windows.Forms.ToolStripMenuItem uxProperties;
    private AttachmentsControl.AttachmentsTreeView uxAttachments;

    #region Events

    /// <summary>
    /// This event occurs when the global attachment options menu item is clicked.
    /// </summary>
    public event EventHandler ShowGlobalOptions;

    /// <summary>
    /// This event occurs when any propert of one of the attachments has changed.
    /// </summary>
    public event EventHandler AttachmentsChanged;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="AttachmentsControl"/>.
    /// </summary>
    public AttachmentsControl()
    {
      InitializeComponent();

      // Images are keyed by the ToString of the export-style enum values so AttachmentNode can
      // pick an icon straight from an attachment's export option. The Icon is disposed after
      // ToBitmap because only the bitmap copy is kept.
      using (Icon icon = new Icon(Resources.DocumentAttachment, 16, 16))
        uxImageList.Images.Add(DocumentExportStyle.Copy.ToString(), icon.ToBitmap());

      using (Icon icon = new Icon(Resources.DocumentShortcutAttachment, 16, 16))
        uxImageList.Images.Add(DocumentExportStyle.Shortcut.ToString(), icon.ToBitmap());

      using (Icon icon = new Icon(Resources.FolderAttachment, 16, 16))
        uxImageList.Images.Add(FolderExportStyle.CopyDocuments.ToString(), icon.ToBitmap());

      using (Icon icon = new Icon(Resources.FolderShortcutAttachment, 16, 16))
        uxImageList.Images.Add(FolderExportStyle.FolderShortcut.ToString(), icon.ToBitmap());

      // The "File" key must match the literal AttachmentNode uses for plain file attachments.
      using (Icon icon = new Icon(Resources.Generic_Document, 16, 16))
        uxImageList.Images.Add("File", icon.ToBitmap());

      using (Icon icon = new Icon(Resources.Properties, 16, 16))
        uxProperties.Image = icon.ToBitmap();

      using (Icon icon = new Icon(Resources.Copy, 16, 16))
        uxCopy.Image = icon.ToBitmap();

      using (Icon icon = new Icon(Resources.Paste, 16, 16))
        uxPaste.Image = icon.ToBitmap();

      using (Icon icon = new Icon(Resources.Delete, 16, 16))
        uxDelete.Image = icon.ToBitmap();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets/Sets the <see cref="ITypeDescriptorContext"/> associated with 
    /// this <see cref="AttachmentsControl"/>.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITypeDescriptorContext Context
    {
      get
      {
        return this.context;
      }
      set
      {
        this.context = value;
      }
    }

    /// <summary>
    /// Gets/Sets a value indicating whether to allow changes to the control's content.
    /// </summary>
    public bool ReadOnly
    {
      get
      {
        return this.uxAttachments.ReadOnly;
      }
      set
      {
        if (this.uxAttachments.ReadOnly != value)
        {
          this.uxAttachments.ReadOnly = value;
          // The dialog can still be opened when read-only, so the item is relabelled from change
          // to view instead of being disabled.
          this.uxChangeEntry.Text = (value ?
              Resources.EmailAttachment_ViewEntry :
              Resources.EmailAttachment_ChangeEntry);

          // Built-in label editing is turned off along with the ReadOnly flag, so renaming is
          // blocked even if BeforeLabelEdit would allow it.
          this.uxAttachments.LabelEdit = !value;
        }
      }
    }

    /// <summary>
    /// Gets/Sets the attachments attached to the email
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ExportedEntryProxy[] Attachments
    {
      get
      {
        // Each top-level node is assumed to be an AttachmentNode; the array keeps the display
        // order of the tree.
        ExportedEntryProxy[] results = new ExportedEntryProxy[this.uxAttachments.Nodes.Count];
        for (int i = 0; i < results.Length; i++)
        {
          AttachmentNode node = this.uxAttachments.Nodes[i] as AttachmentNode;
          results[i] = node.Attachment;
        }
        return results;
      }
      set
      {
        // Clear and every AddAttachment each raise AttachmentsChanged, so setting N attachments
        // raises the event N + 1 times. Passing null throws in the foreach after the list has
        // already been cleared.
        this.Clear();

        // add each document
        foreach (ExportedEntryProxy att in value)
        {
          this.AddAttachment(att);
        }
      }
    }

    /// <summary>
    /// Gets/Sets whether the Enter Key opens up the Attachment Dialog.
    /// </summary>
    public bool EnterKeyOpensAttachment
    {
      get
      {
        return this.enterKeyOpensAttachment;
      }
      set
      {
        this.enterKeyOpensAttachment = value;
      }
    }

    /// <summary>
    /// Gets the number of attachments contained by this control.
    /// </summary>
    public int AttachmentCount
    {
      get
      {
        return this.uxAttachments.Nodes.Count;
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Displays a dialog that allows the user to add a new attachment.
    /// </summary>
    /// <returns><b>True</b> if an attachment was added; otherwise, <b>false</b></returns>
    public bool AddNewAttachment()
    {
      ExportedEntryProxy result = this.ShowAttachmentDialog(null);

      if (result != null)
      {
        int index = this.AddAttachment(result);
        this.SelectAttachment(index);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Displays a dialog that allows the user to view or edit the selected attachment's properties.
    /// </summary>
    public void ShowAttachmentDialog()
    {
      if ((this.uxAttachments.SelectedNode == null) || this.uxAttachments.SelectedNode.IsEditing)
        return;

      AttachmentNode node = this.uxAttachments.SelectedNode as AttachmentNode;
      ExportedEntryProxy result = this.ShowAttachmentDialog(node.Attachment);
      // The private overload returns the same reference on Cancel and the dialog's attachment on
      // OK, so a reference comparison detects acceptance. This holds only if the dialog returns a
      // different instance on OK.
      if (!ReferenceEquals(result, node.Attachment))
      {
        node.Attachment = result;
        this.OnAttachmentsChanged();
      }
    }

    /// <summary>
    /// Selects the attachment at the given index.  If the index is not valid, 
    /// no attachment will be selected.
    /// </summary>
    /// <param name="index"> The index of the attachment to select.</param>
    public void SelectAttachment(int index)
    {
      // Out-of-range indexes are ignored without error and the current selection is kept.
      if ((index >= 0) && (index < this.uxAttachments.Nodes.Count))
        this.uxAttachments.SelectedNode = this.uxAttachments.Nodes[index];
    }


    /// <summary>
    /// Refreshes the DisplayName of the attachment's tree node.
    /// All callers of this method should call OnAttachmentsChanged for 
    /// all attachment nodes on which this method is called.
    /// </summary>
    public void RefreshAttachmentDisplayNames()
    {
      foreach (AttachmentNode node in this.uxAttachments.Nodes)
      {
        node.Text = node.Attachment.DisplayName;
      }
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Releases all resources used by this <see cref="AttachmentsControl"/>.
    /// </summary>
    /// <param name="disposing">Whether we are in the process of disposing.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
        this.context = null;
      }
      base.Dispose(disposing);
    }

    /// <inheritdoc/>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == Keys.F2)
      {
        if (!this.ReadOnly)
        {
          if ((this.uxAttachments.SelectedNode != null) && !this.uxAttachments.SelectedNode.IsEditing)
          {
            AttachmentNode node = this.uxAttachments.SelectedNode as AttachmentNode;
            // Arms uxAttachments_BeforeLabelEdit so this BeginEdit is not cancelled.
            renameItemWasJustClicked = true;
            node.BeginEdit();
          }
        }
        // F2 is always reported as handled, even when read-only or nothing is selected, so it
        // never reaches the base control.
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <inheritdoc/>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Return is passed on to the base only when EnterKeyOpensAttachment is false, so a host
      // dialog's default button still gets Enter.
      if ((keyData == Keys.Return) && this.enterKeyOpensAttachment)
      {
        this.ShowAttachmentDialog();
        return true;
      }
      else if (keyData == Keys.F4)
      {
        if (this.uxAttachments.SelectedNode != null)
        {
          AttachmentNode node = this.uxAttachments.SelectedNode as AttachmentNode;
          if (this.ShowPropertiesDialog(node))
          {
            this.OnAttachmentsChanged();
          }
        }

        return true;
      }
      else if (keyData == Keys.Apps)
      {
        if (this.uxAttachments.SelectedNode != null)
        {
          AttachmentNode node = this.uxAttachments.SelectedNode as AttachmentNode;
          // The menu's Tag is set to the selected node so menu actions apply to it.
          this.uxContextMenu.Tag = node;
          this.uxContextMenu.Show(this.uxAttachments, node.Bounds.Left + 16, node.Bounds.Bottom);
        }
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Raises the <see cref="ShowGlobalOptions"/> event.
    /// </summary>
    protected virtual void OnShowGlobalOptions()
    {
      if (this.ShowGlobalOptions != null)
      {
        this.ShowGlobalOptions(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raises the <see cref="AttachmentsChanged"/> event.
    /// If any code edits the Attachment property of an AttachmentNode,
    /// it should call this method.
    /// </summary>
    protected virtual void OnAttachmentsChanged()
    {
      if (this.AttachmentsChanged != null)
      {
        this.AttachmentsChanged(this, EventArgs.Empty);
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates and adds a new <see cref="AttachmentNode"/>.
    /// </summary>
    /// <param name="attachment">The attachment to add.</param>
    /// <returns>The index into the tree view's Tree node collection where the 
    ///          new node was inserted</returns>
    private int AddAttachment(ExportedEntryProxy attachment)
    {
      AttachmentNode node = new AttachmentNode();
      node.Attachment = attachment;
      int index = this.uxAttachments.Nodes.Add(node);
      this.OnAttachmentsChanged();
      return index;
    }

    /// <summary>
    /// Clears the contents of this <see cref="AttachmentsControl"/>.
    /// </summary>
    private void Clear()
    {
      // Always removes index 0 until the list is empty, so removals never skip nodes while the
      // collection shifts.
      while (this.uxAttachments.Nodes.Count > 0)
      {
        AttachmentNode node = this.uxAttachments.Nodes[0] as AttachmentNode;
        node.Attachment = null;
        this.uxAttachments.Nodes[0].Remove();
      }
      this.OnAttachmentsChanged();
    }

    /// <summary>
    /// Sometimes we will need to act on what Tree node was right clicked.
    /// Normally, the tree view's SelectedNode would tell us this.
    /// However, since a ContexMenuStrip typically closes *after* an item is clicked, 
    /// the ContexMenuStrip's behavior of always causing the tree view to change its selection
    /// (which we do not want to happen) completely obscures this information.
    /// To work around this, each time we right click we will set the context
    /// menu strip's tag to the tree node that was right clicked.  Actions should
    /// act on the context menu strips' tag, which we will make sure happens
    /// after tree node right clicked.
    /// </summary>
    private void HandleContextMenuOpening(object sender, CancelEventArgs e)
    {
      // The menu's Tag is set by the right-click handler to the node under the pointer, or to null
      // on empty space, which disables every node action. Paste and global options still work on
      // empty space.
      AttachmentNode node = this.uxContextMenu.Tag as AttachmentNode;

      this.uxProperties.Enabled = (node != null);

      this.uxChangeEntry.Enabled = (node != null);

      this.uxCopy.Enabled = (node != null);

      this.uxPaste.Enabled = ((ISupportEditMenu)this.uxAttachments).CanPaste();

      this.uxDelete.Enabled = ((node != null) && !this.ReadOnly);

      this.uxRename.Enabled = ((node != null) && !this.ReadOnly);

      this.uxGlobalOptions.Enabled = true;
    }

    /// <summary>
    /// Called when an item of the context menu has been clicked.
    /// </summary>
    private void HandleContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      // Every branch except Paste and Global Options dereferences this node. Those items are
      // disabled in HandleContextMenuOpening when the Tag is null, so they cannot be clicked on
      // empty space.
      AttachmentNode node = this.uxContextMenu.Tag as AttachmentNode;

      if (e.ClickedItem == this.uxProperties)
      {
        if (this.ShowPropertiesDialog(node))
        {
          this.OnAttachmentsChanged();
        }
      }
      else if (e.ClickedItem == this.uxChangeEntry)
      {
        ExportedEntryProxy result = this.ShowAttachmentDialog(node.Attachment);
        if (!ReferenceEquals(result, node.Attachment))
        {
          node.Attachment = result;
          this.OnAttachmentsChanged();
        }
      }
      else if (e.ClickedItem == this.uxCopy)
      {
        copiedAttachment = node.Attachment;
      }
      else if (e.ClickedItem == this.uxPaste)
      {
        ((ISupportEditMenu)this.uxAttachments).Paste();
      }
      else if (e.ClickedItem == this.uxDelete)
      {
        // The attachment is set to null before the node is removed, the same order Clear and the
        // tree view's Delete use.
        node.Attachment = null;
        node.Remove();
        this.OnAttachmentsChanged();
      }
      else if (e.ClickedItem == this.uxRename)
      {
        this.renameItemWasJustClicked = true;
        node.BeginEdit();
      }
      else if (e.ClickedItem == this.uxGlobalOptions)
      {
        this.OnShowGlobalOptions();
      }
    }

    /// <summary>
    /// Shows a dialog that allows the user to browse for an attachment.
    /// </summary>
    private ExportedEntryProxy ShowAttachmentDialog(ExportedEntryProxy attachment)
    {
      using (EmailAttachmentDialog dlg = new EmailAttachmentDialog())
      {
        dlg.Context = this.Context;
        dlg.ReadOnly = this.ReadOnly;

        if (attachment != null)
        {
          dlg.Attachment = attachment;
          dlg.Text = Resources.EmailAttachment_EditAttachment;
        }
        else
        {
          // A new, empty proxy is created for the dialog to fill in; it is handed back only if the
          // dialog closes with OK.
          ExportedEntryProxy dlgResult = new ExportedEntryProxy();
          dlg.Attachment = dlgResult;
          dlg.Text = Resources.EmailAttachment_NewAttachment;
        }

        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
        {
          return dlg.Attachment;
        }
      }

      // On Cancel the input is returned unchanged; for a new attachment that input is null, which
      // AddNewAttachment treats as nothing added.
      return attachment;
    }

    /// <summary>
    /// Shows a dialog that allows the user to edit the properties of the node's attachment.
    /// </summary>
    private bool ShowPropertiesDialog(AttachmentNode node)
    {
      using (AttachedEntryPropertiesDialog dlg = new AttachedEntryPropertiesDialog(node.Attachment.Type))
      {
        // The dialog's type and the options it edits both come from the node passed in: the
        // context menu passes its Tag, F4 the selected node.
        dlg.Text = string.Format(Resources.EmailAttachment_PropertiesDialogTitleFormat, node.Attachment.DisplayName);

        dlg.Properties = node.Attachment.Options;
        dlg.Context = this.Context;
        dlg.ReadOnly = this.ReadOnly;

        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
        {
          // Options are written back only on OK; the node's icon is not updated here, even if the
          // export option changed.
          node.Attachment.Options = dlg.Properties;
          return true;
        }
      }

      return false;
    }

    private void uxAttachments_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        AttachmentNode node = e.Node as AttachmentNode;
        ExportedEntryProxy result = this.ShowAttachmentDialog(node.Attachment);
        if (!ReferenceEquals(result, node.Attachment))
        {
          node.Attachment = result;
          this.OnAttachmentsChanged();
        }
      }
    }

    private void uxAttachments_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        AttachmentNode node = this.uxAttachments.GetNodeAt(e.X, e.Y) as AttachmentNode;
        this.uxContextMenu.Tag = node;

        if (node != null)
        {
          this.uxContextMenu.Show(this.uxAttachments, node.Bounds.Left + 16, node.Bounds.Bottom);
        }
        else
        {
          this.uxContextMenu.Show(this.uxAttachments, e.X, e.Y);
        }
      }
    }

    private void uxAttachments_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
    {
      // A null label means the edit was cancelled, and an empty one is ignored, so an attachment
      // never gets a blank DisplayName; the tree then keeps the old text.
      if (!String.IsNullOrEmpty(e.Label))
      {
        AttachmentNode node = e.Node as AttachmentNode;
        node.Attachment.DisplayName = e.Label;
        this.OnAttachmentsChanged();
      }
    }

    /// <summary>
    /// Label editing is allowed only when F2 or the Rename menu item armed the flag just before;
    /// any other trigger, such as a slow second click on a node, is cancelled. The flag is consumed
    /// here so the next edit must be armed again.
    /// </summary>
    private void uxAttachments_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
    {
      if (this.renameItemWasJustClicked)
      {
        e.CancelEdit = false;
        renameItemWasJustClicked = false;
        return;
      }

      e.CancelEdit = true;
    }

    /// <summary>
    /// Selecting the node on any mouse button, including right, makes SelectedNode match the
    /// context menu's Tag. Clicking empty space clears the selection.
    /// </summary>
    private void uxAttachments_MouseDown(object sender, MouseEventArgs e)
    {
      AttachmentNode node = this.uxAttachments.GetNodeAt(e.X, e.Y) as AttachmentNode;
      this.uxAttachments.SelectedNode = node;
    }

    #endregion

    #region Windows Forms Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentsControl));
      this.uxImageList = new System.Windows.Forms.ImageList(this.components);
      this.uxContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
      this.uxChangeEntry = new System.Windows.Forms.ToolStripMenuItem();
      this.uxProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.uxSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.uxCopy = new System.Windows.Forms.ToolStripMenuItem();

      this.uxPaste = new System.Windows.Forms.ToolStripMenuItem();
      this.uxDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.uxRename = new System.Windows.Forms.ToolStripMenuItem();
      this.uxSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.uxGlobalOptions = new System.Windows.Forms.ToolStripMenuItem();
      this.uxAttachments = new AttachmentsControl.AttachmentsTreeView();
      this.uxContextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxImageList
      // 
      this.uxImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.uxImageList, "uxImageList");
      this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // uxContextMenu
      // 
      this.uxContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxChangeEntry,
            this.uxProperties,
            this.uxSeparator1,
            this.uxCopy,
            this.uxPaste,
            this.uxDelete,
            this.uxRename,
            this.uxSeparator2,
            this.uxGlobalOptions});
      this.uxContextMenu.Name = "uxContextMenu";
      resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
      this.uxContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.HandleContextMenuOpening);
      this.uxContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.HandleContextMenuItemClicked);
      // 
      // uxChangeEntry
      // 
      resources.ApplyResources(this.uxChangeEntry, "uxChangeEntry");
      this.uxChangeEntry.Name = "uxChangeEntry";
      this.uxProperties.Name = "uxProperties";
      resources.ApplyResources(this.uxProperties, "uxProperties");
      this.uxSeparator1.Name = "uxSeparator1";
      resources.ApplyResources(this.uxSeparator1, "uxSeparator1");
      this.uxCopy.Name = "uxCopy";
      resources.ApplyResources(this.uxCopy, "uxCopy");
      this.uxPaste.Name = "uxPaste";
      resources.ApplyResources(this.uxPaste, "uxPaste");
      this.uxDelete.Name = "uxDelete";
      resources.ApplyResources(this.uxDelete, "uxDelete");
      this.uxRename.Name = "uxRename";
      resources.ApplyResources(this.uxRename, "uxRename");
      this.uxSeparator2.Name = "uxSeparator2";
      resources.ApplyResources(this.uxSeparator2, "uxSeparator2");
      this.uxGlobalOptions.Name = "uxGlobalOptions";
      resources.ApplyResources(this.uxGlobalOptions, "uxGlobalOptions");
      // 
      // uxAttachments
      // 
      this.uxAttachments.AllowDrop = true;
      this.uxAttachments.AutoCollapseMode = false;
      resources.ApplyResources(this.uxAttachments, "uxAttachments");
      this.uxAttachments.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.uxAttachments.FullRowSelect = true;
      this.uxAttachments.HideSelection = false;
      this.uxAttachments.ImageList = this.uxImageList;
      this.uxAttachments.LabelEdit = true;
      this.uxAttachments.Name = "uxAttachments";
      this.uxAttachments.ReadOnly = false;
      this.uxAttachments.ShowNodeToolTips = true;
      this.uxAttachments.ShowRootLines = false;
      this.uxAttachments.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.uxAttachments_BeforeLabelEdit);
      this.uxAttachments.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.uxAttachments_AfterLabelEdit);
      this.uxAttachments.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.uxAttachments_NodeMouseClick);
      this.uxAttachments.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.uxAttachments_NodeMouseDoubleClick);
      this.uxAttachments.MouseDown += new System.Windows.Forms.MouseEventHandler(this.uxAttachments_MouseDown);
      // 
      // AttachmentsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.uxAttachments);
      this.Name = "AttachmentsControl";
      this.uxContextMenu.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    #region Nested Classes

    /// <summary>
    /// Represents a node in the attachment tree view.
    /// </summary>
    private class AttachmentNode : TreeNode
    {
      private ExportedEntryProxy attachment;

      /// <summary>
      /// Gets/Sets the <see cref="Attachment"/> associated with this node.
      /// </summary>
      public ExportedEntryProxy Attachment
      {
        get
        {
          return this.attachment;
        }
        set
        {
          // Setting the same reference again does nothing, so Text and ImageKey are only refreshed
          // when a different proxy is assigned; callers that change DisplayName on the existing
          // proxy must set Text themselves, as RefreshAttachmentDisplayNames does. Assigning null
          // keeps the old Text and image; callers only do this just before removing the node.
          if (!ReferenceEquals(this.attachment, value))
          {
            this.attachment = value;
            if (this.attachment != null)
            {
              this.Text = this.attachment.DisplayName;
              if (this.attachment.TypeOfAttachment == AttachmentType.File)
              {
                // typeOfAttachment is AttachmentType.File: file image
                this.ImageKey = "File";
              }
              else
              {
                // typeOfAttachment is AttachmentType.DocumentFolderExport || 
                //                     AttachmentType.FolderFolderExport
                this.ImageKey = (this.attachment.Type == LFEntryType.Document ? this.attachment.Options.DocumentExportOption.ToString()
                                                                                         : this.attachment.Options.FolderExportOption.ToString());
              }
              this.SelectedImageKey = this.ImageKey;
            }
          }
        }
      }
    }

    /// <summary>
    /// Represents the attachments tree view control.
    /// </summary>
    private class AttachmentsTreeView : Obnevio.UI.RtlTreeView
    {
      // ReadOnly control
      private bool readOnly = false;

      // Gets the host AttachmentsControl
      private AttachmentsControl Host
      {
        get
        {
          // Valid only while the tree view is a direct child of AttachmentsControl; otherwise this
          // is null and Paste and Delete throw.
          return this.Parent as AttachmentsControl;
        }
      }

      /// <summary>
      /// Gets/Sets a value indicating whether to allow changes to the control's content.
      /// </summary>
      public bool ReadOnly
      {
        get
        {
          return this.readOnly;
        }
        set
        {
          this.readOnly = value;
        }
      }

      /// <inheritdoc/>
      public override bool CanCut()
      {
        return base.CanCut() && !this.ReadOnly;
      }

      /// <inheritdoc/>
      public override bool CanCopy()
      {
        return (this.SelectedNode != null);
      }

      /// <inheritdoc/>
      public override bool CanPaste()
      {
        return ((copiedAttachment != null) && !this.ReadOnly);
      }

      /// <inheritdoc/>
      public override bool CanDelete()
      {
        return ((this.SelectedNode != null) && !this.ReadOnly);
      }

      /// <inheritdoc/>
      public override void Copy()
      {
        AttachmentNode node = this.SelectedNode as AttachmentNode;

        copiedAttachment = node.Attachment;
      }

      /// <inheritdoc/>
      public override void Paste()
      {
        // Callers must check CanPaste first; with nothing copied the static field is null and this
        // throws.
        int index = this.Host.AddAttachment(AttachmentsControl.copiedAttachment.Clone());
        this.Host.SelectAttachment(index);
      }

      /// <inheritdoc/>
      public override void Delete()
      {
        AttachmentNode node = this.SelectedNode as AttachmentNode;

        // Scrolls the node above the deleted one into view so the list does not jump when the last
        // visible node goes away. Deleting the first node (Index 0) skips this.
        int index = node.Index - 1;
        if (index >= 0)
        {
          this.Nodes[index].EnsureVisible();
        }

        node.Attachment = null;
        node.Remove();
        this.Host.OnAttachmentsChanged();
      }
    }
    #endregion
  }
}
