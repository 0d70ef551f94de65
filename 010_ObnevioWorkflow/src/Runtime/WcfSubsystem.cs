/*
 * Keeps one ConnectionSession per channel session id, or a single "local" session for calls
 * without one, and looks it up on each call to record timing and the client version. An operation
 * goes through ExecuteOperation. It is either resumed from pendingOperations by its id to take an
 * upload, or created by the first factory that claims it. If it still waits for uploads it is
 * parked and the missing uploads are returned; otherwise it runs through the executor that Start
 * builds from the named configuration section. A download the operation leaves is kept under its
 * transfer id until TransferDataFromServer takes and disposes it, or Stop disposes it. The static
 * current field points at the last constructed instance, so the static members can reach the
 * sessions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Serves the management service's sessions: connects clients, runs their operations through
    /// the communication factories and the configured operation executor, and hands out the
    /// downloads the operations leave.
    /// </summary>
    [DisplayName("WCF operations")]
    public sealed class WcfSubsystem : WorkflowSubsystem
    {
        /// <summary>
        /// Session id for calls made without a channel session; all such calls share this one
        /// session.
        /// </summary>
        private const string LocalSessionId = "local";

        /// <summary>
        /// Given at construction; each group's factories are created only in Start.
        /// </summary>
        private readonly AbstractCommunicationFactory[] factoryGroups;
        /// <summary>
        /// Searched in order, and the first factory that claims an operation or item type wins, so
        /// the order of the groups decides overlaps.
        /// </summary>
        private readonly List<CommunicationServiceFactory> factories = new List<CommunicationServiceFactory>();
        private readonly ConcurrentDictionary<string, ConnectionSession> sessions = new ConcurrentDictionary<string, ConnectionSession>();
        /// <summary>
        /// Operations still waiting for uploads, keyed by operation id; an entry leaves once its
        /// operation is ready and runs.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, WcfOperationContext> pendingOperations = new ConcurrentDictionary<Guid, WcfOperationContext>();
        /// <summary>
        /// Downloads that executed operations left, keyed by transfer id. Each is removed when
        /// handed out, and the ones never fetched are disposed at Stop.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ItemDownloadBase> pendingDownloads = new ConcurrentDictionary<Guid, ItemDownloadBase>();
        private string executorSectionName;
        private IExecutor executor;

        /// <summary>
        /// The most recently constructed instance; the static accessors report no session while it
        /// is null.
        /// </summary>
        private static WcfSubsystem current;

        public WcfSubsystem(params AbstractCommunicationFactory[] factoryGroups)
        {
            this.factoryGroups = factoryGroups;
            current = this;
        }

        /// <summary>
        /// The client version of the session the current call belongs to.
        /// </summary>
        public static WcfClientVersion CurrentSessionClientVersion
        {
            get
            {
                ConnectionSession session = current == null ? null : current.FindSession();
                // Without a session, for example before Connect, the client is taken to be LF10_4,
                // the same value ConnectionSession uses when a client reports Unknown.
                return session == null ? WcfClientVersion.LF10_4 : session.Data.ClientVersion;
            }
        }

        /// <summary>
        /// True when the current call comes from a subscriber's session.
        /// </summary>
        public static bool IsSubscriberConnection()
        {
            ConnectionSession session = current == null ? null : current.FindSession();
            return session != null && string.Equals(session.Data.ApplicationName, ConnectionOptions.SubscriberApplicationName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The configuration string names the task subsystem section whose executor runs the
        /// operations.
        /// </summary>
        public override void Create(string configurationString)
        {
            this.executorSectionName = configurationString;
        }

        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            base.Start(workflowRuntimeHost);
            foreach (AbstractCommunicationFactory group in this.factoryGroups)
            {
                this.factories.AddRange(group.CreateFactories());
            }
            // Built after the factories; a section without an enabled executor makes Start throw a
            // configuration error.
            this.executor = CreateExecutor(this.executorSectionName);
        }

        public override void Stop()
        {
            // Disposes downloads that no client fetched; parked operations are left as they are.
            foreach (ItemDownloadBase download in this.pendingDownloads.Values)
            {
                download.Dispose();
            }
            this.pendingDownloads.Clear();
            base.Stop();
        }

        private static IExecutor CreateExecutor(string sectionName)
        {
            TaskSubsystemSection section = TaskSubsystemSection.GetSectionByName(sectionName);
            if (section != null)
            {
                // Takes the first enabled executor across all runtimes in order, and any later
                // enabled ones are ignored.
                foreach (TaskRuntimeElement runtime in section.Runtimes)
                {
                    foreach (TaskExecutorElement element in runtime.Executors)
                    {
                        if (element.Enabled)
                        {
                            // With throwOnError set, GetType throws for an unknown type name
                            // instead of returning null; the second argument also allows a
                            // non-public parameterless constructor.
                            var created = (IExecutor)Activator.CreateInstance(Type.GetType(element.Type, true), true);
                            created.Initialize(new NamedRuntime(runtime.Name), element);
                            return created;
                        }
                    }
                }
            }
            throw new System.Configuration.ConfigurationErrorsException(string.Format("No executor is configured for the '{0}' operations.", sectionName));
        }

        public ConnectionResults Connect(ConnectionOptions options)
        {
            string id = CurrentSessionId();
            var session = new ConnectionSession(id, options ?? new ConnectionOptions(), CurrentPrincipal());
            // Connecting again on the same channel session replaces the earlier session with a new
            // one under a new key, so the call history starts over.
            this.sessions[id] = session;
            WfLog.Trace("Client connected: {0} from {1} ({2}).", session.Data.ApplicationName, session.Data.MachineName, session.Data.UserName);
            return new ConnectionResults
            {
                SessionId = session.Key,
                ServerName = Environment.MachineName,
                ServerVersion = WorkflowConnectionVersions.CurrentVersion.ToString(),
            };
        }

        public void Disconnect()
        {
            ConnectionSession session;
            if (this.sessions.TryGetValue(CurrentSessionId(), out session))
            {
                // The session stays in the dictionary after Disconnect and is only marked, so
                // RetrieveSessions can filter it out and its trace stays readable.
                session.Data.DisconnectedTime = DateTime.UtcNow;
            }
        }

        public void Ping()
        {
            ConnectionSession session = FindSession();
            if (session != null)
            {
                session.Data.LastCallTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Runs a client's operation. An operation that waits for uploads is kept until the
        /// client sends them under the returned operation id.
        /// </summary>
        public OperationResult ExecuteOperation(OperationCommand command)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Exception failure = null;
            try
            {
                // Every call is timed and recorded, including parked operations and failures, and
                // any exception is rethrown unchanged.
                return ExecuteOperationCore(command);
            }
            catch (Exception ex)
            {
                failure = ex;
                throw;
            }
            finally
            {
                // A call with no session, such as one made before Connect, still runs but isn't
                // recorded.
                ConnectionSession session = FindSession();
                if (session != null)
                {
                    session.Record(command.Operation.ToString(), watch.Elapsed, failure);
                }
            }
        }

        private OperationResult ExecuteOperationCore(OperationCommand command)
        {
            WcfOperationContext context;
            // An empty operation id, or one that isn't parked, starts a new operation. A known id
            // resumes the parked one, and a resume without an upload only checks again whether the
            // operation is ready.
            if (command.OperationId != Guid.Empty && this.pendingOperations.TryGetValue(command.OperationId, out context))
            {
                if (command.Upload != null)
                {
                    context.Operation.AcceptUpload(context, command.Upload);
                }
            }
            else
            {
                // Example: if factories A and B both claim an operation, A creates it; if A then
                // returns null, the operation is refused even though B could have created it.
                CommunicationServiceFactory factory = this.factories.FirstOrDefault(f => f.CanCreateOperation(command.Operation));
                WcfOperationBase operation = factory == null ? null : factory.CreateOperation(command);
                if (operation == null)
                {
                    throw new NotSupportedException(string.Format("The operation '{0}' is not supported.", command.Operation));
                }
                ConnectionSession session = FindSession();
                // The principal comes from the call that creates the operation, and later upload
                // calls reuse this context with that principal.
                context = new WcfOperationContext(command, CurrentPrincipal()) { Operation = operation };
                if (session != null)
                {
                    context.ClientVersion = session.Data.ClientVersion;
                }
                operation.Initialize(context);
            }

            var result = new OperationResult { OperationId = context.OperationId };
            // While uploads are still missing, the context is parked again under its id and the
            // missing parameters are returned, with Executed left false.
            if (!context.Operation.IsReadyForExecute(context))
            {
                this.pendingOperations[context.OperationId] = context;
                result.PendingUploads = new List<MissingParameterData>(context.PendingUploads);
                return result;
            }

            WcfOperationContext ignored;
            // Removed before running, so a parked operation runs only once, and a later call with
            // its id is treated as a new operation.
            this.pendingOperations.TryRemove(context.OperationId, out ignored);
            IResult workResult = this.executor.Execute(context, new SubsystemContextBase());
            // AfterExecute runs before any fault is thrown; success here means only that the
            // executor reported no critical error.
            context.Operation.AfterExecute(workResult.CriticalError == null, context);
            if (workResult.CriticalError != null)
            {
                throw new FaultException(workResult.CriticalError.Message);
            }

            result.Executed = true;
            // The executor's first result is taken as the operation's result, and an error in it
            // is thrown as a fault instead of being returned.
            var operationResult = (WcfOperationResult)workResult.Results[0];
            if (operationResult.Error != null)
            {
                throw new FaultException(operationResult.Error.Message);
            }
            result.Results = new ParameterSet();
            result.Results[WcfOperationResult.ValueName] = operationResult.Value;
            // A download is stored only when the operation succeeded, and the client fetches it by
            // the returned transfer id.
            if (context.PendingDownload != null)
            {
                this.pendingDownloads[context.PendingDownload.TransferId] = context.PendingDownload;
                result.PendingDownload = context.PendingDownload.TransferId;
            }
            return result;
        }

        /// <summary>
        /// Hands out a download: one an operation left (by transfer id) or one a factory creates.
        /// </summary>
        public TransferData TransferDataFromServer(ItemData data)
        {
            ItemDownloadBase download;
            // Taking the download out by its transfer id means it can be fetched only once. An
            // empty or unknown id falls back to a factory that builds the download from the item
            // data.
            if (data.TransferId == Guid.Empty || !this.pendingDownloads.TryRemove(data.TransferId, out download))
            {
                CommunicationServiceFactory factory = this.factories.FirstOrDefault(f => f.CanCreateDownload(data.ItemType));
                if (factory == null)
                {
                    throw new NotSupportedException(string.Format("The download '{0}' is not supported.", data.ItemType));
                }
                download = factory.CreateDownload(data);
            }
            // The download is disposed after its content is read, whichever way it was obtained.
            using (download)
            {
                return new TransferData { ItemType = data.ItemType, FileName = download.FileName, Content = download.GetContent() };
            }
        }

        /// <summary>
        /// The sessions the server knows; with <paramref name="connectedOnly"/> those not
        /// disconnected.
        /// </summary>
        public IEnumerable<ConnectionSessionData> RetrieveSessions(bool connectedOnly)
        {
            return this.sessions.Values.Select(s => s.Data).Where(d => !connectedOnly || d.DisconnectedTime == null).ToList();
        }

        public IEnumerable<SessionCallData> RetrieveSessionCallTrace(string sessionId)
        {
            // The caller may name the session by its key or by its channel session id.
            ConnectionSession session = this.sessions.Values.FirstOrDefault(s => s.Key.ToString() == sessionId || s.Id == sessionId);
            return session == null ? new List<SessionCallData>() : session.GetCalls();
        }

        private ConnectionSession FindSession()
        {
            ConnectionSession session;
            return this.sessions.TryGetValue(CurrentSessionId(), out session) ? session : null;
        }

        private static string CurrentSessionId()
        {
            OperationContext operationContext = OperationContext.Current;
            // Calls with no operation context or no channel session id all map to the shared local
            // session.
            return operationContext == null || operationContext.SessionId == null ? LocalSessionId : operationContext.SessionId;
        }

        private static IPrincipal CurrentPrincipal()
        {
            ServiceSecurityContext security = ServiceSecurityContext.Current;
            // An authenticated Windows identity on the call wins; otherwise the thread's principal
            // is used.
            if (security != null && security.WindowsIdentity != null && !security.IsAnonymous)
            {
                return new WindowsPrincipal(security.WindowsIdentity);
            }
            return Thread.CurrentPrincipal;
        }

        private sealed class NamedRuntime : IRuntime
        {
            public NamedRuntime(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }

        private sealed class ConnectionSession
        {
            /// <summary>
            /// Keeps the latest 100 calls; recording the 101st drops the oldest.
            /// </summary>
            private const int MaxCalls = 100;
            private readonly Queue<SessionCallData> calls = new Queue<SessionCallData>();

            public ConnectionSession(string id, ConnectionOptions options, IPrincipal principal)
            {
                Id = id;
                // The key is a fresh Guid for each session, independent of the channel id, and is
                // what the client gets back as its session id.
                Key = Guid.NewGuid();
                Data = new ConnectionSessionData
                {
                    SessionId = Key,
                    ApplicationName = options.ApplicationName,
                    MachineName = options.MachineName,
                    ClientVersion = options.ClientVersion == WcfClientVersion.Unknown ? WcfClientVersion.LF10_4 : options.ClientVersion,
                    UserName = principal == null ? null : principal.Identity.Name,
                    ConnectedTime = DateTime.UtcNow,
                    LastCallTime = DateTime.UtcNow,
                };
            }

            public string Id { get; private set; }

            public Guid Key { get; private set; }

            public ConnectionSessionData Data { get; private set; }

            public void Record(string operation, TimeSpan duration, Exception error)
            {
                // The queue and the session data change together under the queue's lock, because
                // calls of one session can be recorded from different threads.
                lock (this.calls)
                {
                    Data.LastCallTime = DateTime.UtcNow;
                    Data.CallCount++;
                    this.calls.Enqueue(new SessionCallData { Time = DateTime.UtcNow, Operation = operation, Duration = duration, Error = error == null ? null : error.Message });
                    if (this.calls.Count > MaxCalls)
                    {
                        this.calls.Dequeue();
                    }
                }
            }

            public List<SessionCallData> GetCalls()
            {
                lock (this.calls)
                {
                    // Returns a copy, so callers can enumerate it while new calls are being
                    // recorded.
                    return this.calls.ToList();
                }
            }
        }
    }
}

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// A client session of the management service.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ConnectionSessionData
    {
        [DataMember] public Guid SessionId { get; set; }
        [DataMember] public string ApplicationName { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public WcfClientVersion ClientVersion { get; set; }
        [DataMember] public DateTime ConnectedTime { get; set; }
        [DataMember] public DateTime LastCallTime { get; set; }
        [DataMember] public DateTime? DisconnectedTime { get; set; }
        [DataMember] public int CallCount { get; set; }
    }

    /// <summary>
    /// One operation call of a session.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SessionCallData
    {
        [DataMember] public DateTime Time { get; set; }
        [DataMember] public string Operation { get; set; }
        [DataMember] public TimeSpan Duration { get; set; }
        [DataMember] public string Error { get; set; }
    }
}
