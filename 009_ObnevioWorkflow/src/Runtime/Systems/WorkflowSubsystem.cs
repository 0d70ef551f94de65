using System;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Diagnostics;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// A subsystem that is told when a workflow runtime is added to the server or taken away.
    /// </summary>
    public abstract class WorkflowSubsystem : Subsystem
    {
        public virtual void WorkflowRuntimeAdded(WorkflowRuntime workflowRuntime)
        {
        }

        public virtual void WorkflowRuntimeDeleted(WorkflowRuntime workflowRuntime)
        {
        }
    }

    /// <summary>
    /// A workflow subsystem that does its work on a thread of its own: DoWork, then a sleep as long
    /// as the context asks for, until the subsystem stops. An error in DoWork is logged and the
    /// loop goes on.
    /// </summary>
    public abstract class ThreadedWorkflowSubsystem<TOptions, TContext> : WorkflowSubsystem
        where TOptions : ThreadedSubsystemOptions, new()
        where TContext : ThreadedSubsystemContext<TOptions>
    {
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private Thread thread;

        protected TContext Context { get; private set; }

        protected abstract TContext CreateContext(IWorkflowRuntimeHost runtimeHost, TOptions options);

        protected abstract void DoWork(TContext context);

        protected virtual void InitializePerformanceItem(SubsystemPerformance performance)
        {
        }

        protected virtual void InitializeThread(Thread thread)
        {
        }

        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            base.Start(workflowRuntimeHost);
            this.Context = this.CreateContext(workflowRuntimeHost, new TOptions());
            this.InitializePerformanceItem(new SubsystemPerformance(this.GetType().Name, this.Context.PerformanceItems));
            this.stopEvent.Reset();
            this.Context.Running = true;
            this.thread = new Thread(this.Run) { IsBackground = true };
            this.InitializeThread(this.thread);
            this.thread.Start();
        }

        public override void Stop()
        {
            if (this.thread == null)
                return;
            this.Context.Running = false;
            this.Context.Cancel();
            this.stopEvent.Set();
            this.thread.Join();
            this.thread = null;
        }

        private void Run()
        {
            do
            {
                try
                {
                    this.DoWork(this.Context);
                }
                catch (Exception exception)
                {
                    WfLog.HandleException(exception);
                }
                TimeSpan sleep = this.Context.CalculateSleepTime();
                if (sleep < TimeSpan.Zero)
                    sleep = TimeSpan.Zero;
                if (this.stopEvent.WaitOne(sleep))
                    break;
            }
            while (!this.Context.IsCanceled);
        }
    }
}

namespace Obnevio.Workflow.Runtime.Systems
{
    /// <summary>
    /// Settings of a threaded subsystem: the time between two passes of its work.
    /// </summary>
    public class ThreadedSubsystemOptions
    {
        public ThreadedSubsystemOptions()
        {
            this.Interval = TimeSpan.FromMinutes(1);
        }

        public TimeSpan Interval { get; set; }
    }

    /// <summary>
    /// The state of a threaded subsystem's work thread: its host, its options and the counters and
    /// statistics it keeps.
    /// </summary>
    public class ThreadedSubsystemContext<TOptions> : SubsystemContextBase
        where TOptions : ThreadedSubsystemOptions
    {
        private readonly System.Collections.Generic.Dictionary<string, SubsystemPerformanceItem> items =
            new System.Collections.Generic.Dictionary<string, SubsystemPerformanceItem>(StringComparer.OrdinalIgnoreCase);

        public ThreadedSubsystemContext(IWorkflowRuntimeHost host, TOptions options)
        {
            this.Host = host;
            this.Options = options;
        }

        public IWorkflowRuntimeHost Host { get; private set; }

        public TOptions Options { get; private set; }

        /// <summary>Whether the subsystem's work thread runs (from its start until it is stopped).</summary>
        public bool Running { get; set; }

        public System.Collections.Generic.Dictionary<string, SubsystemPerformanceItem> PerformanceItems
        {
            get { return this.items; }
        }

        /// <summary>The time to sleep after a pass.</summary>
        public virtual TimeSpan CalculateSleepTime()
        {
            return this.Options.Interval;
        }

        public void AddItem(SubsystemPerformanceItem item)
        {
            lock (this.items)
                this.items[item.Key] = item;
        }

        /// <summary>The value of the statistic of the key, or default(T) when there is none.</summary>
        public T GetStatistic<T>(string key)
        {
            SubsystemPerformanceItem item;
            lock (this.items)
                this.items.TryGetValue(key, out item);
            Statistic<T> statistic = item as Statistic<T>;
            return statistic != null ? statistic.Value : default(T);
        }

        public void SetStatistic<T>(string key, T value)
        {
            this.AddItem(new Statistic<T> { Key = key, Value = value });
        }

        public void IncrementCounter(string key)
        {
            SubsystemPerformanceItem item;
            lock (this.items)
                this.items.TryGetValue(key, out item);
            Counter counter = item as Counter;
            if (counter != null)
                counter.Increment();
        }

        public void WriteMessage(string format, params object[] args)
        {
            this.TraceMessage(args != null && args.Length > 0 ? string.Format(format, args) : format);
        }
    }

    /// <summary>
    /// What a subsystem is, among the kinds the server knows.
    /// </summary>
    public enum KnownSubsystemType
    {
        Other,
        Startup,
        Subscriber
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SubsystemAttribute : Attribute
    {
        public SubsystemAttribute(KnownSubsystemType type)
        {
            this.Type = type;
        }

        public KnownSubsystemType Type { get; private set; }
    }
}
