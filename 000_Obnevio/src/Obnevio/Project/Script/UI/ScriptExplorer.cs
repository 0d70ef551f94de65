/*
 * A tree of script projects that the studio drives through IScriptExplorer, and a processor that
 * reacts to project changes. The explorer rebuilds every node from its project list on each
 * refresh, tying each node to its item through Tag. Expansion and selection are restored by item.
 * Double-clicks and label edits go out to ScriptManager's document and project managers.
 * ScriptUIProcessor listens to the processor's ItemChanged event, dispatches by change kind and
 * refreshes the tree. It also keeps the disabled items and reports each real toggle back through
 * UpdateItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Project.Script.UI
{
    /// <summary>The studio's tree of its projects.</summary>
    public interface IScriptExplorer
    {
        IScriptItem SelectedItem { get; }

        void ShowProjects(IEnumerable<IScriptProject> projects);

        /// <summary>Shows the tree again after a change of the projects.</summary>
        void RefreshItems();

        void Select(IScriptItem item);

        bool IsExpanded(ICompositeScriptItem item);

        void Expand(ICompositeScriptItem item);

        void Collapse(ICompositeScriptItem item);

        /// <summary>Lets the user type a new name for the selected item.</summary>
        void BeginRename();
    }

    /// <summary>
    /// The project explorer: projects, folders, documents and references as a tree (containers first, then by name);
    /// double-clicking a document opens it, editing a label renames the item.
    /// </summary>
    public class ScriptProjectExplorer : TreeView, IScriptExplorer, IBackendItem
    {
        /// <summary>
        /// The explorer's own copy of the projects shown. ShowProjects replaces it, and
        /// RefreshItems rebuilds the tree from it.
        /// </summary>
        private readonly List<IScriptProject> projects = new List<IScriptProject>();
        private string title = "Project Explorer";

        public ScriptProjectExplorer()
        {
            // Keeps the selected node highlighted when the tree loses focus.
            this.HideSelection = false;
            this.LabelEdit = true;
            // Every node list is kept sorted by NodeComparer, which puts composite items before
            // plain ones and then orders by name.
            this.TreeViewNodeSorter = new NodeComparer(this);
        }

        public event TitleChangedEventHandler TitleChanged;

        public event DescriptionChangedEventHandler DescriptionChanged;

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.TitleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Description { get; set; }

        public Image Image
        {
            get { return null; }
        }

        public bool IsTabbedDocument
        {
            get { return false; }
        }

        public Control Control
        {
            get { return this; }
        }

        public string Key
        {
            get { return "ScriptProjectExplorer"; }
        }

        public IScriptItem SelectedItem
        {
            // CreateNode stores each item in its node's Tag, which is how a node maps back to its
            // item.
            get { return this.SelectedNode == null ? null : (IScriptItem)this.SelectedNode.Tag; }
        }

        public void ShowProjects(IEnumerable<IScriptProject> projects)
        {
            this.projects.Clear();
            this.projects.AddRange(projects);
            this.RefreshItems();
        }

        /// <summary>Builds the tree again, keeping what was expanded and selected.</summary>
        public void RefreshItems()
        {
            // Nodes are about to be recreated, so expansion is remembered by item rather than by
            // node.
            HashSet<IScriptItem> expanded = new HashSet<IScriptItem>(this.AllNodes().Where(node => node.IsExpanded).Select(node => (IScriptItem)node.Tag));
            // Captured before Clear drops the selection.
            IScriptItem selected = this.SelectedItem;
            // Suppresses redrawing while the whole tree is rebuilt.
            this.BeginUpdate();
            this.Nodes.Clear();
            foreach (IScriptProject project in this.projects)
                this.Nodes.Add(CreateNode(project));
            // ToList gathers the matches before any node is expanded. Items that no longer exist
            // simply find no node.
            foreach (TreeNode node in this.AllNodes().Where(node => expanded.Contains((IScriptItem)node.Tag)).ToList())
                node.Expand();
            this.EndUpdate();
            // If the selected item is gone, Select finds no node and changes nothing.
            this.Select(selected);
        }

        public void Select(IScriptItem item)
        {
            TreeNode node = this.FindNode(item);
            if (node != null)
                this.SelectedNode = node;
        }

        public bool IsExpanded(ICompositeScriptItem item)
        {
            TreeNode node = this.FindNode(item);
            return node != null && node.IsExpanded;
        }

        public void Expand(ICompositeScriptItem item)
        {
            TreeNode node = this.FindNode(item);
            if (node != null)
                node.Expand();
        }

        public void Collapse(ICompositeScriptItem item)
        {
            TreeNode node = this.FindNode(item);
            if (node != null)
                node.Collapse();
        }

        public void BeginRename()
        {
            if (this.SelectedNode != null)
                this.SelectedNode.BeginEdit();
        }

        /// <summary>Orders two items of the same kind: by name.</summary>
        protected virtual int CompareScriptItemsOfSameType(IScriptItem x, IScriptItem y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);
            IScriptDocument document = e.Node.Tag as IScriptDocument;
            if (document != null)
                ScriptManager.Instance.DocumentManager.Open(document);
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            // Only documents and folders can be renamed; editing any other node is cancelled
            // before it starts.
            e.CancelEdit = !(e.Node.Tag is IScriptDocument || e.Node.Tag is IScriptFolder);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            // The tree is shown again with the new name, so the edited label itself is not kept.
            e.CancelEdit = true;
            if (!string.IsNullOrWhiteSpace(e.Label))
                ((IScriptProcessor)ScriptManager.Instance.ProjectManager).RenameItem((IScriptItem)e.Node.Tag, e.Label.Trim());
        }

        private static TreeNode CreateNode(IScriptItem item)
        {
            // Recurses once per level of nesting, copying the item's children in the order they
            // come.
            TreeNode node = new TreeNode(item.Name) { Tag = item };
            ICompositeScriptItem composite = item as ICompositeScriptItem;
            if (composite != null)
                foreach (IScriptItem child in composite.Children)
                    node.Nodes.Add(CreateNode(child));
            return node;
        }

        private TreeNode FindNode(IScriptItem item)
        {
            // Matches nodes by reference on Tag and may walk every node. A null item finds
            // nothing.
            return item == null ? null : this.AllNodes().FirstOrDefault(node => node.Tag == item);
        }

        private IEnumerable<TreeNode> AllNodes()
        {
            // An explicit stack walks the tree depth-first without recursion, so children come out
            // in reverse order. Being lazy, it stops as soon as a caller such as FirstOrDefault
            // stops.
            Stack<TreeNode> nodes = new Stack<TreeNode>(this.Nodes.Cast<TreeNode>());
            while (nodes.Count > 0)
            {
                TreeNode node = nodes.Pop();
                yield return node;
                foreach (TreeNode child in node.Nodes)
                    nodes.Push(child);
            }
        }

        private sealed class NodeComparer : IComparer
        {
            private readonly ScriptProjectExplorer explorer;

            public NodeComparer(ScriptProjectExplorer explorer)
            {
                this.explorer = explorer;
            }

            public int Compare(object x, object y)
            {
                IScriptItem first = (IScriptItem)((TreeNode)x).Tag, second = (IScriptItem)((TreeNode)y).Tag;
                // A composite item sorts before a plain one. For example, a folder against a
                // document gives -1, so the folder comes first, while two documents go to the name
                // comparison.
                bool firstComposite = first is ICompositeScriptItem, secondComposite = second is ICompositeScriptItem;
                if (firstComposite != secondComposite)
                    return firstComposite ? -1 : 1;
                // Derived explorers can change the order within a kind by overriding this.
                return this.explorer.CompareScriptItemsOfSameType(first, second);
            }
        }
    }

    /// <summary>What the studio shows of its projects' changes, and the selection and enabled state of items.</summary>
    public interface IScriptUIProcessor
    {
        void SelectItem(IScriptItem item);

        bool IsEnabled(IScriptItem item);

        void EnableItem(IScriptItem item);

        void DisableItem(IScriptItem item);
    }

    /// <summary>
    /// Follows the changes the processor makes: the explorer shows them, the document manager hears of moved items, removed
    /// documents' editors close; derived processors add their own reactions.
    /// </summary>
    public class ScriptUIProcessor : IScriptUIProcessor
    {
        private readonly IScriptProcessor processor;
        /// <summary>
        /// Items marked disabled; any item not in the set counts as enabled.
        /// </summary>
        private readonly HashSet<IScriptItem> disabled = new HashSet<IScriptItem>();

        public ScriptUIProcessor(IScriptProcessor processor)
        {
            this.processor = processor;
            // Subscribed for the processor's lifetime, since nothing here unsubscribes.
            processor.ItemChanged += this.OnItemChanged;
        }

        public void SelectItem(IScriptItem item)
        {
            ScriptManager.Instance.ProjectExplorer.Select(item);
        }

        public bool IsEnabled(IScriptItem item)
        {
            return !this.disabled.Contains(item);
        }

        public void EnableItem(IScriptItem item)
        {
            // Remove and Add return true only on a real change, so repeated calls send no further
            // update.
            if (this.disabled.Remove(item))
                this.processor.UpdateItem(item, "EnabledChanged");
        }

        public void DisableItem(IScriptItem item)
        {
            if (this.disabled.Add(item))
                this.processor.UpdateItem(item, "EnabledChanged");
        }

        private void OnItemChanged(object sender, ScriptItemEventArgs e)
        {
            switch (e.Change)
            {
                case ScriptItemChange.Added:
                    this.OnItemAdded(e.Item);
                    break;
                case ScriptItemChange.Moved:
                    this.OnItemMoved(e.Item, e.PreviousParent);
                    break;
                case ScriptItemChange.Removed:
                    this.OnItemRemoved(e.Item);
                    break;
                case ScriptItemChange.Renamed:
                    this.OnItemRenamed(e.Item);
                    break;
                // Every other kind of change, including plain updates, goes to OnItemUpdated with
                // its reason.
                default:
                    this.OnItemUpdated(e.Item, e.Reason);
                    break;
            }
        }

        protected virtual void OnItemAdded(IScriptItem item)
        {
            this.ShowChange();
            // The tree is rebuilt first, so the new item's node exists when it is selected.
            this.SelectItem(item);
        }

        protected virtual void OnItemMoved(IScriptItem item, ICompositeScriptItem previousParent)
        {
            // With any other document manager, the cast gives null, and the move only refreshes
            // the tree.
            ScriptStudioDocumentManager documents = ScriptManager.Instance.DocumentManager as ScriptStudioDocumentManager;
            if (documents != null && item is IScriptDocument)
                documents.OnDocumentMoved((IScriptDocument)item, previousParent);
            else if (documents != null && item is IScriptFolder)
                documents.OnFolderMoved((IScriptFolder)item, previousParent);
            this.ShowChange();
        }

        protected virtual void OnItemRemoved(IScriptItem item)
        {
            // The removed document's editor is closed before the tree is shown again.
            if (item is IScriptDocument)
                ScriptManager.Instance.DocumentManager.Close((IScriptDocument)item);
            this.ShowChange();
        }

        protected virtual void OnItemRenamed(IScriptItem item)
        {
            this.ShowChange();
        }

        /// <summary>
        /// Does nothing here; derived processors override it to react to updates.
        /// </summary>
        protected virtual void OnItemUpdated(IScriptItem item, string reason)
        {
        }

        private void ShowChange()
        {
            // The explorer may not exist yet, in which case there is nothing to refresh.
            if (ScriptManager.Instance.ProjectExplorer != null)
                ScriptManager.Instance.ProjectExplorer.RefreshItems();
        }
    }
}
