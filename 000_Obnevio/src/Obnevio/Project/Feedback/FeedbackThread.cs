using System;
using System.Collections.Generic;

namespace Obnevio.Project.Feedback
{
    /// <summary>
    /// Sends the commands a program's CommandTracker recorded to a feedback service, every Interval: a round
    /// runs when InitializeSubmitThread agrees, and OnSubmit sends the uses with the program's properties.
    /// </summary>
    public abstract class FeedbackThread
    {
        protected FeedbackThread(string programName, TimeSpan interval)
        {
            this.ProgramName = programName;
            this.Interval = interval;
        }

        public string ProgramName { get; private set; }

        public TimeSpan Interval { get; private set; }

        /// <summary>The service asked for no more feedback.</summary>
        protected bool IsSuspended { get; set; }

        protected abstract bool InitializeSubmitThread();

#pragma warning disable CS0618
        protected abstract void OnSubmit(List<CommandTrackerItem> trackedItems, Dictionary<string, string> properties);
#pragma warning restore CS0618
    }
}
