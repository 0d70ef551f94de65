/*
 * Receives subscriber trace messages as a single WCF service instance and hands them to the
 * server's SubscriberSystem, resolving that system lazily if the host has not set it.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.ServiceModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DataContracts;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// Represents a service that receives subscriber trace messages from outside the server.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class SubscriberTracingService : ISubscriberTracingService
    {
        #region ISubscriberTracingService Members

        public void Trace(String subscriberName, String repositoryId, int traceType, long sequenceNumber, Object traceLog, Object data)
        {
            try
            {
                InternalTrace(subscriberName, repositoryId, traceType, sequenceNumber, traceLog, data);
            }
            catch (Exception ex)
            {
                // Every failure is only traced here, so a sender never receives a fault for a
                // trace message that could not be logged.
                WfLog.Trace(ex);
            }
        }

        private void InternalTrace(string subscriberName, string repositoryId, int traceType, long sequenceNumber, object traceLog, object data)
        {
            if (this.SubscriberSystem == null)
            {
                this.SubscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
            }

            // If no SubscriberSystem can be found, the message is dropped without notice, and the
            // lookup is tried again on the next call.
            if (this.SubscriberSystem != null)
                this.SubscriberSystem.LogSubscriberTrace(subscriberName, repositoryId, traceType, sequenceNumber, traceLog);
        }
        #endregion

        /// <summary>
        /// Set by SubscriberTracingServiceHost before the host opens; because there is one shared
        /// instance, this value serves all calls.
        /// </summary>
        public SubscriberSystem SubscriberSystem { get; set; }
    }
}
