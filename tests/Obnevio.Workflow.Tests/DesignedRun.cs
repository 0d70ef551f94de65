using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Workflow.Runtime;
using System.Xml;
using Obnevio.Connection;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;

namespace Obnevio.Workflow.Tests
{
    /// <summary>
    /// A workflow as its user makes and runs it: designed from the designer's activity proxies on the designer's root, saved as
    /// the designer saves it (WorkflowSerializer.SaveWorkflow), published through the management service (PublishDefinition:
    /// the server's workflow compiler) and started by the creation service on an entry of a fresh repository, which the
    /// server's connection profile of the repository's name reaches. Made in the server's domain (ManagementHost.InServerDomain).
    /// </summary>
    internal sealed class DesignedRun : IDisposable
    {
        private readonly Runtime.Server server;
        private readonly ServiceHost host;

        /// <summary>A server (with the further subsystems) with its management service at localhost:port, and the fresh repository with its profile.</summary>
        public DesignedRun(int port, params Subsystem[] more)
        {
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            var tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            this.server = new Runtime.Server(new Subsystem[] { wcf, tasks }.Concat(more).ToArray());
            this.Registration = new WorkflowServerRegistration("localhost:" + port);
            this.host = ManagementHost.Open(wcf, this.Registration);
            // As the server's management host tells it when it opens: the current server, which invoked workflows start on.
            ServerApplication.ManagementServiceUrl = "localhost:" + port;
            this.Name = "Designed" + Guid.NewGuid().ToString("N");
            this.Repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(this.Name, "admin", "secret");
            int profile = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = this.Name, Type = WorkflowExternalObjectType.ConnectionProfile,
                Value = new ConnectionProfile(this.Name, "localhost", this.Name, "admin", "secret").ToXML() });
            this.Profile = new WorkflowConnectionProfile { Name = this.Name, Id = profile, ProfileId = Guid.NewGuid() };
        }

        public WorkflowServerRegistration Registration { get; }

        /// <summary>The repository's name, the profile's and the workflow's.</summary>
        public string Name { get; }

        public Obnevio.RepositoryServer.Repository Repository { get; }

        /// <summary>The workflow's link to the server's profile of the repository (its option id there); the activities name it by ProfileId.</summary>
        public WorkflowConnectionProfile Profile { get; }

        /// <summary>
        /// A new workflow, named as the run and linked to the repository's profile, open as in the designer (within its
        /// workflow), with the activities placed on it one after the other.
        /// </summary>
        public LfSequentialWorkflowProxy Design(params IActivityProxyEx[] activities)
        {
            var designed = new LfSequentialWorkflowProxy { DisplayName = this.Name };
            designed.GetProfiles(true).Add(this.Profile);
            new SequentialWorkflowCanvas(designed);
            foreach (IActivityProxyEx activity in activities)
                designed.AddChild(activity);
            return designed;
        }

        /// <summary>Saves the workflow as the designer does and publishes the file; the server's id of the workflow.</summary>
        public int Publish(LfSequentialWorkflowProxyBase designed)
        {
            var file = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
                WorkflowSerializer.Instance.SaveWorkflow(designed.Workflow, writer, true);
            using (var connection = new WorkflowConnection(WorkflowApplication.Default, this.Registration, "Designed run"))
            {
                connection.Connect();
                var publish = new OperationCommand(KnownOperation.PublishDefinition);
                var source = new BinaryFileUpload { FileName = designed.DisplayName + ".wfx", Content = file.ToArray() };
                try
                {
                    return ((WorkflowPublishResults)connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } }).Results[WcfOperationResult.ValueName]).WorkflowId;
                }
                catch (Exception error)
                {
                    // The server's fault, as one that crosses back to the tests' domain (Mono serializes no fault, nor an error holding one).
                    throw new InvalidOperationException("The publish failed: " + error.Message);
                }
            }
        }

        /// <summary>Publishes the workflow, starts it on the entry (none for null) and waits until it has ended.</summary>
        public WorkflowEventArgs Run(LfSequentialWorkflowProxyBase designed, Entry entry, InstanceParameterCollection parameters = null)
        {
            int workflowId = this.Publish(designed);
            WorkflowEventArgs ended = null;
            using (var done = new ManualResetEvent(false))
            {
                WorkflowRuntime runtime = this.server.GetWorkflowRuntime(workflowId);
                EventHandler<WorkflowEventArgs> onEnd = (s, e) => { ended = e; done.Set(); };
                EventHandler<WorkflowCompletedEventArgs> completed = (s, e) => onEnd(s, e);
                EventHandler<WorkflowTerminatedEventArgs> terminated = (s, e) => onEnd(s, e);
                runtime.WorkflowCompleted += completed;
                runtime.WorkflowTerminated += terminated;
                var start = new InstanceCreationData { WorkflowName = designed.DisplayName, RuleName = "Test rule", ParameterCollection = parameters };
                if (entry != null)
                    start.StartingEntry = new InstanceEntryData { Server = "localhost", Repository = this.Name, EntryId = entry.Id, EntryGUID = entry.Guid, FullPath = this.Repository.PathOf(entry) };
                new CreationService().CreateWorkflow(start);
                if (!done.WaitOne(TimeSpan.FromSeconds(60)))
                    throw new TimeoutException("The workflow " + designed.DisplayName + " did not end.");
                runtime.WorkflowCompleted -= completed;
                runtime.WorkflowTerminated -= terminated;
            }
            return ended;
        }

        /// <summary>
        /// Publishes and runs the workflow as Run does; a workflow that did not complete throws its error (as one that
        /// crosses back to the tests' domain: the assertions' exceptions don't).
        /// </summary>
        public WorkflowCompletedEventArgs Complete(LfSequentialWorkflowProxyBase designed, Entry entry, InstanceParameterCollection parameters = null)
        {
            WorkflowEventArgs ended = this.Run(designed, entry, parameters);
            if (!(ended is WorkflowCompletedEventArgs))
                throw new InvalidOperationException("The workflow did not complete: " + ((WorkflowTerminatedEventArgs)ended).Exception);
            return (WorkflowCompletedEventArgs)ended;
        }

        /// <summary>Stops the server; the domain stays loaded, so its idle database connections are closed (PostgreSQL's are few).</summary>
        public void Dispose()
        {
            this.host.Close();
            this.server.Dispose();
            Npgsql.NpgsqlConnection.ClearAllPools();
        }
    }
}
