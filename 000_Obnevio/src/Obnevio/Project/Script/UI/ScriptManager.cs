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
        public Form Form { get; set; }

        /// <summary>The list of the studio's compiler and run messages.</summary>
        public IScriptErrorList ErrorList { get; set; }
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
