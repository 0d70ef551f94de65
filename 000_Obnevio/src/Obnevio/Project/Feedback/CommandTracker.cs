using System;
using System.Collections.Generic;

namespace Obnevio.Project.Feedback
{
    /// <summary>
    /// Records which commands the user runs and from where (menu, toolbar, key...), for product
    /// feedback. The application installs one tracker as CurrentTracker; RecordCommand hands each
    /// use to it, and does nothing while none is installed.
    /// </summary>
    public abstract class CommandTracker : IDisposable
    {
        protected CommandTracker()
        {
            this.Enabled = true;
        }

        public static CommandTracker CurrentTracker { get; set; }

        /// <summary>Whether uses are recorded; the user may turn feedback off.</summary>
        public bool Enabled { get; set; }

        public virtual bool Is90Style
        {
            get { return false; }
        }

        public static void RecordCommand(string commandId, string source, string data = null)
        {
            CommandTracker tracker = CurrentTracker;
            if (tracker != null)
                tracker.AddTrackedItem(commandId, source, data);
        }

        public abstract void AddTrackedItem(string commandId, string source, string data);

#pragma warning disable CS0618
        /// <summary>The uses recorded since the last call, which the tracker forgets.</summary>
        public abstract List<CommandTrackerItem> ClearTracker();
#pragma warning restore CS0618

        public abstract void Initialize();

        public abstract void Dispose();
    }

    /// <summary>One recorded use of a command.</summary>
    [Obsolete("Trackers of the 9.0 style keep their uses themselves.")]
    public class CommandTrackerItem
    {
    }
}
