using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>The script studio's window that lists the values test runs watched.</summary>
    public interface IScriptWatchWindow
    {
        void AddRun(WatchItemRun run);
    }
}
