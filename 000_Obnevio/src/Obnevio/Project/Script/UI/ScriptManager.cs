using System.Collections.Generic;
using System.Linq;
using Obnevio.Collections;
using Obnevio.UI.FindReplace;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Designer.Scripting;

namespace Obnevio.Project.Script.UI
{
    /// <summary>The script studio that is open: its window and the parts it works with.</summary>
    public class ScriptManager
    {
        private static ScriptManager instance;

        public static ScriptManager Instance
        {
            get { return instance ?? (instance = new ScriptManager()); }
        }

        public static bool Exists
        {
            get { return instance != null; }
        }

        /// <summary>The script studio's window; null while none is open.</summary>
        public AbstractUIForm Form { get; set; }

        /// <summary>The open script studio (the same window as Form).</summary>
        public ScriptStudio ScriptEditor { get; set; }

        /// <summary>The windows of the studio.</summary>
        public BackendItemCollection Items
        {
            get { return this.Form.Items; }
        }

        public IScriptExplorer ProjectExplorer { get; set; }

        public IScriptUIProcessor UIProcessor { get; set; }

        public IFindReplaceManager<ScriptFindReplaceScope> FindReplace { get; set; }

        /// <summary>The item selected in the project explorer.</summary>
        public IScriptItem SelectedItem
        {
            get { return this.ProjectExplorer != null ? this.ProjectExplorer.SelectedItem : null; }
            set { this.UIProcessor.SelectItem(value); }
        }

        /// <summary>The item of the studio's projects whose key is <paramref name="key"/>; null when none is.</summary>
        public IScriptItem FindItem(string key)
        {
            return this.ProjectManager == null ? null : this.ProjectManager.Projects.Select(project => project.FindItem(key)).FirstOrDefault(item => item != null);
        }

        /// <summary>Starts over for a studio that opens.</summary>
        public static void Reset()
        {
            instance = null;
        }

        /// <summary>The list of the studio's compiler and run messages.</summary>
        public IScriptErrorList ErrorList { get; set; }

        /// <summary>The documents open in the studio's editors; null while no studio is open.</summary>
        public IScriptDocumentManager DocumentManager { get; set; }

        /// <summary>The projects the studio edits.</summary>
        public IScriptProjectManager ProjectManager { get; set; }
    }

    /// <summary>An editor of a script document; Code is its text, saved or not.</summary>
    public interface IScriptDocumentEditor
    {
        IScriptDocument Document { get; }

        string Code { get; }

        /// <summary>The line of the caret, from 1.</summary>
        int CurrentLine { get; }

        int SelectionStart { get; }

        string SelectedText { get; }

        Control EditorControl { get; }

        /// <summary>The text of a line, from 0.</summary>
        string GetLineText(int line);

        /// <summary>The line and column (both from 1) of a character index.</summary>
        Pair<int, int> GetLineAndColumnFromIndex(int index);

        void ReplaceSelectedCode(string code);
    }

    public interface IScriptDocumentManager
    {
        IList<IScriptDocument> OpenDocuments { get; }

        IScriptDocument CurrentDocument { get; set; }

        IScriptDocumentEditor CurrentDocumentControl { get; }

        IScriptDocumentEditor GetDocumentEditor(IScriptDocument document);

        void Open(IScriptDocument document);

        void Save(IScriptDocument document);

        void Close(IScriptDocument document);
    }

    public interface IScriptProjectManager
    {
        IEnumerable<IScriptProject> Projects { get; }

        IEnumerable<IScriptDocument> GetProjectDocuments(IScriptProject project);
    }

    /// <summary>The projects a script studio session edits; items added for the session are taken out again with RemoveItem.</summary>
    public class ScriptStudioProjectManager : IScriptProjectManager, IScriptProcessor, System.IDisposable
    {
        public event System.EventHandler<ScriptItemEventArgs> ItemChanged;

        private readonly List<IScriptProject> projects = new List<IScriptProject>();

