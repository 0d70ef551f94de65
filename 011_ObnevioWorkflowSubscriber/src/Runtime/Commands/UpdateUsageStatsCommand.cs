/*
 * Sends the subscriber's usage statistics to the workflow server. The constructor stamps the
 * configured subscriber name onto the caller's stats object. Run copies those stats into a new
 * server-side stats record and saves it with Update.
 */
using Obnevio.Workflow.Objects.Subscriber;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;

namespace Obnevio.Workflow.Subscriber.Runtime.Commands
{
    /// <summary>
    /// This class defines the command to update the usage statistics of the subscriber.
    /// </summary>
    public class UpdateUsageStatsCommand : Threads.WorkflowManagerCommand
    {
        SubscriberStatData stats;

        public UpdateUsageStatsCommand(SubscriberStatData stats)
        {
            this.stats = stats;
            // This writes into the object the caller passed in, so the caller sees the name change
            // too.
            stats.SubscriberName = ObnevioSubscriber82.Configuration.SubscriberName;
        }

        protected internal override void Run(WorkflowConnection connection, WorkflowSubscriber subscriber)
        {
            var lfsubstats = subscriber.ConstructNewStats();
            
            lfsubstats.UpdateStats(stats);
            lfsubstats.Update();
        }
    }
}
