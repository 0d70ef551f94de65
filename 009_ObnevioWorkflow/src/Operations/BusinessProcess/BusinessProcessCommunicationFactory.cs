/*
 * Serves read-only downloads about business process instances: the instance record, its steps, its
 * events and its participants. Every request must carry a "SearchId" naming the instance. Before
 * any data is returned, the instance's workflow is checked against the caller's view permission.
 * Each helper opens and disposes its own BusinessProcessDBHelper. As a result, an authorization
 * check and the data query that follows use two separate helper instances.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Operations.BusinessProcess
{
    internal class BusinessProcessCommunicationFactory : CommunicationServiceFactory
    {
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            // This is a range test on the enum's numeric values. Any KnownTransfer declared
            // between BusinessProcessInstance and BusinessProcessInstanceEvents is claimed too, so
            // the enum's order matters.
            if (transferType >= KnownTransfer.BusinessProcessInstance && transferType <= KnownTransfer.BusinessProcessInstanceEvents)
            {
                return true;
            }

            return base.CanCreateDownload(transferType);
        }

        public override bool CanCreateOperation(KnownOperation operation)
        {
            return base.CanCreateOperation(operation);
        }

        /// <summary>
        /// All four branches read the same "SearchId" long and throw if it is absent. When the
        /// caller may not view the instance, they behave differently. The instance branch returns a
        /// download holding null. The steps, events and participants branches return an empty
        /// BinaryFileDownload, and no query is run.
        /// </summary>
        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            if (data.ItemType == KnownTransfer.BusinessProcessInstance)
            {
                long? nullableParameter = data.GetNullableParameter<long>("SearchId");
                if (!nullableParameter.HasValue)
                {
                    throw WER.NewArgumentNullException("SearchId");
                }

                return GetInstanceData(data, nullableParameter.Value);
            }

            if (data.ItemType == KnownTransfer.BusinessProcessInstanceSteps)
            {
                long? nullableParameter2 = data.GetNullableParameter<long>("SearchId");
                if (!nullableParameter2.HasValue)
                {
                    throw WER.NewArgumentNullException("SearchId");
                }

                if (!IsAuthorizedToViewInstance(data, nullableParameter2.Value))
                {
                    return new BinaryFileDownload();
                }

                return GetInstanceStepsData(nullableParameter2.Value);
            }

            if (data.ItemType == KnownTransfer.BusinessProcessInstanceEvents)
            {
                long? nullableParameter3 = data.GetNullableParameter<long>("SearchId");
                if (!nullableParameter3.HasValue)
                {
                    throw WER.NewArgumentNullException("SearchId");
                }

                if (!IsAuthorizedToViewInstance(data, nullableParameter3.Value))
                {
                    return new BinaryFileDownload();
                }

                return GetInstanceEventsData(nullableParameter3.Value);
            }

            if (data.ItemType == KnownTransfer.BusinessProcessInstanceParticipants)
            {
                long? nullableParameter4 = data.GetNullableParameter<long>("SearchId");
                if (!nullableParameter4.HasValue)
                {
                    throw WER.NewArgumentNullException("SearchId");
                }

                if (!IsAuthorizedToViewInstance(data, nullableParameter4.Value))
                {
                    return new BinaryFileDownload();
                }

                return GetInstanceParticipantData(nullableParameter4.Value);
            }

            return base.CreateDownload(data);
        }

        /// <summary>
        /// Loads the instance once and uses it both for the permission check and as the payload. If
        /// the instance doesn't exist, the null passes through unchanged. If the caller isn't
        /// authorized, the payload is replaced with null, so both cases give the client an empty
        /// MemoryDownload.
        /// </summary>
        private ItemDownloadBase GetInstanceData(ItemData itemData, long id)
        {
            using (BusinessProcessDBHelper businessProcessDBHelper = new BusinessProcessDBHelper())
            {
                ComponentModel.DataContracts.BusinessProcesses.BusinessProcessInstanceData instanceData = businessProcessDBHelper.GetInstance(id, false);
                if (instanceData != null && !PermissionChecker.IsAuthorizedToViewWorkflow(instanceData.WorkflowId, itemData))
                {
                    instanceData = null;
                }

                return new MemoryDownload<ComponentModel.DataContracts.BusinessProcesses.BusinessProcessInstanceData>(instanceData);
            }
        }

        /// <summary>
        /// Returns true when the instance isn't found. In that case the data query still runs, and
        /// its result for a missing id decides what is returned. Only an existing instance whose
        /// workflow the caller can't view yields false.
        /// </summary>
        private bool IsAuthorizedToViewInstance(ItemData itemData, long instanceId)
        {
            using (BusinessProcessDBHelper businessProcessDBHelper = new BusinessProcessDBHelper())
            {
                ComponentModel.DataContracts.BusinessProcesses.BusinessProcessInstanceData instanceData = businessProcessDBHelper.GetInstance(instanceId, false);
                return instanceData == null || PermissionChecker.IsAuthorizedToViewWorkflow(instanceData.WorkflowId, itemData);
            }
        }

        /// <summary>
        /// The DB helper is disposed on return. The BinaryFileDownload is built from the value
        /// GetInstanceSteps returned inside the using block.
        /// </summary>
        private ItemDownloadBase GetInstanceStepsData(long instanceId)
        {
            using (BusinessProcessDBHelper businessProcessDBHelper = new BusinessProcessDBHelper())
            {
                return new BinaryFileDownload(businessProcessDBHelper.GetInstanceSteps(instanceId, false));
            }
        }

        private ItemDownloadBase GetInstanceEventsData(long instanceId)
        {
            using (BusinessProcessDBHelper businessProcessDBHelper = new BusinessProcessDBHelper())
            {
                return new BinaryFileDownload(businessProcessDBHelper.GetInstanceEvents(instanceId, false));
            }
        }

        private ItemDownloadBase GetInstanceParticipantData(long instanceId)
        {
            using (BusinessProcessDBHelper businessProcessDBHelper = new BusinessProcessDBHelper())
            {
                return new BinaryFileDownload(businessProcessDBHelper.GetInstanceParticipants(instanceId, false));
            }
        }
    }
}