        public IEnumerable<IScriptProject> Projects
        {
            get { return this.projects; }
        }

        /// <summary>The folder that compiled projects are kept in.</summary>
        public string CachePath { get; set; }

        /// <summary>Adds a project (parent null) or an item under <paramref name="parent"/>, at <paramref name="index"/> or last (-1).</summary>
        public void AddItem(ICompositeScriptItem parent, IScriptItem item, int index)
        {
            if (parent == null)
            {
                this.projects.Insert(index < 0 ? this.projects.Count : index, (IScriptProject)item);
                return;
            }
            ICompositeScriptItem previousParent = item.Parent;
            if (previousParent != null)
                previousParent.Children.Remove(item);
            parent.Children.Insert(index < 0 ? parent.Children.Count : index, item);
            item.Parent = parent;
            this.OnItemChanged(item, previousParent == null ? ScriptItemChange.Added : ScriptItemChange.Moved, previousParent, null);
        }

        public void RemoveItem(IScriptItem item)
        {
            ICompositeScriptItem previousParent = item.Parent;
            if (item is IScriptProject)
                this.projects.Remove((IScriptProject)item);
            else if (item.Parent != null)
                item.Parent.Children.Remove(item);
            item.Parent = null;
            this.OnItemChanged(item, ScriptItemChange.Removed, previousParent, null);
        }

        public void RenameItem(IScriptItem item, string name)
        {
            item.Name = name;
            this.OnItemChanged(item, ScriptItemChange.Renamed, item.Parent, null);
        }

        public void UpdateItem(IScriptItem item, string reason)
        {
            this.OnItemChanged(item, ScriptItemChange.Updated, item.Parent, reason);
        }

        private void OnItemChanged(IScriptItem item, ScriptItemChange change, ICompositeScriptItem previousParent, string reason)
        {
            this.ItemChanged?.Invoke(this, new ScriptItemEventArgs(item, change, previousParent, reason));
        }

        public IEnumerable<IScriptDocument> GetProjectDocuments(IScriptProject project)
        {
            return Runtime.ScriptCompiler.GetDocuments(project);
        }

        public void Dispose()
        {
            if (ScriptManager.Exists && ScriptManager.Instance.ProjectManager == this)
                ScriptManager.Instance.ProjectManager = null;
        }
    }

    public enum ScriptItemChange
    {
        Added,
        Moved,
        Removed,
        Renamed,
        Updated
    }

    public class ScriptItemEventArgs : System.EventArgs
    {
        public ScriptItemEventArgs(IScriptItem item, ScriptItemChange change, ICompositeScriptItem previousParent, string reason)
        {
            Item = item;
            Change = change;
            PreviousParent = previousParent;
            Reason = reason;
        }

        public IScriptItem Item { get; private set; }

        public ScriptItemChange Change { get; private set; }

        public ICompositeScriptItem PreviousParent { get; private set; }

        /// <summary>What an update changed: "CodeChanged", "EnabledChanged".</summary>
        public string Reason { get; private set; }
    }

    /// <summary>Makes the changes of the studio's projects and tells of them.</summary>
    public interface IScriptProcessor
    {
        event System.EventHandler<ScriptItemEventArgs> ItemChanged;

        void AddItem(ICompositeScriptItem parent, IScriptItem item, int index);

        void RemoveItem(IScriptItem item);

        void RenameItem(IScriptItem item, string name);

        void UpdateItem(IScriptItem item, string reason);
    }

    public interface IScriptErrorList : IBackendItem
    {
        void ReportError(string source, ScriptErrorSeverity severity, string message);

        /// <summary>Reports a build's errors and warnings, each at its document.</summary>
        void ReportErrors(IScriptProject project, System.CodeDom.Compiler.CompilerResults results);

        /// <summary>Forgets the messages of <paramref name="source"/>.</summary>
        void Clear(string source);

        ScriptCompilerMessage[] GetAllMessages();
    }

