using System;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Runtime
{
    ///<summary>Runtime for a workflow definition</summary>
    public class ObnevioWorkflowRuntime : WorkflowRuntime, IWorkflowRuntimeInfo
    {        /// <summary>
        /// Constructs runtime
        /// </summary>
        /// <param name="configSectionName">configuration section name to use</param>
        public ObnevioWorkflowRuntime(string configSectionName): base(configSectionName)
        {

        }

        /// <summary>
        /// Gets or sets WorkflowId for this ObnevioWorkflowRuntime
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gets or sets the display name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the safe name
        /// </summary>
        public string SafeName { get; set; }

        /// <summary>
        /// Controls how many termination emails to be sent per hour.  It is shared by all the activities.
        /// </summary>
        int emailsRequestedToBeSent = 0;
        int hour = 0;
        DateTime day = DateTime.MinValue;

        /// <summary>
        /// Counts termination e-mail requests against a cap that resets when the UTC hour changes.
        /// The hour is checked twice, once outside the lock and once inside, so only one thread
        /// resets the counter. A later hour on the same UTC day, or any hour on a later day, starts
        /// a new window. An earlier time leaves the counter as it is.
        /// </summary>
        internal bool RegisterToSendTerminationEmail(int terminationEmailsPerHour)
        {
            var now = DateTime.UtcNow;
            var checkHour = now.Hour;
            var checkDay = now.Date;
            if (checkHour != hour || checkDay != day)
            {
                lock (this)
                {
                    if (checkHour != hour || checkDay != day)
                    {
                        if (checkDay > day || (checkDay == day && checkHour > hour))
                        {
                            hour = checkHour;
                            day = checkDay;
                            emailsRequestedToBeSent = 0;
                        }
                    }
                }
            }
            // The counter is incremented before the comparison, so with a cap of 5 only the first
            // 4 requests in an hour return true. A cap of 0 or 1 never allows a send.
            return Interlocked.Increment(ref emailsRequestedToBeSent) < terminationEmailsPerHour;
        }
    }
}
