using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow
{
    /// <summary>
    /// A client's connection to a workflow server's management service: runs operations (sending
    /// the uploads they wait for) and fetches downloads, and tells its application of errors and
    /// completions.
    /// </summary>
    public partial class WorkflowConnection : IDisposable
    {
        private ChannelFactory<IManageWorkflow> managementFactory;
        private ChannelFactory<IWorkflowServerApi> apiFactory;
        private IManageWorkflow management;
        private IWorkflowServerApi api;
        private ConnectionResults connectionResults;

        public WorkflowConnection(WorkflowApplication application, WorkflowServerRegistration server, string applicationName)
        {
            Application = application;
            Server = server;
            ApplicationName = applicationName ?? application.ApplicationName;
            IsHealthy = true;
        }

        /// <summary>A connection of the default application to its registered server.</summary>
        public static WorkflowConnection CreateDefaultConnection()
        {
            return WorkflowApplication.Default.Open();
        }

        private static WorkflowConnection defaultConnection;

        /// <summary>The default application's shared connection: opened on first use and again once it is no longer connected; nobody disposes it.</summary>
        public static WorkflowConnection DefaultConnection
        {
            get
            {
                if (defaultConnection == null || !defaultConnection.IsConnected)
                {
                    defaultConnection = CreateDefaultConnection();
                }
                return defaultConnection;
            }
        }

        /// <summary>A connection to the named server, under the given application name.</summary>
        public static WorkflowConnection CreateConnection(string serverName, string applicationName)
        {
            var connection = new WorkflowConnection(WorkflowApplication.Default, new WorkflowServerRegistration(serverName), applicationName);
            connection.Connect();
            return connection;
        }

        public WorkflowApplication Application { get; private set; }

        public WorkflowServerRegistration Server { get; private set; }

        public string ApplicationName { get; private set; }

        /// <summary>The name the server is registered under.</summary>
        public string ServerName
        {
            get { return Server.ServerName; }
        }

        /// <summary>Identifies the server, for keys that must differ between servers.</summary>
        public string ServerId
        {
            get { return Server.ServerName; }
        }

        /// <summary>Cleared when a call failed to reach the server, set again when one succeeds.</summary>
        public bool IsHealthy { get; set; }

        public bool IsConnected
        {
            get { return this.management != null && ((ICommunicationObject)this.management).State == CommunicationState.Opened; }
        }

        /// <summary>The version the server reported when the connection was made.</summary>
        public Version ConnectionVersion
        {
            get
            {
                Version version;
                return this.connectionResults != null && Version.TryParse(this.connectionResults.ServerVersion, out version) ? version : new Version(0, 0);
            }
        }

        /// <summary>The answer of the server to the last connect.</summary>
        public ConnectionResults ConnectionResults
        {
            get { return this.connectionResults; }
        }

        public void Connect()
        {
            if (IsConnected)
            {
                return;
            }
            try
            {
                // Plain HTTP (MiteNix.exe.config "local"): Mono's net.tcp serves one session per endpoint at a
                // time; the Api at .../Workflow/Api (Mono routes a request to the first endpoint its path starts with).
                var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                Uri address = Server.ManagementAddress;
                this.managementFactory = new ChannelFactory<IManageWorkflow>(binding, new EndpointAddress(address));
                this.apiFactory = new ChannelFactory<IWorkflowServerApi>(binding, new EndpointAddress(new Uri(address, "Api")));
                this.management = this.managementFactory.CreateChannel();
                this.api = this.apiFactory.CreateChannel();
                this.connectionResults = Call(() => this.management.Connect(new ConnectionOptions
                {
                    ApplicationName = ApplicationName,
                    MachineName = Environment.MachineName,
                    ClientVersion = WcfClientVersion.LF10_4,
                }));
                Application.Attach(this);
            }
            catch (Exception ex)
            {
                CloseChannels();
                IsHealthy = false;
                if (!Application.RaiseConnectionError(this, ex))
                {
                    throw WFSOException.Wrap(ex);
                }
                return;
            }
            Application.RaiseConnectedToServer(this);
        }

        public void Disconnect()
        {
            if (IsConnected)
            {
                try
                {
                    Call(() => this.management.Disconnect());
                }
                catch (CommunicationException)
                {
                }
            }
            CloseChannels();
            Application.Detach(this);
        }

        public void Ping()
        {
            Call(() => this.management.Ping());
        }

        /// <summary>
        /// Runs an operation on the server. When the operation waits for uploads, the uploads
        /// given here are sent one by one under the operation's id until it ran.
        /// </summary>
        public OperationResult ExecuteCommand(OperationCommand command, IDictionary<string, BinaryFileUpload> uploads = null)
        {
            try
            {
                OperationResult result = Call(() => this.management.ExecuteCommand(command));
                while (!result.Executed)
                {
                    MissingParameterData missing = result.PendingUploads[0];
                    BinaryFileUpload upload;
                    if (uploads == null || !uploads.TryGetValue(missing.ParameterName, out upload))
                    {
                        throw new InvalidOperationException(string.Format("The server waits for '{0}', which was not given.", missing.ParameterName));
                    }
                    var next = new OperationCommand(command.Operation)
                    {
                        OperationId = result.OperationId,
                        Upload = new MissingParameterData { ParameterName = missing.ParameterName, UploadData = upload },
                    };
                    result = Call(() => this.management.ExecuteCommand(next));
                }
                Application.RaiseOperationCompleted(this, command);
                return result;
            }
            catch (Exception ex)
            {
                return Application.RaiseOperationError(this, ex, command);
            }
        }

        /// <summary>Fetches a download from the server.</summary>
        public TransferData Transfer(ItemData data)
        {
            try
            {
                TransferData result = Call(() => this.api.TransferDataFromServer(data));
                Application.RaiseTransferCompleted(this, data);
                return result;
            }
            catch (Exception ex)
            {
                return Application.RaiseTransferError(this, ex, data);
            }
        }

        /// <summary>Fetches a download and reads back the items in it.</summary>
        public List<T> TransferItems<T>(ItemData data)
        {
            return ItemDownloadBase.ReadItems<T>(Transfer(data).Content);
        }

        // Mono's HTTP client resumes its waits on the calling thread's synchronization context: on a
        // window's thread (the designer's), which blocks here for the answer, the answer never comes.
        private static T Call<T>(Func<T> call)
        {
            T result = default(T);
            Call(() => { result = call(); });
            return result;
        }

        private static void Call(Action call)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                call();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void CloseChannels()
        {
            foreach (ICommunicationObject channel in new ICommunicationObject[] { (ICommunicationObject)this.management, (ICommunicationObject)this.api, this.managementFactory, this.apiFactory })
            {
                if (channel == null)
                {
                    continue;
                }
                try
                {
                    if (channel.State == CommunicationState.Faulted)
                    {
                        channel.Abort();
                    }
                    else
                    {
                        channel.Close();
                    }
                }
                catch (Exception)
                {
                    channel.Abort();
                }
            }
            this.management = null;
            this.api = null;
            this.managementFactory = null;
            this.apiFactory = null;
        }
    }
}