    /// <summary>The studio's window that lists the messages of builds and test runs, newest last.</summary>
    public class ScriptErrorList : BackendUserControl, IScriptErrorList
    {
        private readonly List<ScriptCompilerMessage> messages = new List<ScriptCompilerMessage>();
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripLabel counts = new ToolStripLabel();

        public ScriptErrorList()
        {
            this.strip.Items.Add(this.counts);
            this.Key = "ScriptErrorList";
            this.Title = "Error List";
            this.list.Columns.Add("Severity");
            this.list.Columns.Add("Description", 300);
            this.list.Columns.Add("File");
            this.list.Columns.Add("Line");
            this.Controls.Add(this.list);
            this.Controls.Add(this.strip);
            this.UpdateCounts();
        }

        public void ReportError(string source, ScriptErrorSeverity severity, string message)
        {
            this.Add(new ScriptCompilerMessage(source, string.Empty, severity, message, null, 0, 0, null));
        }

        /// <summary>The compiler names each document's file by its place among the project's documents.</summary>
        public void ReportErrors(IScriptProject project, System.CodeDom.Compiler.CompilerResults results)
        {
            IScriptDocument[] documents = Runtime.ScriptCompiler.GetDocuments(project).ToArray();
            foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
            {
                int index;
                IScriptDocument document = int.TryParse(System.IO.Path.GetFileNameWithoutExtension(error.FileName), out index) && index < documents.Length ? documents[index] : null;
                this.Add(new ScriptCompilerMessage(Obnevio.Workflow.Resources.ScriptEditor_ErrorSource_Build, error.ErrorNumber, error.IsWarning ? ScriptErrorSeverity.Warning : ScriptErrorSeverity.Error, error.ErrorText,
                    document == null ? null : new Display<string>(document.Key, document.Name), error.Line, error.Column, project.Name));
            }
        }

        public void Clear(string source)
        {
            this.messages.RemoveAll(message => message.Source == source);
            this.list.Items.Clear();
            foreach (ScriptCompilerMessage message in this.messages)
                this.Show(message);
            this.UpdateCounts();
        }

        public ScriptCompilerMessage[] GetAllMessages()
        {
            return this.messages.ToArray();
        }

        /// <summary>Paints the window's tool strip (the counts of errors and warnings).</summary>
        public ToolStripRenderer ToolStripRenderer
        {
            get { return this.strip.Renderer; }
            set { this.strip.Renderer = value; }
        }

        private void Add(ScriptCompilerMessage message)
        {
            this.messages.Add(message);
            this.Show(message);
            this.UpdateCounts();
        }

        private void UpdateCounts()
        {
            this.counts.Text = string.Format("{0} errors, {1} warnings", this.messages.Count(m => m.Severity == ScriptErrorSeverity.Error), this.messages.Count(m => m.Severity == ScriptErrorSeverity.Warning));
        }

        private void Show(ScriptCompilerMessage message)
        {
            this.list.Items.Add(new ListViewItem(new[] { message.Severity.ToString(), message.Description,
                message.File != null ? message.File.DisplayValue : string.Empty, message.Line > 0 ? message.Line.ToString() : string.Empty }));
        }
    }

    public static class ScriptExtensions
    {
        /// <summary>The first window of the open script studio that is a <typeparamref name="T"/>; null when there is none.</summary>
        public static T FindToolWindow<T>() where T : class
        {
            AbstractUIForm form = ScriptManager.Exists ? ScriptManager.Instance.Form as AbstractUIForm : null;
            return form == null ? null : form.Items.OfType<T>().FirstOrDefault();
        }

        /// <summary>Shows a test run's watched values in the studio's watch window, if it has one.</summary>
        public static void AddToToolWindow(WatchItemRun run)
        {
            IScriptWatchWindow window = FindToolWindow<IScriptWatchWindow>();
            if (window != null)
                window.AddRun(run);
        }
    }
}
