using System;
using System.Threading;
using Obnevio.Workflow.Runtime.Systems;

namespace Obnevio.Workflow
{
    /// <summary>
    /// What one pass of the collector sees: the server's subsystems and the levels it collects at.
    /// </summary>
    public class GCSubsystemContext : SubsystemContextBase
    {
        public GCSubsystemContext(GCContext collectionContext)
        {
            CollectionContext = collectionContext;
        }

        public GCContext CollectionContext { get; private set; }
    }

    /// <summary>
    /// The server's collector: at an interval it lets every disposable subsystem release what it
    /// holds, then runs the derived class's own maintenance.
    /// </summary>
    public abstract class GCSubsystem : Subsystem
    {
        private TimeSpan interval = TimeSpan.FromMinutes(1);
        private Thread thread;
        private readonly ManualResetEvent stopping = new ManualResetEvent(false);

        /// <summary>The configuration string is the interval in seconds.</summary>
        public override void Create(string configurationString)
        {
            int seconds;
            if (int.TryParse(configurationString, out seconds) && seconds > 0)
            {
                this.interval = TimeSpan.FromSeconds(seconds);
            }
        }

        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            base.Start(workflowRuntimeHost);
            this.thread = new Thread(WorkLoop) { IsBackground = true, Name = GetType().Name };
            this.thread.Start();
        }

        public override void NotifyStopping()
        {
            this.stopping.Set();
            base.NotifyStopping();
        }

        public override void Stop()
        {
            this.stopping.Set();
            if (this.thread != null)
            {
                this.thread.Join(TimeSpan.FromSeconds(30));
            }
            base.Stop();
        }

        /// <summary>Collects once, at the given levels.</summary>
        public void Collect(GCLevels levels)
        {
            var context = new GCSubsystemContext(new GCContext(levels));
            foreach (Subsystem subsystem in RuntimeHost.GetSubsystemManager().GetAllSubsystems())
            {
                var disposable = subsystem as ISubsystemDisposable;
                if (disposable != null)
                {
                    try
                    {
                        disposable.Dispose(context, context.CollectionContext);
                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleException(ex);
                    }
                }
            }
            if (context.CollectionContext.HasLevel(GCLevels.ModerateCollection))
            {
                GC.Collect();
            }
            OnAfterWorkLoop(context);
        }

        /// <summary>The derived class's maintenance after each pass.</summary>
        protected abstract void OnAfterWorkLoop(GCSubsystemContext context);

        private void WorkLoop()
        {
            while (!this.stopping.WaitOne(this.interval))
            {
                try
                {
                    Collect(GCLevels.Fast | GCLevels.Maintenance);
                }
                catch (Exception ex)
                {
                    WfLog.HandleException(ex);
                }
            }
        }
    }
}
