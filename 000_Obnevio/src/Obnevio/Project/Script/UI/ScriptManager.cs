using System.Collections.Generic;
using System.Linq;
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
    }

    public interface IScriptDocumentManager
    {
        IList<IScriptDocument> OpenDocuments { get; }

        IScriptDocumentEditor GetDocumentEditor(IScriptDocument document);
    }

    public interface IScriptProjectManager
    {
        IEnumerable<IScriptProject> Projects { get; }

        IEnumerable<IScriptDocument> GetProjectDocuments(IScriptProject project);
    }

    /// <summary>The projects a script studio session edits; items added for the session are taken out again with RemoveItem.</summary>
    public class ScriptStudioProjectManager : IScriptProjectManager, System.IDisposable
    {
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
            parent.Children.Insert(index < 0 ? parent.Children.Count : index, item);
            item.Parent = parent;
        }

        public void RemoveItem(IScriptItem item)
        {
            if (item is IScriptProject)
                this.projects.Remove((IScriptProject)item);
            else if (item.Parent != null)
                item.Parent.Children.Remove(item);
            item.Parent = null;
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

    public interface IScriptErrorList
    {
        void ReportError(string source, ScriptErrorSeverity severity, string message);

        ScriptCompilerMessage[] GetAllMessages();
    }

    /// <summary>The studio's window that lists the messages of builds and test runs, newest last.</summary>
    public class ScriptErrorList : BackendUserControl, IScriptErrorList
    {
        private readonly List<ScriptCompilerMessage> messages = new List<ScriptCompilerMessage>();
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public ScriptErrorList()
        {
            this.Key = "ScriptErrorList";
            this.list.Columns.Add("Severity");
            this.list.Columns.Add("Description", 300);
            this.list.Columns.Add("File");
            this.list.Columns.Add("Line");
            this.Controls.Add(this.list);
        }

        public void ReportError(string source, ScriptErrorSeverity severity, string message)
        {
            this.Add(new ScriptCompilerMessage(source, string.Empty, severity, message, null, 0, 0, null));
        }

        public ScriptCompilerMessage[] GetAllMessages()
        {
            return this.messages.ToArray();
        }

        private void Add(ScriptCompilerMessage message)
        {
            this.messages.Add(message);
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
