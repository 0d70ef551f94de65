using System;
using System.Collections.Generic;
using System.Threading;
using Obnevio.Project;

namespace Obnevio.Workflow
{
    /// <summary>
    /// A job of the designer. Invoke runs it on the caller's thread; BeginInvoke queues it to the
    /// thread that made it (the window's thread for actions made there, so that they may show
    /// dialogs) or, for actions made on a worker thread, to the thread pool. What a job returns is
    /// handed to every registered notification processor; an error nobody handled is shown.
    /// </summary>
    public abstract class DesignerAction
    {
        private static readonly List<IDesignerNotificationProcessor> processors = new List<IDesignerNotificationProcessor>();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Guid commandId = Guid.NewGuid();

        protected abstract DesignerNotification Execute();

        /// <summary>The job's id, as ProcessAction returns it.</summary>
        public Guid CommandId
        {
            get { return this.commandId; }
        }

        /// <summary>Called with the job and its notification once the job has ended.</summary>
        public Action<DesignerAction, DesignerNotification> FinishedCallback { get; set; }

        public DesignerNotification Invoke()
        {
            DesignerNotification notification;
            try
            {
                notification = this.Execute() ?? DesignerNotification.Empty;
            }
            catch (Exception ex)
            {
                notification = DesignerNotification.ReportError(ex);
            }
            Dispatch(notification, (this as Notifications.QueueNotificationAction)?.sender);
            if (this.FinishedCallback != null)
                this.FinishedCallback(this, notification);
            return notification;
        }

        public void BeginInvoke()
        {
            if (this.context != null)
                this.context.Post(state => this.Invoke(), null);
            else
                ThreadPool.QueueUserWorkItem(state => this.Invoke());
        }

        /// <summary>Queues the job to the thread pool, or as BeginInvoke() does.</summary>
        public void BeginInvoke(bool onThreadPool)
        {
            if (onThreadPool)
                ThreadPool.QueueUserWorkItem(state => this.Invoke());
            else
                this.BeginInvoke();
        }

        /// <summary>Queues the job as BeginInvoke(bool) does; finished is called once it has ended.</summary>
        public void BeginInvoke(Action<DesignerAction, DesignerNotification> finished, bool onThreadPool)
        {
            this.FinishedCallback = finished;
            this.BeginInvoke(onThreadPool);
        }

        /// <summary>Registers an object that receives the notifications of all jobs.</summary>
        public static void AddNotificationProcessor(IDesignerNotificationProcessor processor)
        {
            lock (processors)
            {
                if (!processors.Contains(processor))
                    processors.Add(processor);
            }
        }

        public static void RemoveNotificationProcessor(IDesignerNotificationProcessor processor)
        {
            lock (processors)
                processors.Remove(processor);
        }

        // The sender (a pane that reported the notification itself) is not told of it.
        private static void Dispatch(DesignerNotification notification, IDesignerNotificationProcessor sender)
        {
            if (notification == DesignerNotification.Empty)
                return;
            IDesignerNotificationProcessor[] targets;
            lock (processors)
                targets = processors.ToArray();
            foreach (IDesignerNotificationProcessor processor in targets)
                if (processor != sender)
                    processor.ProcessNotification(notification);
            (notification as Notifications.MessageBoxNotification)?.Show();
            if (notification.Error != null && !notification.Handled)
            {
                notification.Handled = true;
                BaseProject.ShowErrorMessage(notification.Error, true);
            }
        }
    }

    /// <summary>An object of the designer that reacts to what the jobs report.</summary>
    public interface IDesignerNotificationProcessor
    {
        void ProcessNotification(DesignerNotification notification);
    }

    /// <summary>What a designer job reports: nothing (Empty), an error, or a change of the designer's state.</summary>
    public class DesignerNotification
    {
        public static readonly DesignerNotification Empty = new DesignerNotification();

        public virtual DesignerNotificationType Type
        {
            get { return this.Error != null ? DesignerNotificationType.Failed : DesignerNotificationType.None; }
        }

        /// <summary>The error the job ended with, or null.</summary>
        public Exception Error { get; set; }

        /// <summary>Whether the error has been dealt with (shown, or meant to pass silently).</summary>
        public bool Handled { get; set; }

        public static DesignerNotification ReportError(Exception error)
        {
            return new DesignerNotification { Error = error };
        }
    }

    public enum DesignerNotificationType
    {
        None,
        Failed,
        Cancel,
        ApproveWorkflow,
        AttachedPropertyCollectionUpdated,
        BlueprintPublished,
        ClearWorkflows,
        ConnectRequest,
        DisableUserInterface,
        DiscardWorkflow,
        DisconnectFromServer,
        EnableUserInterface,
        MigrateComplete,
        NewUserSearch,
        QueueServerConnected,
        QueueServerDisconnected,
        RulesCreated,
        RulesDeleted,
        ServerInactive,
        ServerStateChanged,
        UpdateUserSearch,
        UpdateWorkflowListing,
        UserSearchUpdated,
        ViewUserSearchListing,
        ViewWorkflowListing,
        WorkflowPublished,
        WorkflowsChanged,
        WorkflowsDeleted,
    }
}

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A job that only passes a notification on to the processors.</summary>
    public class QueueNotificationAction : DesignerAction
    {
        private readonly DesignerNotification notification;
        internal IDesignerNotificationProcessor sender;

        public QueueNotificationAction(DesignerNotification notification)
        {
            this.notification = notification;
        }

        /// <summary>Passes the notification on, later, from the thread that calls this.</summary>
        public static void Report(DesignerNotification notification)
        {
            new QueueNotificationAction(notification).BeginInvoke();
        }

        /// <summary>Tells the others of what the sender (a pane) did; the sender itself is not told.</summary>
        public static void Report(DesignerNotification notification, IDesignerNotificationProcessor sender)
        {
            new QueueNotificationAction(notification) { sender = sender }.BeginInvoke();
        }

        protected override DesignerNotification Execute()
        {
            return this.notification;
        }
    }
}
