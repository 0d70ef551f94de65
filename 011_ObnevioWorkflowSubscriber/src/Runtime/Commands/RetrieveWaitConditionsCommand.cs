/*
 * Fetches the third-party wait conditions registered for one entry in one repository on behalf of
 * a named subscriber. The constructor captures the subscriber name, repository, entry id and
 * whether parent conditions are wanted. Run picks the matching GetSubscriberConditions overload
 * and appends its results to Conditions.
 */
using Obnevio.Workflow.Objects;
using System.Collections.Generic;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Subscriber.Runtime.Commands
{
    /// <summary>
    /// This command queries the server for registered third party wait conditions
    /// </summary>
    public class RetrieveWaitConditionsCommand : WorkflowManagerCommand
    {
        string subscriberName;
        int entryId;
        string repository;

        List<WaitCondition> conditions = new List<WaitCondition>();

        bool forParentCondition;

        /// <summary>
        /// Constructs a RetrieveWaitConditionsCommand
        /// </summary>
        /// <param name="subscriberName">
        /// The name of the subscriber.
        /// </param>
        /// <param name="repositoryName">
        /// The name of the repository.
        /// </param>
        /// <param name="entryId">
        /// The entryId to retrieve wait conditions for.
        /// </param>
        /// <param name="forParentCondition">
        /// Whether to retrieve the parent conditions.
        /// </param>
        public RetrieveWaitConditionsCommand(string subscriberName, string repositoryName, int entryId, bool forParentCondition)
        {
            this.subscriberName = subscriberName;
            this.repository = repositoryName;
            this.entryId = entryId;
            this.forParentCondition = forParentCondition;
        }

        /// <summary>
        /// Gets a list of wait conditions that match a notification type and entryId
        /// </summary>
        /// <value>
        /// A List of <see cref="WaitCondition"/> inside a generic <see cref="System.Collections.Generic.List">List</see>.
        /// </value>
        public List<WaitCondition> Conditions
        {
            get { return conditions; }
        }

        protected internal override void Run(WorkflowConnection connection, WorkflowSubscriber subscriber)
        {
            if (forParentCondition)
            {
                // The parent-condition request is made by passing true as an extra argument;
                // otherwise the overload without it is called.
                conditions.AddRange(subscriber.GetSubscriberConditions(this.subscriberName, this.entryId, this.repository, true));
            }
            else
            {
                // Results are appended rather than replacing the list, so reusing an instance
                // accumulates conditions.
                conditions.AddRange(subscriber.GetSubscriberConditions(this.subscriberName, this.entryId, this.repository));
            }
        }
    }
}
