/*
 * Searches script text line by line and lists the hits in a dockable results window, and edits a
 * project's reference list in a dialog. ScriptFindReplaceManager owns one FindResults control,
 * which serves as both its results window and its find control. The control's Find button calls
 * back into Find and refills the list, and double-clicking a row opens that row's document through
 * ScriptManager.Instance.DocumentManager. Both classes read the studio's state from
 * ScriptManager.Instance, so they work only after a studio has set the document and project
 * managers there. The references dialog changes the project through the project manager cast to
 * IScriptProcessor, and rereads the folder after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.FindReplace;

namespace Obnevio.Project.Script.UI
{
    /// <summary>
    /// Member order matters: FindResults fills its scope box with Enum.GetNames and casts the
    /// selected index back to this enum, so each member's value must equal its position
    /// (CurrentDocument 0, AllProjects 1).
    /// </summary>
    public enum ScriptFindReplaceScope
    {
        CurrentDocument,
        AllProjects
    }

    /// <summary>Finds text in the studio's documents (the open editors' text where a document is open); a result opens its document.</summary>
    public class ScriptFindReplaceManager : IFindReplaceManager<ScriptFindReplaceScope>
    {
        private readonly FindResults results;

        public ScriptFindReplaceManager()
        {
            // The results control gets the manager so that its Find button can call Find.
            this.results = new FindResults(this);
        }

        public IFindReplaceResults ResultsControl
        {
            get { return this.results; }
        }

        public ILFControlWindowBase FindControl
        {
            get { return this.results; }
        }

        /// <summary>
        /// The results window is brought forward first, then the caret goes to its search box so
        /// the user can type at once.
        /// </summary>
        public void ShowFind()
        {
            ScriptManager.Instance.Form.Activate(this.results);
            this.results.FocusText();
        }

        /// <summary>The lines holding the text (ignoring case): document and line (from 1).</summary>
        public List<KeyValuePair<IScriptDocument, int>> Find(string text, ScriptFindReplaceScope scope)
        {
            // With CurrentDocument scope and no current document this yields nothing, because the
            // null is filtered out; AllProjects gathers the documents of every project.
            ScriptManager scripts = ScriptManager.Instance;
            IEnumerable<IScriptDocument> documents = scope == ScriptFindReplaceScope.CurrentDocument
                ? new[] { scripts.DocumentManager.CurrentDocument }.Where(document => document != null)
                : scripts.ProjectManager.Projects.SelectMany(scripts.ProjectManager.GetProjectDocuments);
            List<KeyValuePair<IScriptDocument, int>> found = new List<KeyValuePair<IScriptDocument, int>>();
            foreach (IScriptDocument document in documents)
            {
                IScriptDocumentEditor editor = scripts.DocumentManager.GetDocumentEditor(document);
                // An open editor's text is searched instead of the stored code, so unsaved edits
                // are found; a document without an editor whose Code is null is searched as empty.
                // Splitting on '\n' leaves any '\r' at a line's end, which doesn't stop a match
                // inside the line.
                string[] lines = (editor != null ? editor.Code : document.Code ?? string.Empty).Split('\n');
                for (int line = 0; line < lines.Length; line++)
                    if (lines[line].IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        found.Add(new KeyValuePair<IScriptDocument, int>(document, line + 1));
            }
            return found;
        }

        private sealed class FindResults : BackendUserControl, IFindReplaceResults
        {
            private readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            private readonly ToolStripTextBox text = new ToolStripTextBox();
            /// <summary>
            /// DropDownList keeps the user from typing a scope that has no index.
            /// </summary>
            private readonly ToolStripComboBox scope = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

            public FindResults(ScriptFindReplaceManager manager)
                : base("ScriptFindResults")
            {
                this.Title = "Find Results";
                this.scope.Items.AddRange(Enum.GetNames(typeof(ScriptFindReplaceScope)));
                // Index 1 is AllProjects, so a new window searches every project by default.
                this.scope.SelectedIndex = 1;
                ToolStripButton find = new ToolStripButton("Find");
                // The selected index becomes the scope directly, which holds because the box lists
                // the enum names in value order; each click replaces the list with the new hits.
                find.Click += (s, e) => this.Show(manager.Find(this.text.Text, (ScriptFindReplaceScope)this.scope.SelectedIndex));
                // Enter in the search box runs the same handler as the button.
                this.text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) find.PerformClick(); };
                this.strip.Items.AddRange(new ToolStripItem[] { this.text, this.scope, find });
                this.list.Columns.Add("Document", 200);
                this.list.Columns.Add("Line");
                this.list.DoubleClick += (s, e) => this.OpenSelected();
                // The Fill list is added before the Top strip because WinForms docks the
                // last-added control first: the strip takes the top edge and the list fills the
                // rest; in the other order the list would reach under the strip.
                this.Controls.Add(this.list);
                this.Controls.Add(this.strip);
            }

            public ToolStripRenderer ToolStripRenderer
            {
                get { return this.strip.Renderer; }
                set { this.strip.Renderer = value; }
            }

            public void FocusText()
            {
                this.text.Focus();
            }

            private void Show(List<KeyValuePair<IScriptDocument, int>> found)
            {
                // Earlier hits are cleared, so the list shows only the latest search.
                this.list.Items.Clear();
                // Each row keeps its document in Tag so OpenSelected can open it without looking
                // it up by path.
                foreach (KeyValuePair<IScriptDocument, int> result in found)
                    this.list.Items.Add(new ListViewItem(new[] { result.Key.Path, result.Value.ToString() }) { Tag = result.Key });
            }

            private void OpenSelected()
            {
                // Only the first selected row is opened; a double-click with nothing selected does
                // nothing.
                if (this.list.SelectedItems.Count > 0)
                    ScriptManager.Instance.DocumentManager.Open((IScriptDocument)this.list.SelectedItems[0].Tag);
            }
        }
    }

    /// <summary>A project's references: those of the studio's available assemblies or picked by the browser are added.</summary>
    internal sealed class ScriptReferencesDialog : AbstractDialogForm
    {
        private readonly IScriptProject project;
        private readonly ListBox references = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public ScriptReferencesDialog(IScriptProject project, AssemblyName[] available, Func<Form, IEnumerable<AssemblyName>> browse, Action help)
        {
            this.project = project;
            this.Text = "References";
            this.ClientSize = new System.Drawing.Size(420, 320);
            ComboBox choices = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            // The box lists the names in the order of available, so the Add handler can index
            // available with the box's SelectedIndex.
            choices.Items.AddRange(available.Select(name => name.FullName).ToArray());
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            Button add = new Button { Text = "Add" }, browseButton = new Button { Text = "Browse..." }, remove = new Button { Text = "Remove" }, helpButton = new Button { Text = "Help" }, close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            // Nothing is added while no entry is chosen (SelectedIndex -1).
            add.Click += (s, e) => { if (choices.SelectedIndex >= 0) this.AddReference(available[choices.SelectedIndex]); };
            browseButton.Click += (s, e) => { foreach (AssemblyName name in browse(this)) this.AddReference(name); };
            remove.Click += (s, e) => this.RemoveSelected();
            helpButton.Click += (s, e) => help();
            buttons.Controls.AddRange(new Control[] { add, browseButton, remove, helpButton, close });
            // The Fill list goes in first for the same docking reason as in FindResults, so the
            // Top box and the Bottom buttons take their edges before the list fills the middle.
            this.Controls.AddRange(new Control[] { this.references, choices, buttons });
            // Together with close's DialogResult of OK, this makes Enter close the modal dialog
            // without a handler.
            this.AcceptButton = close;
            this.ShowReferences();
        }

        private void AddReference(AssemblyName name)
        {
            // A name whose FullName is already referenced is skipped, so adding it twice or
            // browsing to a referenced assembly leaves one entry.
            if (this.project.ReferencesFolder.References.Any(reference => reference.FullName == name.FullName))
                return;
            ((IScriptProcessor)ScriptManager.Instance.ProjectManager).AddItem(this.project.ReferencesFolder, this.project.ReferencesFolder.CreateReference(name), -1);
            // The list is rebuilt from the folder, not appended to, so it shows what the project
            // holds after the processor's change.
            this.ShowReferences();
        }

        private void RemoveSelected()
        {
            // The list items are the reference objects themselves, so the selection casts back to
            // IScriptReference; with no selection nothing happens.
            IScriptReference reference = this.references.SelectedItem as IScriptReference;
            if (reference != null)
            {
                ((IScriptProcessor)ScriptManager.Instance.ProjectManager).RemoveItem(reference);
                this.ShowReferences();
            }
        }

        private void ShowReferences()
        {
            this.references.Items.Clear();
            // Each reference is shown by its ToString.
            this.references.Items.AddRange(this.project.ReferencesFolder.References.Cast<object>().ToArray());
        }
    }
}
