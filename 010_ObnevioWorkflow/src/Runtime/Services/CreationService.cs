/*
 * Receives workflow start requests through one shared WCF service object and turns each request
 * into a started workflow instance. Each public entry point wraps its work in an interlocked
 * increment and decrement of a static in-progress counter. CreationServiceHost polls that counter
 * during shutdown so it can wait for creations to drain. Requests that arrive as
 * InstanceCreationData become WorkflowCreationDetails with a parameter dictionary and go to the
 * server application. Requests that arrive as WorkflowCreationDetails go straight to
 * WorkflowManager. On failure, request data is copied into the exception's Data and the exception
 * is handed to WfLog, so it does not escape to the caller.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.ServiceModel;
using Obnevio.Workflow.Common.ErrorHandling;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using System.Threading;
using System.Collections.Generic;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// InstanceContextMode.Single is required because CreationServiceHost builds its ServiceHost
    /// from one pre-made CreationService object, and WCF only opens a host given an instance when
    /// the service is a singleton.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CreationService : ICreationService
    {
        /// <summary>
        /// The number of workflow creations in progress.
        /// </summary>
        private static int creationsInProgress;

        /// <summary>
        /// Gets the number of workflow creations in progress. Used for shutdown.
        /// </summary>
        public static int CreationsInProgress
        {
            get
            {
                // A plain read of the counter; the shutdown wait polls it until it reaches zero.
                return CreationService.creationsInProgress;
            }
        }

        #region Interface Methods
        /// <summary>
        /// Creates a workflow instance from instance creation data.
        /// </summary>
        /// <param name="instanceCreationData">The data used to start the workflow instance.</param>
        public void CreateWorkflow(InstanceCreationData instanceCreationData)
        {
            try
            {
                // Incremented before any work so that a shutdown waiting on CreationsInProgress
                // sees this request; the finally block balances it even when creation throws.
                Interlocked.Increment(ref CreationService.creationsInProgress);
                CreationService.CreateWorkflowFromInstanceCreationData(instanceCreationData);
            }
            catch (Exception e)
            {
                // The request's origin, originator and parameters are attached to the exception
                // before logging. The exception is handled here and not rethrown, so the caller
                // receives no fault.
                CreationService.AnnotateException(instanceCreationData, e);
                WfLog.HandleException(e);
            }
            finally
            {
                Interlocked.Decrement(ref CreationService.creationsInProgress);
            }
        }

        /// <summary>
        /// Starts a workflow.
        /// </summary>
        /// <param name="workflowCreationDetails">Details for creating a new workflow instance.</param>
        public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails)
        {
            try
            {
                Interlocked.Increment(ref CreationService.creationsInProgress);
                // The receive timestamp is written before the start call, so it is already among
                // the parameters passed to WorkflowManager.
                AddPerfInformation(workflowCreationDetails);
                // This overload passes Guid.Empty as the instance id, and the same empty id is
                // recorded in the exception data if starting fails.
                WorkflowManager.StartWorkflowInstance(workflowCreationDetails, Guid.Empty);
                // Reached only when the start call returned without throwing, so the
                // started-workflow counters count successful starts only.
                CreationServiceHost.NotifyInstanceCreated();
            }
            catch (Exception e)
            {
                CreationService.AnnotateException(workflowCreationDetails, Guid.Empty, e);
                WfLog.HandleException(e);
            }
            finally
            {
                Interlocked.Decrement(ref CreationService.creationsInProgress);
            }
        }

        /// <summary>
        /// Starts a worklflow with a specified instance id.
        /// </summary>
        /// <param name="workflowCreationDetails">Details for creating a new workflow instance.</param>
        /// <param name="instanceId">The id of the workflow instance to create.</param>
        public void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails, Guid instanceId)
        {
            try
            {
                Interlocked.Increment(ref CreationService.creationsInProgress);
                AddPerfInformation(workflowCreationDetails);
                // Same flow as the overload without an id, except the caller's instanceId goes to
                // WorkflowManager and into any exception annotation.
                WorkflowManager.StartWorkflowInstance(workflowCreationDetails, instanceId);
                CreationServiceHost.NotifyInstanceCreated();
            }
            catch (Exception e)
            {
                CreationService.AnnotateException(workflowCreationDetails, instanceId, e);
                WfLog.HandleException(e);
            }
            finally
            {
                Interlocked.Decrement(ref CreationService.creationsInProgress);
            }
        }

        #endregion
        #region Internal Static Methods
        /// <summary>
        /// Internal method for creating a workflow instance.
        /// </summary>
        /// <param name="instanceCreationData">The data used to start the workflow instance.</param>
        /// <returns>An instance of the workflow instance.</returns>
        internal static WorkflowInstance CreateWorkflowFromInstanceCreationData(InstanceCreationData instanceCreationData)
        {
            Dictionary<string, object> parameters = null;
            // A missing ParameterCollection yields an empty dictionary rather than null, so
            // WorkflowCreationDetails always receives a non-null dictionary.
            if (instanceCreationData.ParameterCollection != null)
            {
                parameters = CreateWorkflowParameters(instanceCreationData.ParameterCollection);
            }
            else
            {
                parameters = new Dictionary<string, object>();
            }
            WorkflowCreationDetails details = new WorkflowCreationDetails(instanceCreationData.WorkflowName, instanceCreationData.RuleName, parameters);

            // The numeric workflow id is looked up from the workflow name through the server
            // application and stored on the details next to the name.
            details.WorkflowId = ServerApplication.Instance.GetWorkflowId(instanceCreationData.WorkflowName);
            // These fixed keys are written after the caller's parameters were copied, so they
            // overwrite any incoming parameter with the same name. For example, a submitted
            // parameter named LfUser is replaced by the initiator's name when an Initiator is
            // present. Each group is added only when its source object is non-null.
            if (instanceCreationData.StartingEntry != null)
            {
                details.Parameters["LfEntryPath"] = instanceCreationData.StartingEntry.FullPath;
                details.Parameters["LfEntryId"] = instanceCreationData.StartingEntry.EntryId;
                details.Parameters["LfEntryGuid"] = instanceCreationData.StartingEntry.EntryGUID;
                details.Parameters["LfServer"] = instanceCreationData.StartingEntry.Server;
                details.Parameters["LfRepository"] = instanceCreationData.StartingEntry.Repository;
            }
            if (instanceCreationData.Initiator != null)
            {
                details.Parameters["LfUser"] = instanceCreationData.Initiator.InitiatorName;
                details.Parameters["LfUserSID"] = instanceCreationData.Initiator.IntiatorSID;
            }
            if (instanceCreationData.FormSubmission != null)
            {
                details.Parameters["submissionId"] = instanceCreationData.FormSubmission.SubmissionId;
                // The whole submission object is stored under its own key, in addition to its id.
                details.Parameters["$FormSubmission"] = instanceCreationData.FormSubmission;
            }

            // The receive time is stamped here because the InstanceCreationData overload of
            // CreateWorkflow does not call AddPerfInformation itself.
            AddPerfInformation(details);
            // This path creates the instance through ServerApplication rather than
            // WorkflowManager. The counters are bumped only after creation returns, and before the
            // instance is handed back.
            WorkflowInstance instance = ServerApplication.Instance.CreateWorkflow(details);
            CreationServiceHost.NotifyInstanceCreated();
            return instance;
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Adds perf information to workflow creation details.
        /// </summary>
        /// <param name="workflowCreationDetails"></param>
        private static void AddPerfInformation(WorkflowCreationDetails workflowCreationDetails)
        {
            // Details without a parameter dictionary are left untouched. Otherwise the current UTC
            // time is written in the round-trip "o" format, replacing any earlier value under the
            // same key.
            if (workflowCreationDetails.Parameters != null)
            {
                workflowCreationDetails.Parameters["$Perf_CreationSvcRecvdTime"] = DateTime.UtcNow.ToString("o");
            }
        }

        /// <summary>
        /// Annotates any exceptions with information that would assist in debugging.
        /// </summary>
        /// <param name="workflowCreationDetails"></param>
        /// <param name="instanceId"></param>
        /// <param name="error"></param>
        private static void AnnotateException(WorkflowCreationDetails workflowCreationDetails, Guid instanceId, Exception error)
        {
            try
            {
                // Entries are written by key, so a request parameter named InstanceId or
                // OriginMachine, copied below, overwrites these values.
                error.Data["InstanceId"] = instanceId;
                error.Data["OriginMachine"] = workflowCreationDetails.OriginMachineName;

                if (workflowCreationDetails != null && workflowCreationDetails.Parameters != null)
                {
                    foreach (KeyValuePair<string, object> param in workflowCreationDetails.Parameters)
                    {
                        error.Data[param.Key] = param.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while annotating is only traced, so the original exception still
                // reaches WfLog.HandleException in the caller.
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Annotates any exceptions with information that would assist in debugging.
        /// </summary>
        /// <param name="instanceCreationData"></param>
        /// <param name="error"></param>
        private static void AnnotateException(InstanceCreationData instanceCreationData, Exception error)
        {
            try
            {
                // A null request leaves the exception without annotations instead of failing.
                if (instanceCreationData != null)
                {
                    error.Data["OriginMachine"] = instanceCreationData.Origin;
                    error.Data["Originator"] = instanceCreationData.Originator;

                    if (instanceCreationData.ParameterCollection != null)
                    {
                        foreach (InstanceParameterData param in instanceCreationData.ParameterCollection)
                        {
                            // Parameters are copied in collection order. A later parameter with
                            // the same Name overwrites an earlier one, and one named OriginMachine
                            // or Originator overwrites the values set above.
                            error.Data[param.Name] = param.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Creates workflow parameters from a InstanceParameterCollection.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static Dictionary<string, object> CreateWorkflowParameters(InstanceParameterCollection parameters)
        {
            Dictionary<string, object> workflowParameters = new Dictionary<string, object>();

            foreach (InstanceParameterData param in parameters)
            {
                // Indexer assignment, unlike Add, does not throw on duplicate names; the last
                // parameter with a given Name wins. For example, two entries named Amount with
                // values 1 and 2 leave Amount = 2.
                workflowParameters[param.Name] = param.Value;
            }
            return workflowParameters;
        }
        #endregion
    }
}
