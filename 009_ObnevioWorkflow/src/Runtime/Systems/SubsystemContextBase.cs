using System;

namespace Obnevio.Workflow.Runtime.Systems
{
    /// <summary>
    /// What a subsystem's unit of work reports while it runs: a status line, trace messages, and
    /// whether it has been asked to stop.
    /// </summary>
    public class SubsystemContextBase
    {
        private volatile bool canceled;

        public string Status { get; set; }

        /// <summary>How far the current pass has come, of <see cref="TotalProgress"/>.</summary>
        public int Progress { get; set; }

        public int TotalProgress { get; set; }

        public bool IsCanceled
        {
            get { return this.canceled; }
            set { this.canceled = value; }
        }

        public void Cancel()
        {
            this.canceled = true;
        }

        public void TraceMessage(string message)
        {
            WfLog.Trace("{0}: {1}", this.GetType().Name, message);
        }
    }

    /// <summary>
    /// How thoroughly a collection pass cleans up.
    /// </summary>
    [Flags]
    public enum GCLevels
    {
        None = 0,
        Fast = 1,
        ModerateCollection = 2,
        Maintenance = 4,
        Async = 8,
        DatabaseDisconnected = 16
    }

    /// <summary>
    /// One collection (maintenance) pass over the subsystems.
    /// </summary>
    public class GCContext
    {
        public GCContext(GCLevels levels)
        {
            this.Levels = levels;
        }

        public GCLevels Levels { get; private set; }

        public bool HasLevel(GCLevels level)
        {
            return (this.Levels & level) == level;
        }
    }

    /// <summary>
    /// A subsystem that frees what it holds during collection passes.
    /// </summary>
    public interface ISubsystemDisposable
    {
        void Dispose(SubsystemContextBase context, GCContext collectionContext);
    }
}
