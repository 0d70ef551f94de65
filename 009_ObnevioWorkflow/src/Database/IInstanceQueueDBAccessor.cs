using System;
using System.Collections.Generic;

using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Methods for creating, retrieving, and deleting instance queues from the workflow database.
    /// </summary>
    public interface IInstanceQueueDBAccessor : IDisposable
    {
        /// <summary>
        /// Registers an instance queue into the workflow database.
        /// </summary>
        /// <param name="workflowId">The workflow id to insert</param>
        /// <param name="instanceId">The instance id</param>
        /// <param name="queueName">The name of the queue</param>
        /// <param name="activityName">The name of the activity using the queue</param>
        /// <param name="queueType">The type of queue</param>
        /// <param name="queueData">The queue data to store</param>
        /// <param name="expirationTime">When the queue will expire</param>
        /// <param name="flags">The flags of the queue</param>
        /// <returns>The inserted queue data</returns>
        InstanceQueueData RegisterInstanceQueue(int workflowId, Guid instanceId, Guid queueName, string activityName, string queueType, string queueData, DateTime? expirationTime, int flags);

        /// <summary>
        /// Deletes the instance queue with the given id.
        /// </summary>
        /// <param name="queueId">The queue id</param>
        void DeleteInstanceQueue(long queueId);

        /// <summary>
        /// Deletes all queues corresponding to the given instance id.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        void DeleteInstanceQueueForInstanceId(Guid instanceId);

        /// <summary>
        /// Gets all instance queues that correspond to the given workflow id.
        /// </summary>
        /// <param name="workflowId">The workflow id</param>
        /// <param name="includeData">True to retrieve the queue data, otherwise false</param>
        /// <returns>The collection of instance queue data</returns>
        IEnumerable<InstanceQueueData> GetInstanceQueuesForWorkflowId(int workflowId, bool includeData);

        /// <summary>
        /// Gets all instance queues that correspond to the given instance id.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="includeData">True to retrieve the queue data, otherwise false</param>
        /// <returns>The collection of instance queue data</returns>
        IEnumerable<InstanceQueueData> GetInstanceQueuesForInstanceId(Guid instanceId, bool includeData);

        /// <summary>
        /// Gets the instance queue that correspond to the given queue id.
        /// </summary>
        /// <param name="queueId">The queue id</param>
        /// <param name="includeData">True to retrieve the queue data, otherwise false</param>
        /// <returns>The instance queue data</returns>
        InstanceQueueData GetInstanceQueue(long queueId, bool includeData);
    }
}
