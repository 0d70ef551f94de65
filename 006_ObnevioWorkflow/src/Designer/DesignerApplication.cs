using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;


using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.Workflow.Designer.Properties;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Actions;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// This class represents the workflow designer application
    /// </summary>
    public sealed class DesignerApplication : WorkflowApplication, IDesignerNotificationProcessor
    {
        #region Static Methods & Constructor(s)
        /// <summary>
        /// The static constructor installs the single instance as WorkflowApplication.Default,
        /// which the Designer property casts back.
        /// </summary>
        static DesignerApplication()
        {
            WorkflowApplication.Default = new DesignerApplication();
        }

        private DesignerApplication()
        {
            DiscoveredWorkflowServers = new List<WorkflowServerRegistration>();
            this.ApplicationName = "Workflow Designer";
            this.ApplicationType = WorkflowApplicationType.Designer;
            // Server discovery starts at construction, so DiscoveredWorkflowServers stays empty
            // until it finishes.
            worker.DoWork += new DoWorkEventHandler(ServerHelperBackgroundWorker);
            worker.RunWorkerAsync(WorkerTasks.CacheWorkflowServers);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Publish Server machine name or IP Address
        /// </summary>
        public string WorkflowServerMachine
        {
            get
            {
                return Properties.Settings.Default.WorkflowServer;
            }
        }

        /// <summary>
        /// Gets the discovered workflow servers
        /// </summary>
        public List<WorkflowServerRegistration> DiscoveredWorkflowServers
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the default workflow actions
        /// </summary>
        public IEnumerable<DesignerAction> DefaultActions
        {
            get { return defaultActions.AsReadOnly(); }
        }

        /// <summary>
        /// Gets the singleton DesignerApplication instance.
        /// </summary>
        public static DesignerApplication Designer
        {
            get { return (DesignerApplication)DesignerApplication.Default; }
        }
        #endregion

        #region Public and Internal Methods
        /// <summary>
        /// This method shows the user a dialog to choose a publish server.
        /// The publish server is then change to user selection.
        /// </summary>
        public void ShowChooseWorkflowServerDialog()
        {
            //show UI for user to choose a new publish server
            SelectWorkflowServerAction cwsa = new SelectWorkflowServerAction(false);
            cwsa.BeginInvoke();
        }

        /// <summary>
        /// Changes publish server to the specified server.
        /// </summary>
        /// <param name="server">new publish server to change to</param>
        public void ChangeServer(WorkflowServerRegistration server)
        {
            // A null server, or the server already registered, is ignored.
            if(server!=null && !server.Equals(WorkflowApplication.Default.Registration) )
            {
                ChangeWorkflowServerAction csa = new ChangeWorkflowServerAction(server);
                csa.BeginInvoke();
            }
        }

        /// <summary>
        /// Initializes the Default Actions <see cref="DefaultActions"/>
        /// </summary>
        internal void Initialize()
        {
            this.defaultActions.Add(new UpdateWorkflowListingAction());
            this.defaultActions.Add(new RetrieveUserSearchFiltersAction());
            this.defaultActions.Add(new RetrieveSSLOptionAction());
            this.defaultActions.Add(new RetrieveRemoveProfileConnectionOptionAction());
            this.defaultActions.Add(new RetrieveNotifyPublishOldWorkflowAction());
            this.defaultActions.Add(new RetrieveRemoveSystemProfilesOptionAction());
        }
        #endregion

        #region Workflow Application Methods

        #region Error Reports
        protected override void OnWorkflowError(object sender, WorkflowApplicationError error)
        {
            // Marked handled so the base class does not report the error again.
            error.Handled = true;
            BaseProject.ShowErrorMessage(error.Error, error.HasReportMethod(WorkflowApplicationError.ReportMethods.UI));
        }
        #endregion
        #endregion

        #region Private Methods
        private void ServerHelperBackgroundWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Set on the worker thread so messages from this task use the application culture.
                BaseProject.SetThreadCulture();
                WorkerTasks task = (WorkerTasks)e.Argument;
                switch (task)
                {
                    case WorkerTasks.CacheWorkflowServers:
                        List<WorkflowServerRegistration> registrations = new List<WorkflowServerRegistration>();
                        foreach (String machineName in WorkflowApplication.DiscoverServers())
                        {
                            registrations.Add(new WorkflowServerRegistration(machineName));
                        }
                        // The whole list is replaced in one assignment rather than filled in
                        // place, so readers never see a half-filled list.
                        DiscoveredWorkflowServers = registrations;
                        break;
                    // Any failure is swallowed so that a later ConnectRequest can try again.
                    // Health turns true only after the default connection opens and the default
                    // actions are started.
                    case WorkerTasks.Reconnect:
                        try
                        {
                            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                            {
                                foreach (DesignerAction action in this.DefaultActions)
                                {
                                    action.BeginInvoke();
                                }
                                ConnectionManager.CreateWithSSL = connection.Settings.ObnevioProfiles.UseSSL;
                                QueueNotificationAction.Report(new ConnectionHealthNotification(true));
                            }
                        }
                        catch
                        {
                            // Do nothing...keep trying to connect to the default server
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
            }
        }
        #endregion

        #region Protected Methods
        public void ProcessNotification(DesignerNotification notification)
        {
            switch (notification.Type)
            {
                case DesignerNotificationType.ServerStateChanged:
                    break;
                case DesignerNotificationType.ConnectRequest:
                    // A BackgroundWorker can run only one task at a time. A request that arrives
                    // while discovery or a reconnect is running is dropped.
                    if (!worker.IsBusy)
                    {
                        worker.RunWorkerAsync(WorkerTasks.Reconnect);
                    }
                    break;
            }
        }

        protected override bool OnConnectionError(WorkflowConnection connection, Exception error)
        {
            //QueueNotificationAction currently uses a command queue, which is less efficient than
            //event queue. A command queue is currently used because the event queue would result in
            //modal dialogs beign interleaved during event handling.

            if (connection.IsHealthy && error is WFSOException && ((WFSOException)error).IsCommunicationError)
            {
                connection.IsHealthy = false;
            }

            if (!connection.IsHealthy)
            {
                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(false));
                action.BeginInvoke();
            }

            return base.OnConnectionError(connection, error);
        }

        protected override Connection.TransferData OnTransferError(WorkflowConnection connection, Exception error,
            Connection.ItemData itemData)
        {
            //QueueNotificationAction currently uses a command queue, which is less efficient than
            //event queue. A command queue is currently used because the event queue would result in
            //modal dialogs beign interleaved during event handling.

            if (connection.IsHealthy && error is WFSOException && ((WFSOException)error).IsCommunicationError)
            {
                connection.IsHealthy = false;
            }

            if (!connection.IsHealthy)
            {
                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(false));
                action.BeginInvoke();
            }

            return base.OnTransferError(connection, error, itemData);
        }

        protected override Connection.OperationResult OnOperationError(WorkflowConnection connection,
            Exception error, Connection.OperationCommand command)
        {
            //QueueNotificationAction currently uses a command queue, which is less efficient than
            //event queue. A command queue is currently used because the event queue would result in
            //modal dialogs beign interleaved during event handling.

            if (connection.IsHealthy && error is WFSOException && ((WFSOException)error).IsCommunicationError)
            {
                connection.IsHealthy = false;
            }

            if (!connection.IsHealthy)
            {
                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(false));
                action.BeginInvoke();
            }

            return base.OnOperationError(connection, error, command);
        }

        protected override void OnTransferCompleted(WorkflowConnection connection, Connection.ItemData itemData)
        {
            // A success after failure restores health and reports it once. Later successes report
            // nothing while the connection stays healthy.
            if (!connection.IsHealthy)
            {
                connection.IsHealthy = true;

                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(true));
                action.BeginInvoke();
            }

            base.OnTransferCompleted(connection, itemData);
        }

        protected override void OnOperationCompleted(WorkflowConnection connection, Connection.OperationCommand data)
        {
            if (!connection.IsHealthy)
            {
                connection.IsHealthy = true;

                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(true));
                action.BeginInvoke();
            }

            base.OnOperationCompleted(connection, data);
        }

        protected override void OnConnectedToServer(WorkflowConnection connection)
        {
            // After the check above the connection is always healthy, so every connect reports
            // healthy.
            if (!connection.IsHealthy)
            {
                connection.IsHealthy = true;
            }

            if (connection.IsHealthy)
            {
                QueueNotificationAction action = new QueueNotificationAction(
                    new ConnectionHealthNotification(true));
                action.BeginInvoke();
            }

            base.OnConnectedToServer(connection);
        }
        #endregion

        #region Private Properties
        private enum WorkerTasks
        {
            CacheWorkflowServers,
            Reconnect
        }
        #endregion

        #region Private Fields
        private BackgroundWorker worker = new BackgroundWorker();
        private List<DesignerAction> defaultActions = new List<DesignerAction>();
        #endregion
    }
}
