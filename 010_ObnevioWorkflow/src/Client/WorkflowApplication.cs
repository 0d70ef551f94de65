using System;
using System.Collections.Generic;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The kinds of programs that connect to the workflow server.
    /// </summary>
    public enum WorkflowApplicationType
    {
        Unknown = 0,
        Designer,
        Subscriber,
        WorkflowServerSubscriber,
        WorkflowServer,
    }

    /// <summary>
    /// An error a connection met, as the application is told of it.
    /// </summary>
    public class WorkflowApplicationError
    {
        [Flags]
        public enum ReportMethods
        {
            None = 0,
            Log = 1,
            UI = 2,
        }

        public WorkflowApplicationError(Exception error, ReportMethods reportMethods)
        {
            Error = error;
            Methods = reportMethods;
        }

        public Exception Error { get; private set; }

        public ReportMethods Methods { get; private set; }

        /// <summary>Set by a handler that dealt with the error.</summary>
        public bool Handled { get; set; }

        public bool HasReportMethod(ReportMethods method)
        {
            return (Methods & method) == method;
        }
    }

    /// <summary>
    /// The program that talks to the workflow server: which server it uses (its registration),
    /// what it calls itself, and how it hears of the errors and completions of its connections.
    /// </summary>
    public class WorkflowApplication
    {
        private static WorkflowApplication defaultApplication;
        private readonly List<WorkflowConnection> connections = new List<WorkflowConnection>();

        public WorkflowApplication()
        {
            ApplicationName = AppDomain.CurrentDomain.FriendlyName;
            ApplicationType = WorkflowApplicationType.Unknown;
            Registration = new WorkflowServerRegistration("localhost");
        }

        /// <summary>Where the application keeps the files it downloads from the server.</summary>
        public Obnevio.Workflow.Objects.AttachmentCache Cache { get; } = new Obnevio.Workflow.Objects.AttachmentCache();

        /// <summary>The application of this process; a plain one until a program sets its own.</summary>
        public static WorkflowApplication Default
        {
            get { return defaultApplication ?? (defaultApplication = new WorkflowApplication()); }
            set { defaultApplication = value; }
        }

        public string ApplicationName { get; set; }

        public WorkflowApplicationType ApplicationType { get; set; }

        /// <summary>The workflow server the application connects to.</summary>
        public WorkflowServerRegistration Registration { get; set; }

        /// <summary>True while one of the application's connections is connected.</summary>
        public bool IsConnected
        {
            get
            {
                lock (this.connections)
                {
                    return this.connections.Exists(c => c.IsConnected);
                }
            }
        }

        /// <summary>
        /// The workflow servers named in the local configuration; network discovery is not used.
        /// </summary>
        public static IEnumerable<string> DiscoverServers()
        {
            yield return Environment.MachineName;
        }

        /// <summary>Opens a connection to the registered server.</summary>
        public WorkflowConnection Open()
        {
            var connection = new WorkflowConnection(this, Registration, ApplicationName);
            connection.Connect();
            return connection;
        }

        /// <summary>Disconnects every connection the application still holds.</summary>
        public void Shutdown()
        {
            List<WorkflowConnection> open;
            lock (this.connections)
            {
                open = new List<WorkflowConnection>(this.connections);
            }
            foreach (WorkflowConnection connection in open)
            {
                connection.Disconnect();
            }
        }

        internal void Attach(WorkflowConnection connection)
        {
            lock (this.connections)
            {
                if (!this.connections.Contains(connection))
                {
                    this.connections.Add(connection);
                }
            }
        }

        internal void Detach(WorkflowConnection connection)
        {
            lock (this.connections)
            {
                this.connections.Remove(connection);
            }
        }

        internal void RaiseConnectedToServer(WorkflowConnection connection) { OnConnectedToServer(connection); }

        internal bool RaiseConnectionError(WorkflowConnection connection, Exception error) { return OnConnectionError(connection, error); }

        internal Connection.OperationResult RaiseOperationError(WorkflowConnection connection, Exception error, Connection.OperationCommand command) { return OnOperationError(connection, error, command); }

        internal Connection.TransferData RaiseTransferError(WorkflowConnection connection, Exception error, Connection.ItemData itemData) { return OnTransferError(connection, error, itemData); }

        internal void RaiseOperationCompleted(WorkflowConnection connection, Connection.OperationCommand command) { OnOperationCompleted(connection, command); }

        internal void RaiseTransferCompleted(WorkflowConnection connection, Connection.ItemData itemData) { OnTransferCompleted(connection, itemData); }

        protected virtual void OnWorkflowError(object sender, WorkflowApplicationError error)
        {
        }

        protected virtual void OnConnectedToServer(WorkflowConnection connection)
        {
        }

        /// <summary>
        /// Told when connecting failed; returning false lets the error reach the caller.
        /// </summary>
        protected virtual bool OnConnectionError(WorkflowConnection connection, Exception error)
        {
            OnWorkflowError(connection, new WorkflowApplicationError(error, WorkflowApplicationError.ReportMethods.Log));
            return false;
        }

        /// <summary>
        /// Told when an operation failed; the base throws the error as a <see cref="WFSOException"/>.
        /// </summary>
        protected virtual Connection.OperationResult OnOperationError(WorkflowConnection connection, Exception error, Connection.OperationCommand command)
        {
            OnWorkflowError(connection, new WorkflowApplicationError(error, WorkflowApplicationError.ReportMethods.Log));
            throw WFSOException.Wrap(error);
        }

        /// <summary>
        /// Told when a download failed; the base throws the error as a <see cref="WFSOException"/>.
        /// </summary>
        protected virtual Connection.TransferData OnTransferError(WorkflowConnection connection, Exception error, Connection.ItemData itemData)
        {
            OnWorkflowError(connection, new WorkflowApplicationError(error, WorkflowApplicationError.ReportMethods.Log));
            throw WFSOException.Wrap(error);
        }

        protected virtual void OnOperationCompleted(WorkflowConnection connection, Connection.OperationCommand data)
        {
        }

        protected virtual void OnTransferCompleted(WorkflowConnection connection, Connection.ItemData itemData)
        {
        }
    }

    /// <summary>
    /// An error of the workflow server or of the way to it, as a client sees it.
    /// </summary>
    [Serializable]
    public class WFSOException : Exception
    {
        public WFSOException(string message, Exception inner, bool isCommunicationError)
            : base(message, inner)
        {
            IsCommunicationError = isCommunicationError;
        }

        protected WFSOException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>True when the server could not be reached, rather than refusing the request.</summary>
        public bool IsCommunicationError { get; private set; }

        internal static WFSOException Wrap(Exception error)
        {
            var existing = error as WFSOException;
            if (existing != null)
            {
                return existing;
            }
            bool communication = error is System.ServiceModel.CommunicationException && !(error is System.ServiceModel.FaultException)
                || error is TimeoutException;
            return new WFSOException(error.Message, error, communication);
        }
    }

    /// <summary>
    /// A workflow server as a client names it: a machine, and a port when it is not the default.
    /// </summary>
    public class WorkflowServerRegistration
    {
        public const int DefaultPort = 8085;

        public WorkflowServerRegistration(string serverName)
        {
            ServerName = string.IsNullOrEmpty(serverName) ? "localhost" : serverName.Trim();
        }

        public string ServerName { get; private set; }

        /// <summary>What the server tells about itself (its service name, version, ...), asked over a connection of the default application.</summary>
        public Obnevio.Workflow.ComponentModel.DataContracts.WorkflowServerInfoData Information
        {
            get
            {
                using (var connection = new WorkflowConnection(WorkflowApplication.Default, this, null))
                {
                    connection.Connect();
                    return connection.TransferItems<Obnevio.Workflow.ComponentModel.DataContracts.WorkflowServerInfoData>(new Obnevio.Workflow.Connection.ItemData(Obnevio.Workflow.Connection.KnownTransfer.ServerInformation))[0];
                }
            }
        }

        /// <summary>The management service's address on this server.</summary>
        public Uri ManagementAddress
        {
            get
            {
                string host = ServerName.Contains(":") ? ServerName : ServerName + ":" + DefaultPort;
                return new Uri(string.Format("http://{0}/Workflow/WorkflowManagementService", host));
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as WorkflowServerRegistration;
            return other != null && string.Equals(other.ServerName, ServerName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ServerName);
        }

        public override string ToString()
        {
            return ServerName;
        }
    }

    /// <summary>
    /// Versions of the workflow server's connection, compared with <see cref="WorkflowConnection.ConnectionVersion"/>.
    /// </summary>
    public static class WorkflowConnectionVersions
    {
        public const int WorkflowVersion8_0Major = 8;
        public const int WorkflowVersion8_0Minor = 0;
        public static readonly Version Workflow90 = new Version(9, 0);
        public static readonly Version CurrentVersion = new Version(10, 4);
    }
}
