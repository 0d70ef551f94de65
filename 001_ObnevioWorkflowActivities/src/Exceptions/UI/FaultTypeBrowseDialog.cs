/*
 * Lets the user choose an exception type, either by typing a name or by picking it from a tree of
 * every exception type in the loaded assemblies. Unless the dialog is read-only, OnLoad starts a
 * thread-pool worker. The worker groups the types into namespace nodes and hands the sorted nodes
 * to the UI thread through Invoke. Picking a type node writes its assembly-qualified name into the
 * text box. When the form closes, that text becomes TypeName and is resolved into Type. The closed
 * flag is shared with the worker so loading stops once the dialog is gone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Obnevio.Workflow;
using Obnevio;
using Obnevio.UI;
using System.Drawing;
using Obnevio.Project;

namespace Obnevio.Workflow.Activities.Exceptions.UI
{
    public partial class FaultTypeBrowseDialog : Form
    {
        const string NamespaceImageKey = "namespace";
        const string ExceptionImageKey = "exception";

        /// <summary>
        /// Set on the UI thread in OnFormClosed and polled by the worker thread, which stops adding
        /// nodes once it is true.
        /// </summary>
        bool closed;
        string helpTopic = "Catch Branches";

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultTypeBrowseDialog"/> class.
        /// </summary>
        public FaultTypeBrowseDialog()
        {
            InitializeComponent();

            // Each icon is converted to a 16x16 bitmap, stored under the key that ProcessTypes
            // gives to its nodes, and then disposed.
            using (var icon = new Icon(Obnevio.Workflow.Resources.faultTypeException, 16, 16))
                uxImageList.Images.Add(ExceptionImageKey, icon.ToBitmap());

            using (var icon = new Icon(Obnevio.Workflow.Resources.faultTypeNamespace, 16, 16))
                uxImageList.Images.Add(NamespaceImageKey, icon.ToBitmap());

            uxProgressBar.Image = WorkflowResources.CircularProgressAnimation;
        }

        public bool ReadOnly
        {
            get { return uxCustomType.ReadOnly; }
            set { uxCustomType.ReadOnly = value; }
        }

        public string TypeName { get; set; }

        public Type Type { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                uxCustomType.Text = TypeName;

                // A read-only dialog shows only the given name, so no types are loaded and the
                // spinner is hidden.
                if (uxCustomType.ReadOnly)
                    uxProgressBar.Visible = false;
                else
                    ThreadPool.QueueUserWorkItem(LoadingThread);
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, string.Empty, this);
            }

            UpdateOKEnabled();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                // The flag is set first so the worker stops even if resolving the type below
                // throws.
                closed = true;

                TypeName = uxCustomType.Text;
                // Failures are ignored. If resolution throws, TypeName holds the new text but Type
                // keeps its previous value.
                Type = TypeGetter.GetType(TypeName);
            }
            catch
            {
            }

            base.OnFormClosed(e);
        }

        /// <summary>
        /// Runs on the worker thread and only builds nodes, without touching the control. Exception
        /// itself is included. Null entries, which occur in ReflectionTypeLoadException.Types, are
        /// skipped because IsAssignableFrom returns false for null.
        /// </summary>
        private static void ProcessTypes(Dictionary<string, TreeNode> nodeMap, Type[] types)
        {
            Type exceptionBaseType = typeof(Exception);

            foreach (Type type in types)
            {
                if (!exceptionBaseType.IsAssignableFrom(type))
                    continue;

                var node = new TreeNode(type.Name);
                node.ImageKey = node.SelectedImageKey = ExceptionImageKey;
                node.Tag = type;

                TreeNode namespaceNode;
                string nodeKey = type.Namespace;
                // Types with no namespace are grouped under their assembly's simple name instead.
                if (string.IsNullOrEmpty(nodeKey))
                    nodeKey = type.Assembly.GetName().Name;
                if (!nodeMap.TryGetValue(nodeKey, out namespaceNode))
                {
                    namespaceNode = new TreeNode(nodeKey);
                    namespaceNode.ImageKey = namespaceNode.SelectedImageKey = NamespaceImageKey;
                    nodeMap[nodeKey] = namespaceNode;
                }
                namespaceNode.Nodes.Add(node);
            }
        }

        private void AddTreeNode(TreeNode node)
        {
            try
            {
                // Called from the worker, so the node is added on the UI thread through Invoke.
                // Errors, for example after the window handle is gone, are ignored.
                if (InvokeRequired && !this.IsDisposed)
                    Invoke(new Action<TreeNode>(AddTreeNode), node);
                else
                    uxTypeTree.Nodes.Add(node);
            }
            catch
            { 
            }
        }

        private void CompleteLoading(Exception error)
        {
            try
            {
                // Shows any loading error, then hides the spinner, restores the default cursor
                // over the WaitCursor set in the designer and enables the tree.
                if (InvokeRequired && !this.IsDisposed && !closed)
                    Invoke(new Action<Exception>(CompleteLoading), error);
                else
                {
                    if (error != null)
                        using (var dlg = new ShortErrorDialog(error))
                            dlg.ShowDialogRtl(this);

                    uxProgressBar.Visible = false;
                    uxTypeTree.Cursor = Cursors.Default;
                    uxTypeTree.Enabled = true;
                    uxTypeTree.EndUpdate();
                }
            }
            catch
            {
            }

        }

        private void LoadingThread(object state)
        {
            try
            {
                BaseProject.SetActiveCulture(BaseProject.ActiveCultureName);

                // Only assemblies already loaded in the current AppDomain are searched, and
                // nothing new is loaded.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                var nodeMap = new Dictionary<string, TreeNode>();
                foreach (var assembly in assemblies)
                {
                    try
                    {
                        Type[] types = assembly.GetTypes();
                        ProcessTypes(nodeMap, types);

                        // Checked after each assembly, so closing the dialog stops the scan
                        // without waiting for the rest.
                        if (closed || this.IsDisposed)
                            return;
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        try
                        {
                            // An assembly that fails to load some of its types still contributes
                            // the ones that did load.
                            ProcessTypes(nodeMap, e.Types);
                        }
                        catch { }
                    }
                    catch
                    { }
                }

                // Namespace nodes are added in sorted key order. The type nodes inside each one
                // keep the order in which they were found.
                var sortedNodes = new List<string>(nodeMap.Keys);
                sortedNodes.Sort();
                foreach (var key in sortedNodes)
                {
                    if (!closed && !this.IsDisposed)
                        AddTreeNode(nodeMap[key]);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportSilentUIError(ex);
                CompleteLoading(ex);
            }

            CompleteLoading(null);
        }

        private void HandleTypeSelected(object sender, TreeViewEventArgs e)
        {
            // Only type nodes carry a Type in Tag. Clicking a namespace node leaves the text
            // unchanged.
            if (e.Node.Tag != null && e.Node.Tag is Type)
            {
                uxCustomType.Text = ((Type)e.Node.Tag).AssemblyQualifiedName;
            }
        }

        private void HandleCustomTypeTextChanged(object sender, EventArgs e)
        {
            UpdateOKEnabled();
        }

        private void UpdateOKEnabled()
        {
            // OK stays disabled while the text box is empty.
            uxOK.Enabled = !string.IsNullOrEmpty(uxCustomType.Text);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true; // prevent bubbling up to main form's HelpRequested handler
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void uxHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, fromButton ? HelpEventSource.Command : HelpEventSource.Esc, null);
        }

        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A tree for browsing only. Dragging, clipboard actions, deleting and renaming are all
        /// refused, even though LabelEdit is set on it in the designer.
        /// </summary>
        private class ExceptionTypeTree : RtlTreeView
        {
            public ExceptionTypeTree()
            {
                this.HotTracking = true;
                this.AutoCollapseMode = true;
            }

            protected override bool CanDrag(TreeNode node)
            {
                return false;
            }

            public override bool CanCut()
            {
                return false;
            }

            public override bool CanCopy()
            {
                return false;
            }

            public override bool CanDelete()
            {
                return false;
            }

            public override bool CanPaste()
            {
                return false;
            }

            public override bool CanRename()
            {
                return false;
            }

            protected override bool ShouldHotTrack(TreeNode node)
            {
                return true;
            }
        }
    }
}
