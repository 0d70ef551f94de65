using System;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The designer's manager as the activities' editors and the designer's jobs reach it: the one
    /// instance of the running designer, which shows dialogs over its main window, reports errors,
    /// runs jobs and passes the jobs' notifications to the objects registered for them.
    /// </summary>
    public abstract class DUIManagerBase
    {
        /// <summary>The most categories the properties pane switches between.</summary>
        public const int MaxCategoriesLimit = 9;

        private static DUIManagerBase instance;

        protected DUIManagerBase()
        {
            instance = this;
        }

        public static DUIManagerBase Instance
        {
            get { return instance; }
        }

        /// <summary>The designer's main window, which the dialogs are shown over.</summary>
        public AbstractUIForm Form { get; protected set; }

        /// <summary>The window that shows the server's starting rules by workflow, while one is open (else null).</summary>
        public IRuleManager RuleManager { get; set; }

        /// <summary>How many files the recent files list holds: the most the designer's options let it show.</summary>
        public int RecentFilesMax
        {
            get { return 20; }
        }

        /// <summary>
        /// Starts the job, queued to the window's thread when asynchronous, else at once; returns
        /// the job's id.
        /// </summary>
        public static Guid ProcessAction(DesignerAction action, bool asynchronous)
        {
            if (asynchronous)
                action.BeginInvoke();
            else
                action.Invoke();
            return action.CommandId;
        }

        /// <summary>Queues the job to the window's thread.</summary>
        public void QueueCommand(DesignerAction action)
        {
            action.BeginInvoke();
        }

        /// <summary>Registers an object for the notifications of the designer's jobs.</summary>
        public void AddCommandProcessor(IDesignerNotificationProcessor processor)
        {
            DesignerAction.AddNotificationProcessor(processor);
        }

        /// <summary>Passes a notification to the registered objects at once, on this thread.</summary>
        public void NotifyCommandProcessors(DesignerNotification notification)
        {
            new Notifications.QueueNotificationAction(notification).Invoke();
        }

        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialogRtl(this.Form);
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog(this.Form);
        }

        public void ShowException(Exception error)
        {
            ShortErrorDialog.ShowDialog(error, this.Form);
        }
    }

    /// <summary>A window that shows the server's starting rules by workflow (see <see cref="DUIManagerBase.RuleManager"/>).</summary>
    public interface IRuleManager
    {
        /// <summary>Whether the window can read the rules again now.</summary>
        bool CanRefresh { get; }

        /// <summary>Reads the workflows and their rules from the server again.</summary>
        void RefreshWorkflowTree();
    }
}
