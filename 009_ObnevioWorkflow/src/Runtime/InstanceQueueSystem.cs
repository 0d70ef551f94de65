/*
 * Stores and removes workflow instance queues through a database accessor that is created for each
 * operation and disposed when it ends. The accessor type comes from the constructor; without one,
 * InstanceQueueDBHelper is used, and subclasses can override CreateAccessor. When attached to a
 * workflow runtime the subsystem adds itself as a runtime service, and on detach it removes the
 * IInstanceQueueService service. Registering returns a token whose queue id is later used to
 * delete that queue singly or in a batch.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Systems;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using System.Workflow.Runtime.Tracking;


namespace Obnevio.Workflow.Runtime
{
    public class InstanceQueueSystem : WorkflowSubsystem, IInstanceQueueService
    {
        #region Constructors
        /// <summary>
        /// Leaves DBAccessorType null, so CreateAccessor falls back to InstanceQueueDBHelper.
        /// </summary>
        public InstanceQueueSystem()
        { }

        /// <summary>
        /// The given type is instantiated by reflection on every operation, so it needs a public
        /// parameterless constructor and must implement IInstanceQueueDBAccessor.
        /// </summary>
        public InstanceQueueSystem(Type databaseAccessor): base()
        { 
            DBAccessorType = databaseAccessor;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Private by default, so only the constructor sets it.
        /// </summary>
        Type DBAccessorType { get; set; }

        #endregion

        #region IInstanceQueueService Members

        public InstanceQueueToken RegisterInstanceQueue(int workflowId, Guid instanceId, Guid queueName, string activityName,
                                                        string queueType, string queueData,
                                                        DateTime? expirationTime, ActivityQueueServiceFlags flags)
        {
            using (IInstanceQueueDBAccessor helper = CreateAccessor())
            {
                // The flags enum is stored as its int value; the returned token pairs the queue id
                // assigned by the accessor with the caller's queueName, not a value read back.
                InstanceQueueData data = helper.RegisterInstanceQueue(workflowId, instanceId, queueName, activityName, queueType, queueData, expirationTime, (int)flags);

                InstanceQueueToken token =
                    new InstanceQueueToken()
                    {
                        QueueId = data.QueueId,
                        QueueName = queueName
                    };

                return token;
            }
        }

        public void DeleteInstanceQueue(long queueId)
        {
            using (IInstanceQueueDBAccessor helper = CreateAccessor())
            {
                helper.DeleteInstanceQueue(queueId);
            }
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// The cast throws InvalidCastException if the configured type does not implement
        /// IInstanceQueueDBAccessor.
        /// </summary>
        protected virtual IInstanceQueueDBAccessor CreateAccessor()
        {
            if (DBAccessorType == null)
                return new InstanceQueueDBHelper();
            else
                return (IInstanceQueueDBAccessor)Activator.CreateInstance(DBAccessorType);       
        }

        #endregion

        /// <summary>
        /// Adds this same instance to the runtime's services on attach; removal on detach goes by
        /// the IInstanceQueueService type.
        /// </summary>
        public override void WorkflowRuntimeAdded(WorkflowRuntime workflowRuntime)
        {
            workflowRuntime.AddService(this);
        }

        public override void WorkflowRuntimeDeleted(WorkflowRuntime workflowRuntime)
        {
            workflowRuntime.RemoveService(typeof(IInstanceQueueService));
        }

        #region Internal Methods

        /// <summary>
        /// Each lookup opens an accessor, returns the accessor's result directly and disposes the
        /// accessor; retrieveValue passes through unchanged.
        /// </summary>
        internal IEnumerable<InstanceQueueData> GetWorkflowQueues(int workflowId, bool retrieveValue)
        {
            using (IInstanceQueueDBAccessor helper = this.CreateAccessor())
            {
                return helper.GetInstanceQueuesForWorkflowId(workflowId, retrieveValue);
            }
        }

        internal IEnumerable<InstanceQueueData> GetInstanceQueues(Guid instanceId, bool retrieveValue)
        {
            using (IInstanceQueueDBAccessor helper = this.CreateAccessor())
            {
                return helper.GetInstanceQueuesForInstanceId(instanceId, retrieveValue);
            }
        }

        internal InstanceQueueData GetInstanceQueue(long queueId, bool retrieveValue)
        {
            using (IInstanceQueueDBAccessor helper = this.CreateAccessor())
            {
                return helper.GetInstanceQueue(queueId, retrieveValue);
            }
        }
         
        /// <summary>
        /// One accessor serves the whole batch. A failed delete is logged with the queue name and
        /// id without raising an event, and the loop moves to the next token, so one bad queue does
        /// not stop the rest.
        /// </summary>
        internal void DeleteInstanceQueues(InstanceQueueTokenCollection instanceQueueTokenCollection)
        {
            using (IInstanceQueueDBAccessor helper = CreateAccessor())
            {
                foreach (InstanceQueueToken token in instanceQueueTokenCollection)
                {
                    try
                    {
                        helper.DeleteInstanceQueue(token.QueueId);
                    }
                    catch (Exception exc)
                    {
                        exc.Data["Queue Name"] = token.QueueName;
                        exc.Data["Queue Id"] = token.QueueId;
                        WfLog.HandleExceptionNoEvent(exc);
                    }
                }
            }
        }

        #endregion
    }
}
