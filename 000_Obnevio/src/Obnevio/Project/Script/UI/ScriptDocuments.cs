using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;

namespace Obnevio.Project.Script.UI
{
    /// <summary>The kind of document a new script is: its class, made with the script's name.</summary>
    public class ScriptTemplate
    {
        public ScriptTemplate(Type type)
        {
            this.Type = type;
        }

        public Type Type { get; private set; }

        public IScriptDocument Create(string name)
        {
            return (IScriptDocument)Activator.CreateInstance(this.Type, name);
        }
    }

    /// <summary>What a new document is made of; Code may be filled in before it is made.</summary>
    public class DocumentCreationOptions
    {
        public ICompositeScriptItem Parent { get; set; }

        public ScriptTemplate ScriptTemplate { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
    }

    /// <summary>
    /// The studio's open documents: each in an editor among the studio's document tabs. Saving gives the document the
    /// editor's text; derived managers take part in making, importing, moving and copying documents.
    /// </summary>
    public class ScriptStudioDocumentManager : IScriptDocumentManager
    {
        private readonly Dictionary<IScriptDocument, ScriptDocumentEditor> editors = new Dictionary<IScriptDocument, ScriptDocumentEditor>();

        public IList<IScriptDocument> OpenDocuments
        {
            get { return this.editors.Keys.ToList(); }
        }

        public IScriptDocument CurrentDocument
        {
            get
            {
                ScriptDocumentEditor editor = ScriptManager.Instance.Form.SelectedDocument as ScriptDocumentEditor;
                return editor == null ? null : editor.Document;
            }
            set
            {
                if (value != null)
                    this.Open(value);
            }
        }

        public IScriptDocumentEditor CurrentDocumentControl
        {
            get { return ScriptManager.Instance.Form.SelectedDocument as ScriptDocumentEditor; }
        }

        public IScriptDocumentEditor GetDocumentEditor(IScriptDocument document)
        {
            ScriptDocumentEditor editor;
            return this.editors.TryGetValue(document, out editor) ? editor : null;
        }

        /// <summary>Shows the document's editor, made with its read-only regions on first opening.</summary>
        public virtual void Open(IScriptDocument document)
        {
            ScriptDocumentEditor editor;
            if (!this.editors.TryGetValue(document, out editor))
            {
                editor = new ScriptDocumentEditor(document);
                this.editors.Add(document, editor);
                editor.SetReadOnlyRegions(this.GetReadOnlyRegions(editor));
                ScriptManager.Instance.Form.Items.Add(editor);
            }
            else
                ScriptManager.Instance.Form.Activate(editor);
        }

        /// <summary>Gives the document the text of its editor.</summary>
        public virtual void Save(IScriptDocument document)
        {
            ScriptDocumentEditor editor;
            if (this.editors.TryGetValue(document, out editor) && editor.IsModified)
            {
                document.Code = editor.Code;
                editor.IsModified = false;
                ((IScriptProcessor)ScriptManager.Instance.ProjectManager).UpdateItem(document, "CodeChanged");
            }
        }

        public void Close(IScriptDocument document)
        {
            ScriptDocumentEditor editor;
            if (this.editors.TryGetValue(document, out editor))
            {
                this.editors.Remove(document);
                ScriptManager.Instance.Form.Items.Remove(editor);
                editor.Dispose();
            }
        }

        /// <summary>A new document of the template under the parent, opened; null when OnBeforeCreateDocument refuses it.</summary>
        public IScriptDocument CreateDocument(ICompositeScriptItem parent, ScriptTemplate template, string name, string code)
        {
            DocumentCreationOptions options = new DocumentCreationOptions { Parent = parent, ScriptTemplate = template, Name = name, Code = code };
            if (!this.OnBeforeCreateDocument(options))
                return null;
            IScriptDocument document = template.Create(options.Name);
            document.Code = options.Code;
            ((IScriptProcessor)ScriptManager.Instance.ProjectManager).AddItem(parent, document, -1);
            this.Open(document);
            return document;
        }

        /// <summary>A new document with the file's name and text.</summary>
        public virtual IScriptDocument Import(ICompositeScriptItem parent, ScriptTemplate template, string sourceFile)
        {
            return this.CreateDocument(parent, template, Path.GetFileName(sourceFile), File.ReadAllText(sourceFile));
        }

        public virtual void OnDocumentMoved(IScriptDocument document, ICompositeScriptItem previousParent)
        {
        }

        public virtual void OnDocumentCopied(IScriptDocument source, IScriptDocument copy)
        {
        }

