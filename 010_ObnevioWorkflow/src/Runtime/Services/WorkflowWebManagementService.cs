/*
 * Implements the web API for creating workflow instances and holds helpers for reading instance
 * data back. The three create operations read the request body with StreamUtility, choosing JSON
 * or XML by the request's content type. The named variants then replace the body's workflow name
 * with the one from the URL, and all three end in HandlePutWorkflowInstance. That method creates
 * the instance through CreationService and reports the outcome in an APIFault whose Status mirrors
 * an HTTP code. The read helpers parse the instance ID and set 400 or 404 on the current web
 * response when it is malformed or unknown.
 */
using Obnevio.Workflow.Activities.DataContracts;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime.Services
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WorkflowWebManagementService : IWebAPICommon
    {
        /// <summary>
        /// Shared by all calls; resolved from the subsystem manager on first use and reused after
        /// that.
        /// </summary>
        private static WcfSubsystem subsystem;

        protected static WcfSubsystem Subsystem
        {
            get
            {
                if (subsystem == null)
                    subsystem = (WcfSubsystem)WorkflowManager.Instance.GetSubsystemManager().GetSubsystem<WcfSubsystem>();
                return subsystem;
            }
        }

        #region API Calls
        public InstanceCreationResultData CreateInstance(Stream stream)
        {
            return HandlePutWorkflowInstance(
                stream.ReadObject<InstanceCreationData>(WebOperationContext.Current.IncomingRequest.ContentType));
        }

        public InstanceCreationResultData CreateWorkflowInstance(string workflowName, Stream stream)
        {
            InstanceCreationData parameters =
                 stream.ReadObject<InstanceCreationData>(WebOperationContext.Current.IncomingRequest.ContentType);

            // The name from the URL wins over any WorkflowName sent in the body.
            parameters.WorkflowName = workflowName;

            return HandlePutWorkflowInstance(parameters);
        }

        public InstanceCreationResultData QueueWorkflowInstance(string workflowName, Stream stream)
        {
            InstanceCreationData parameters =
                 stream.ReadObject<InstanceCreationData>(WebOperationContext.Current.IncomingRequest.ContentType);

            // Takes the same path as CreateWorkflowInstance; nothing here treats queuing
            // differently from creating.
            parameters.WorkflowName = workflowName;

            return HandlePutWorkflowInstance(parameters);
        }

        /// <summary>
        /// Creates a workflow instance on the workflow server.
        /// This method returns as soon as the workflow is created to return an instance id for further interrogation.
        /// Be aware that a workflow might possibly encounter errors in the process directly after creation; therefore
        /// you will want to check for completion, and potentially a fault message.
        /// </summary>
        /// <param name="parameters">The parameters used to create the workflow instance.</param>
        /// <returns>An instance creation result object that contains the instance guid or null if not created.</returns>
        private static InstanceCreationResultData HandlePutWorkflowInstance(InstanceCreationData parameters)
        {
            InstanceCreationResultData results = new InstanceCreationResultData();
            // The fault object is always present, even on success, so clients read the outcome
            // from Fault.Status.
            results.Fault = new APIFault();

            if (!IsAuthorized())
            {
                // On refusal, the HTTP status and the fault both carry 401, and no instance is
                // created.
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.Unauthorized;
                results.Fault.Status = 401; //unauthorized
                results.Fault.Detail = "Not authorized"; //unauthorized
                results.Fault.DetailCode = results.Fault.Status;
                return results;
            }

            WorkflowInstance wfi = CreationService.CreateWorkflowFromInstanceCreationData(parameters);

            // 202 is set only in the payload; the HTTP status of the response is left unchanged.
            results.Fault.Status = 202;

            //accepted
            results.InstanceId = wfi.InstanceId.ToString();

            return results;
        }

        private static bool IsAuthorized()
        {
            return true;
        }

        private static Dictionary<string, object> CreateWorkflowParameters(InstanceParameterCollection parameters)
        {
            Dictionary<string, object> params1 = new Dictionary<string, object>();

            foreach (InstanceParameterData param in parameters)
            {
                // A later parameter with the same name overwrites an earlier one, so A=1 followed
                // by A=2 yields one entry, A=2. An empty collection gives an empty dictionary.
                params1[param.Name] = param.Value;
            }
            return params1;
        }

        private static WorkflowInstanceData HandleGetWorkflowInstance(string instanceId)
        {
            Guid id;

            // A malformed ID such as "abc" yields 400 and null without touching the database.
            if (!Guid.TryParse(instanceId, out id))
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                return null;
            }

            // The query is disposed when the block exits, including on return.
            using (SearchQuery query = new SearchQuery())
            {
                WorkflowInstanceData instanceData = query.RetrieveInstanceData(id);
                if (instanceData == null)
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.NotFound;
                }
                return instanceData;
            }
        }

        private static FullInstanceDetails HandleGetFullInstanceDetails(string instanceId, string flags)
        {
            Guid id;

            if (!Guid.TryParse(instanceId, out id))
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                return null;
            }

            using (SearchQuery query = new SearchQuery())
            {
                WorkflowInstanceData instanceData = query.RetrieveInstanceData(id);
                // A missing instance sets 404 but does not end the method: details are still
                // queried and a result with null InstanceData is returned.
                if (instanceData == null)
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.NotFound;
                }
                // Both activity details and data items are always requested.
                bool getDataItems = true;
                bool getActivityDetails = true;
                WorkflowDetails details = query.TryRetrieveWorkflowDetails(id,
                    getActivityDetails, getDataItems);
                FullInstanceDetails results = new FullInstanceDetails();
                results.InstanceData = instanceData;
                // Lists are filled only when the details and their parts exist; a missing part
                // leaves the matching list as the result object created it.
                if (details != null)
                {
                    if (details.ActivityDetails != null)
                    {
                        results.ActivityDetails.AddRange(details.ActivityDetails);
                    }
                    if (details.DataItems != null)
                    {
                        results.DataItems.AddRange(details.DataItems);
                    }
                }

                return results;
            }
        }

        #endregion
    }
}
