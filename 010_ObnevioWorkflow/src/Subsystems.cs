using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow
{
    /// <summary>
    /// A part of the workflow server with its own life: created from configuration, started with
    /// the server, told when the server is about to stop, then stopped.
    /// </summary>
    public abstract class Subsystem
    {
        /// <summary>Set by the subsystem manager once Start returned.</summary>
        public bool IsStarted { get; set; }

        /// <summary>The host the subsystem was started with.</summary>
        protected IWorkflowRuntimeHost RuntimeHost { get; private set; }

        /// <summary>
        /// True when the subsystem reads its whole configuration element rather than only its
        /// parameter string.
        /// </summary>
        public virtual bool SupportsCreateFromConfigurationElement
        {
            get { return false; }
        }

        public virtual void Create(SubsystemElement element)
        {
        }

        public virtual void Create(string configurationString)
        {
        }

        public virtual void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            RuntimeHost = workflowRuntimeHost;
        }

        public virtual void NotifyStopping()
        {
        }

        public virtual void Stop()
        {
        }
    }

    /// <summary>
    /// Finds the server's subsystems.
    /// </summary>
    public interface ISubsystemManager
    {
        /// <summary>The first subsystem that is a <typeparamref name="T"/>, or null.</summary>
        Subsystem GetSubsystem<T>();

        System.Collections.Generic.IEnumerable<Subsystem> GetAllSubsystems();
    }

    /// <summary>
    /// Told when a workflow runtime has started.
    /// </summary>
    public interface ISubsystemRuntime
    {
        void NotifyRuntimeStarted(WorkflowRuntime workflowRuntime);
    }

    /// <summary>
    /// The workflow server as its subsystems and runtimes see it.
    /// </summary>
    public interface IWorkflowRuntimeHost
    {
        ISubsystemManager GetSubsystemManager();

        int GetWorkflowId(string workflowName);

        string GetWorkflowDisplayName(int workflowId);

        WorkflowRuntime GetWorkflowRuntime(int workflowId);

        WorkflowInstance GetWorkflowInstance(int workflowId, Guid instanceId);

        WorkflowInstance GetWorkflowInstance(int workflowId, Guid instanceId, bool refreshInstanceCache);

        WorkflowInstance CreateWorkflow(WorkflowCreationDetails creationDetails);

        void NotifyWorkflowInstanceFinished(int workflowId, Guid instanceId);

        void StartWorkflowRuntime(int workflowRuntimeId);
    }
}