        public virtual void OnFolderMoved(IScriptFolder folder, ICompositeScriptItem previousParent)
        {
        }

        public virtual void OnFolderCopied(IScriptFolder source, IScriptFolder copy)
        {
        }

        protected virtual bool OnBeforeCreateDocument(DocumentCreationOptions options)
        {
            return true;
        }

        /// <summary>The parts of the editor's text that may not be changed: a name, the start and the length.</summary>
        protected virtual Tuple<string, int, int>[] GetReadOnlyRegions(IScriptDocumentEditor editor)
        {
            return null;
        }
    }

    /// <summary>
    /// The editor of a script document: its text in a fixed-width font; its tab shows a '*' while it is changed. Keys that
    /// would change a read-only region's text are refused.
    /// </summary>
    public class ScriptDocumentEditor : BackendUserControl, IScriptDocumentEditor
    {
        private readonly RichTextBox text = new RichTextBox { Dock = DockStyle.Fill, AcceptsTab = true, WordWrap = false, DetectUrls = false };
        private readonly List<string> readOnlyTexts = new List<string>();
        private bool modified;

        public ScriptDocumentEditor(IScriptDocument document)
            : base(document.Key)
        {
            this.Document = document;
            this.IsTabbedDocument = true;
            this.text.Font = Options.TextEditorOptions.EditorFont;
            this.text.Text = document.Code ?? string.Empty;
            this.text.TextChanged += (s, e) => this.IsModified = true;
            this.text.KeyPress += (s, e) => e.Handled |= !char.IsControl(e.KeyChar) && this.TouchesReadOnly(0);
            this.text.KeyDown += (s, e) =>
            {
                int direction = e.KeyCode == Keys.Back ? -1 : e.KeyCode == Keys.Delete ? 1 : e.Control && (e.KeyCode == Keys.V || e.KeyCode == Keys.X) ? 0 : 2;
                if (direction != 2 && this.TouchesReadOnly(direction))
                    e.SuppressKeyPress = e.Handled = true;
            };
            this.Controls.Add(this.text);
            this.Title = document.Name;
        }

        public IScriptDocument Document { get; private set; }

        public bool IsModified
        {
            get { return this.modified; }
            set
            {
                this.modified = value;
                this.Title = this.Document.Name + (value ? "*" : string.Empty);
            }
        }

        public string Code
        {
            get { return this.text.Text; }
        }

        public int CurrentLine
        {
            get { return this.text.GetLineFromCharIndex(this.text.SelectionStart) + 1; }
        }

        public int SelectionStart
        {
            get { return this.text.SelectionStart; }
        }

        public string SelectedText
        {
            get { return this.text.SelectedText; }
        }

        public Control EditorControl
        {
            get { return this.text; }
        }

        public string GetLineText(int line)
        {
            string[] lines = this.text.Lines;
            return line >= 0 && line < lines.Length ? lines[line] : string.Empty;
        }

        public Pair<int, int> GetLineAndColumnFromIndex(int index)
        {
            int line = this.text.GetLineFromCharIndex(Math.Max(index, 0));
            return new Pair<int, int>(line + 1, index - this.text.GetFirstCharIndexFromLine(line) + 1);
        }

        public void ReplaceSelectedCode(string code)
        {
            this.text.SelectedText = code;
        }

        /// <summary>Protects the regions' text from changes (wherever edits before it move it).</summary>
        internal void SetReadOnlyRegions(Tuple<string, int, int>[] regions)
        {
            foreach (Tuple<string, int, int> region in regions ?? new Tuple<string, int, int>[0])
                this.readOnlyTexts.Add(this.text.Text.Substring(region.Item2, region.Item3));
        }

        /// <summary>
        /// Whether an edit at the selection changes a read-only region: replacing a selection that overlaps one, typing inside
        /// one, or removing the character before (direction -1) or after (1) the caret that belongs to one.
        /// </summary>
        private bool TouchesReadOnly(int direction)
        {
            int start = this.text.SelectionStart, end = start + this.text.SelectionLength;
            foreach (string region in this.readOnlyTexts)
            {
                int regionStart = this.text.Text.IndexOf(region, StringComparison.Ordinal), regionEnd = regionStart + region.Length;
                if (regionStart < 0)
                    continue;
                if (end > start ? start < regionEnd && end > regionStart
                    : direction == 0 ? start > regionStart && start < regionEnd
                    : (start + Math.Min(direction, 0)) >= regionStart && (start + Math.Min(direction, 0)) < regionEnd)
                    return true;
            }
            return false;
        }
    }
}
