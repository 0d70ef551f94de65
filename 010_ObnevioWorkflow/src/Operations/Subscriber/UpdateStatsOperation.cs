/*
 * Stores usage statistics sent by a client: Initialize takes the SubscriberStatData from Value,
 * and Execute hands it to SubscriberSystem, from which the factory's SubscriberUsageStats download
 * reads it back.
 */
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// This class represents the part of the implementation for the subscriber
    /// related to updating subscriber usage stats.  This operation doesn't have a way
    /// to directly specify a subscriber by name.  The client proxy sends this system
    /// a SubscriberStatData instance, which identifies the subscriber.
    /// </summary>
    sealed class UpdateStatsOperation : WcfOperationBase
    {
        /// <summary>
        /// Set in Initialize from the Value parameter; the subscriber it concerns is identified
        /// inside this object.
        /// </summary>
        private SubscriberStatData statsData;

        /// <summary>
        /// Gets the operation.
        /// </summary>
        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.UpdateStats;
            }
        }

        /// <summary>
        /// Initializes the operation with data from a client proxy.
        /// </summary>
        /// <param name="context">Details about the service call.</param>
        public override void Initialize(WcfOperationContext context)
        {
            statsData = context.Parameters.GetParameter<SubscriberStatData>("Value");
            // Without Value there is nothing to store, so the call fails before base
            // initialization.
            if (null == statsData)
            {
                throw WER.NewArgumentNullException("Value");
            }

            base.Initialize(context);
        }

        /// <summary>
        /// Executes the operation to update stats for a particular subscriber.
        /// </summary>
        /// <param name="context">Context information passed to this method.</param>
        /// <returns>Result of operation.</returns>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            SubscriberSystem sys = ServerApplication.GetSystem<SubscriberSystem>();
            // Success is returned whenever SetUsageData does not throw.
            sys.SetUsageData(statsData);
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
