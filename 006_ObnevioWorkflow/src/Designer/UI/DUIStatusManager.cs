using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>What the designer is busy with, as the jobs that refuse to run meanwhile ask it.</summary>
    public enum DUIStatusType
    {
        Busy,
        AppIsBusy,
        Connecting,
        PendingEdit,
        RunningWorkflow,
        ValidatingWorkflows
    }

    /// <summary>A state the designer is in from BeginStatus until the item is disposed.</summary>
    public sealed class DUIStatusItem : IDisposable
    {
        public DUIStatusItem(DUIStatusType type)
        {
            this.Type = type;
        }

        public DUIStatusType Type { get; private set; }

        internal DUIStatusManager Manager { get; set; }

        public void Dispose()
        {
            if (this.Manager != null)
                this.Manager.EndStatus(this);
            this.Manager = null;
        }
    }

    /// <summary>The states the designer is in at present.</summary>
    public sealed class DUIStatusManager
    {
        private readonly List<DUIStatusItem> items = new List<DUIStatusItem>();

        public DUIStatusItem BeginStatus(DUIStatusItem item)
        {
            lock (this.items)
                this.items.Add(item);
            item.Manager = this;
            return item;
        }

        internal void EndStatus(DUIStatusItem item)
        {
            lock (this.items)
                this.items.Remove(item);
        }

        public bool IsInStatusState(DUIStatusType type)
        {
            lock (this.items)
                return this.items.Exists(item => item.Type == type);
        }
    }
}
