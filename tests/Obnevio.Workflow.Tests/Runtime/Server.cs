/*
 * Hosts a workflow runtime in-process for tests. The constructor registers cache handlers on the
 * shared default type kernel, builds a RuntimeHostManager over this object and sets itself as the
 * application's runtime host. It then starts the three built-in subsystems, followed by any passed
 * in. Publish serializes an activity tree to markup, inserts a workflow row, compiles the markup
 * into an assembly and stores both as version 1. Run asks the manager for that workflow's runtime,
 * starts an instance and blocks until it completes or terminates. Dispose stops the runtimes, then
 * the subsystems, and clears the host registration.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Caching;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // The workflow server as WorkflowManager and WorkflowSystemManager join it, with the systems a run needs:
    // the type kernel of TypeKernelInitializer, the subsystems, RuntimeHostManager over this host.
    internal sealed class Server : IWorkflowRuntimeHost, ISubsystemManager, ISubsystemRuntime, IDisposable
    {
        /// <summary>
        /// Subsystems in start order. GetSubsystem returns the first one of the requested type, so
        /// a second subsystem of the same type added through the constructor is never found by it.
        /// </summary>
        private readonly List<Subsystem> systems = new List<Subsystem>();
        private readonly RuntimeHostManager manager;

        public Server(params Subsystem[] more)
        {
            // The default kernel is process-wide, so every Server built in the process registers
            // on the same kernel.
            TypeKernel kernel = TypeKernel.DefaultKernel;
            kernel.RegisterSingleton<IWorkflowVersionCacheHandler, WorkflowVersionCacheHandler>();
            kernel.RegisterSingleton<IWorkflowAssemblyCacheHandler, WorkflowAssemblyCacheHandler>();
            kernel.RegisterSingleton<IServerCache, PrimaryServerCache>();
            RuntimeTypeKernelInitializer.InitializeKernel(kernel);
            this.manager = new RuntimeHostManager(this);
            this.systems.Add(new OptionsSystem());
            this.systems.Add(new InstanceQueueSystem());
            this.systems.Add(new WorkflowRuntimeServiceSystem());
            // Extra subsystems, such as a task database or WCF subsystem, start after the three
            // built-in ones.
            this.systems.AddRange(more);
            // The host is set on the application before any subsystem's Start runs.
            ServerApplication.Instance.SetRuntimeHost(this);
            foreach (Subsystem system in this.systems)
            {
                system.Start(this);
                // IsStarted is set only after Start returns. An exception in Start leaves it
                // false, aborts the constructor and leaves the later subsystems unstarted.
                system.IsStarted = true;
            }
        }

        /// <summary>
        /// Publishes the workflow as the server stores it: a workflow row and, as version 1, the workflow compiler's
        /// assembly, whose workflow type rebuilds the activity tree from its markup.
        /// </summary>
        public int Publish(string name, Activity workflow)
        {
            StringBuilder markup = new StringBuilder();
            // The markup is written without an XML declaration, and the same string goes both to
            // the compiler and into the stored code.
            using (XmlWriter writer = XmlWriter.Create(markup, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new WorkflowMarkupSerializer().Serialize(writer, workflow);
            using (DbHelper helper = new DbHelper())
            using (DbConnection connection = helper.CreateSqlConnection())
            {
                DbCommand insert = connection.CreateCommand();
                // The returning clause makes ExecuteScalar yield the new row's id, which becomes
                // the CompileResult's WorkflowId.
                insert.CommandText = "insert into workflow (name) values (@name) returning workflow_id";
                CommandBuilder.AddParameterValue(insert, "name", name);
                CompileResult compiled = new CompileResult { WorkflowId = Convert.ToInt32(CommandExecutor.ExecuteScalar(insert, true)) };
                // CompileAssembly is non-public and static, so it is reached by reflection with a
                // null target. Its arguments are the result to fill, a command line carrying the
                // assembly version, the workflow's type, the markup and an empty list.
                typeof(WorkflowCompiler).GetMethod("CompileAssembly", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                    new object[] { compiled, new CompilerCommandLine { Version = "1.0.1.0" }, workflow.GetType(), markup.ToString(), new List<string>() });
                // Any exception the compiler recorded fails the test before anything is stored.
                Assert.Empty(compiled.Exceptions);

                DbCommand store = connection.CreateCommand();
                CommandBuilder.PublishedWorkflows.BuildCodeStorageCommand(store);
                CommandBuilder.AddParameterValue(store, "workflow_id", compiled.WorkflowId);
                CommandBuilder.AddParameterValue(store, "code", markup.ToString());
                // The compiled assembly file's bytes are stored alongside the markup.
                CommandBuilder.AddParameterValue(store, "assembly", File.ReadAllBytes(compiled.OutputFile));
                CommandBuilder.AddParameterValue(store, "last_update", DateTime.UtcNow);
                // Every call inserts a new workflow row and stores version 1 under it, so
                // publishing twice gives two workflows, not two versions.
                CommandBuilder.AddParameterValue(store, "version", 1);
                CommandExecutor.ExecuteNonQuery(store, true);
                return compiled.WorkflowId;
            }
        }

        /// <summary>Creates an instance as the creation service does and waits until it has finished.</summary>
        public WorkflowEventArgs Run(int workflowId, Dictionary<string, object> parameters = null)
        {
            // Filled by the completed or terminated handler and read only after the wait has
            // returned.
            WorkflowEventArgs finished = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                EventHandler<WorkflowEventArgs> onEnd = (s, e) => { finished = e; done.Set(); };
                WorkflowRuntime runtime = this.GetWorkflowRuntime(workflowId);
                // Handlers are attached before the instance is created, so an instance that ends
                // at once still signals the event.
                runtime.WorkflowCompleted += (s, e) => onEnd(s, e);
                runtime.WorkflowTerminated += (s, e) => onEnd(s, e);
                this.CreateWorkflow(new WorkflowCreationDetails(workflowId, "Test rule", parameters));
                // Waits at most 30 seconds and fails the test on timeout. The returned args are
                // either WorkflowCompletedEventArgs or WorkflowTerminatedEventArgs.
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            }
            return finished;
        }

        public ISubsystemManager GetSubsystemManager() => this;

        public Subsystem GetSubsystem<T>() => this.systems.Find(s => s is T);

        public IEnumerable<Subsystem> GetAllSubsystems() => this.systems;

        public void NotifyRuntimeStarted(WorkflowRuntime workflowRuntime)
        {
            // Only WorkflowSubsystem instances are told of a new runtime; the as-cast skips the
            // others.
            foreach (Subsystem system in this.systems)
                (system as WorkflowSubsystem)?.WorkflowRuntimeAdded(workflowRuntime);
        }

        public int GetWorkflowId(string workflowName) => this.manager.GetWorkflowId(workflowName);

        public string GetWorkflowDisplayName(int workflowId) => this.manager.GetWorkflowDisplayName(workflowId);

        public WorkflowRuntime GetWorkflowRuntime(int workflowId) => this.manager.GetRuntime(workflowId).WorkflowRuntime;

        public WorkflowInstance GetWorkflowInstance(int workflowId, Guid instanceId) => this.GetWorkflowRuntime(workflowId).GetWorkflow(instanceId);

        /// <summary>
        /// refreshInstanceCache is ignored; the instance always comes from the runtime.
        /// </summary>
        public WorkflowInstance GetWorkflowInstance(int workflowId, Guid instanceId, bool refreshInstanceCache) => this.GetWorkflowInstance(workflowId, instanceId);

        public WorkflowInstance CreateWorkflow(WorkflowCreationDetails creationDetails) => this.manager.StartWorkflowInstance(creationDetails, Guid.Empty, true);

        /// <summary>
        /// Nothing is recorded when an instance ends; Run learns of the end from the runtime's
        /// events instead.
        /// </summary>
        public void NotifyWorkflowInstanceFinished(int workflowId, Guid instanceId)
        {
        }

        /// <summary>
        /// Only asks the manager for the runtime with that id and discards the result.
        /// </summary>
        public void StartWorkflowRuntime(int workflowRuntimeId) => this.manager.GetRuntime(workflowRuntimeId);

        public void Dispose()
        {
            // Runtimes stop before the subsystems, and the application's host is cleared last.
            this.manager.StopAll();
            foreach (Subsystem system in this.systems)
                system.Stop();
            ServerApplication.Instance.SetRuntimeHost(null);
        }
    }
}
