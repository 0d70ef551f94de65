/*
 * Shows the server's folders as a tree that is filled lazily: each expand asks the server, through
 * a file listing transfer, for that folder's entries, and keeps the subfolders and the files that
 * fit FileFilter. Entries ending in the directory separator are folders, and each node's Tag holds
 * its full entry. OK, or a double click on a file, sets SelectedFileItem and closes the dialog
 * with OK. With ShowGAC, a typed assembly name wins over the tree selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.Options;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>
    /// Chooses a file of the workflow server (in the folders and files its file browser allows) whose name fits FileFilter;
    /// with ShowGAC, an assembly of the server's GAC may be named instead.
    /// </summary>
    public class OpenServerFileDialog : Obnevio.UI.AbstractDialogForm
    {
        private readonly WorkflowConnection connection;
        /// <summary>
        /// HideSelection false keeps the chosen node highlighted while the focus is in the text box
        /// or on a button.
        /// </summary>
        private readonly TreeView folders = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox assemblyName = new TextBox { Dock = DockStyle.Top, Visible = false };
        private readonly Label assemblyLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Text = "Or an assembly of the global assembly cache (full name):", Visible = false };

        public OpenServerFileDialog(WorkflowConnection connection)
        {
            this.connection = connection;
            this.Text = "Open Server File";
            this.ClientSize = new System.Drawing.Size(420, 400);
            // OK has no DialogResult, so it closes the form only when Choose accepts a choice,
            // while Cancel closes it at once.
            Button ok = new Button { Text = "OK" }, cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // Docking is laid out from the last control added, so the buttons take the bottom and
            // the label the top. The text box sits under the label, and the tree fills the rest.
            this.Controls.AddRange(new Control[] { this.folders, this.assemblyName, this.assemblyLabel, buttons });
            this.CancelButton = cancel;
            ok.Click += (s, e) => this.Choose();
            this.folders.BeforeExpand += (s, e) => this.Fill(e.Node);
            // Double-clicking a folder only expands it, while a file leaf is chosen at once.
            this.folders.NodeMouseDoubleClick += (s, e) => { if (e.Node.Nodes.Count == 0 && !IsFolder((string)e.Node.Tag)) this.Choose(); };
        }

        /// <summary>Whether an assembly of the GAC may be named.</summary>
        public bool ShowGAC { get; set; }

        /// <summary>The files shown, as an open file dialog's filter ("Class Library (*.dll)|*.dll"); all when empty.</summary>
        public string FileFilter { get; set; }

        /// <summary>The file or GAC assembly chosen.</summary>
        public ServerFileItem SelectedFileItem { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // ShowGAC is read here, so it must be set before the dialog is shown.
            this.assemblyName.Visible = this.assemblyLabel.Visible = this.ShowGAC;
            // A null folder lists the roots, and they are shown without FileFilter being applied.
            foreach (string root in this.List(null))
                this.folders.Nodes.Add(CreateNode(root));
        }

        private void Choose()
        {
            string file = this.folders.SelectedNode == null ? null : (string)this.folders.SelectedNode.Tag;
            // A non-blank assembly name wins over the tree selection; a folder, or no selection,
            // returns without closing.
            if (this.ShowGAC && this.assemblyName.Text.Trim().Length > 0)
                this.SelectedFileItem = new ServerFileItem(this.assemblyName.Text.Trim(), true);
            else if (file != null && !IsFolder(file))
                this.SelectedFileItem = new ServerFileItem(file, false);
            else
                return;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>Lists a folder's entries the first time it opens.</summary>
        private void Fill(TreeNode node)
        {
            // A folder not yet filled has exactly one untagged placeholder child from CreateNode;
            // anything else means it was already filled, even if it came back empty.
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;
            node.Nodes.Clear();
            foreach (string entry in this.List((string)node.Tag).Where(entry => IsFolder(entry) || this.Fits(entry)))
                node.Nodes.Add(CreateNode(entry));
        }

        private string[] List(string folder)
        {
            ItemData data = new ItemData(KnownTransfer.ServerFileListing);
            data.SetParameter(ParameterSet.NameParameter, folder);
            return this.connection.TransferItems<string>(data).ToArray();
        }

        /// <summary>Whether the file's name fits one of the filter's patterns.</summary>
        private bool Fits(string file)
        {
            // "Class Library (*.dll)|*.dll;*.exe" splits into a description and "*.dll;*.exe". The
            // patterns sit at odd indices and are split on ';'. "*.dll" escapes to \*\.dll and
            // becomes ^.*\.dll$, which fits Tools.DLL because case is ignored. A null or empty
            // filter, or one without '|', lets every file through.
            string[] parts = (this.FileFilter ?? string.Empty).Split('|');
            if (parts.Length < 2)
                return true;
            return parts.Where((part, index) => index % 2 == 1).SelectMany(patterns => patterns.Split(';'))
                .Any(pattern => Regex.IsMatch(Path.GetFileName(file), "^" + Regex.Escape(pattern.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase));
        }

        private static bool IsFolder(string entry)
        {
            return entry.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal);
        }

        private static TreeNode CreateNode(string entry)
        {
            // A folder shows its last name: C:\Data\ trims to C:\Data and shows Data. A drive root
            // like C:\ trims to C:, whose file name is empty, so the whole entry is shown instead.
            TreeNode node = new TreeNode(IsFolder(entry) ? Path.GetFileName(entry.TrimEnd(Path.DirectorySeparatorChar)) is string name && name.Length > 0 ? name : entry : Path.GetFileName(entry)) { Tag = entry };
            if (IsFolder(entry))
                node.Nodes.Add(new TreeNode());
            return node;
        }
    }
}
