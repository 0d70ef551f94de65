/*
 * Builds a workflow-instance creation request from starting-workflow information and extra
 * parameters, posts it as XML to a workflow server, and turns the reply or any failure into a
 * StartWorkflowResponse. The constructor fills the shared instanceCreationData once. Each
 * StartWorkflow call sets the workflow name on that same object, serializes it with
 * DataContractSerializer into the POST body, and deserializes an InstanceCreationResultData from
 * the response stream. Failures inside the request block are recorded in the response rather than
 * thrown. StartWorkflowWaitForEvent follows the same path, but it blocks on a wait handle before
 * sending and times the exchange with a stopwatch.
 */
namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Threading;
    using Obnevio.Workflow.Web;

    /// <summary>
    /// WorkflowStarter
    /// </summary>
    [ComVisible(false)]
    public class WorkflowStarter
    {
        #region Private fields

        /// <summary>
        /// instance creation data
        /// </summary>
        private InstanceCreationData instanceCreationData = new InstanceCreationData();

        #endregion

        /// <summary>
        /// Initializes a new instance of the WorkflowStarter class.
        /// </summary>
        /// <param name="startingWorkflowInformation">information about the starting of the workflow.</param>
        /// <param name="parameters">array of parameters</param>
        public WorkflowStarter(IStartingWorkflowInformation startingWorkflowInformation, StartingWorkflowParameter[] parameters)
        {
            // The initiator's name and SID are copied as given, without validation, so null values
            // from the caller go into the request unchanged.
            this.instanceCreationData.Initiator = new InstanceUserData();
            this.instanceCreationData.Initiator.InitiatorName = startingWorkflowInformation.InitiatorName;
            this.instanceCreationData.Initiator.IntiatorSID = startingWorkflowInformation.InitiatorSID;
            
            // Server, repository, entry id, GUID and full path of the entry are copied directly
            // from the starting information.
            this.instanceCreationData.StartingEntry = new InstanceEntryData();
            this.instanceCreationData.StartingEntry.Server = startingWorkflowInformation.ObnevioServer;
            this.instanceCreationData.StartingEntry.Repository = startingWorkflowInformation.ObnevioRepository;
            this.instanceCreationData.StartingEntry.EntryId = startingWorkflowInformation.EntryID;
            this.instanceCreationData.StartingEntry.EntryGUID = startingWorkflowInformation.EntryGuid;
            this.instanceCreationData.StartingEntry.FullPath = startingWorkflowInformation.FullPath;
            
            this.instanceCreationData.RuleName = startingWorkflowInformation.ApplicationName;
            // A null or empty ApplicationName falls back to a fixed rule name. For example, ""
            // becomes "Obnevio Client", while "Scanner" is kept.
            if (string.IsNullOrEmpty(startingWorkflowInformation.ApplicationName))
            {
                this.instanceCreationData.RuleName = "Obnevio Client";
            }

            // The built-in parameters are appended before the caller's parameters, and each is
            // added only when its source value is present.
            if (string.IsNullOrEmpty(startingWorkflowInformation.ObnevioRepositoryGuid) == false)
            {
                AddParameter("LfRepositoryGuid", startingWorkflowInformation.ObnevioRepositoryGuid);
            }

            // Only a positive id counts as present, so 0 or a negative value adds no parameter.
            if (startingWorkflowInformation.BusinessProcessEntityId > 0)
            {
                AddParameter("LfBusinessProcessEntityId", startingWorkflowInformation.BusinessProcessEntityId);
            }

            // A positive process id adds three parameters: the id itself, then the boolean flags
            // "$ESR" and "$BP", both set to true.
            if (startingWorkflowInformation.BusinessProcessId > 0)
            {
                AddParameter("LfBusinessProcessId", startingWorkflowInformation.BusinessProcessId);
                AddParameter("$ESR", true);
                AddParameter("$BP", true);
            }

            // A null array is allowed and adds nothing. Each entry is appended by name and value
            // without checks, after the built-in parameters.
            if (parameters != null)
            {
                foreach (StartingWorkflowParameter p in parameters)
                {
                    AddParameter(p.Name, p.Value);
                }
            }
        }

        /// <summary>
        /// Starts a workflow
        /// </summary>
        /// <param name="workflowProcessInformation">process information</param>
        /// <returns>IStartWorkflowRespnse</returns>
        public IStartWorkflowResponse StartWorkflow(ProcessInformation workflowProcessInformation)
        {
            // This check runs before any request is made, so a null argument throws instead of
            // producing an error response.
            if (workflowProcessInformation == null)
            {
                throw new ArgumentNullException("workflowProcessInformation");
            }

            return this.StartWorkflow(workflowProcessInformation.WorkflowName, workflowProcessInformation.WorkflowServer);
        }

        /// <summary>
        /// Starts a workflow
        /// </summary>
        /// <param name="workflowName">The name of the workflow to start</param>
        /// <param name="postUri">uri to post to</param>
        /// <returns>StartWorkflowResponse</returns>
        public StartWorkflowResponse StartWorkflow(string workflowName, string postUri)
        {
            // The Uri is constructed outside the try block of the overload it calls. A null or
            // malformed string therefore throws to the caller rather than coming back as an error
            // response.
            return this.StartWorkflow(workflowName, new Uri(postUri));
        }

        /// <summary>
        /// Starts a workflow
        /// </summary>
        /// <param name="workflowName">The name of the workflow to start</param>
        /// <param name="postUri">uri to post to</param>
        /// <returns>StartWorkflowResponse</returns>
        public StartWorkflowResponse StartWorkflow(string workflowName, Uri postUri)
        {
            // The name is stored on the shared request object. Later calls on the same starter
            // send the same initiator, entry and parameters, with only this name replaced.
            this.instanceCreationData.WorkflowName = workflowName;
            
            // The serializer is built from the runtime type of the data object, and that object is
            // written as the whole POST body.
            DataContractSerializer contractSerializer = new DataContractSerializer(this.instanceCreationData.GetType());
            StartWorkflowResponse response = new StartWorkflowResponse();
            try
            {
                WebRequest request = WebRequest.Create(postUri);
                request.Method = "POST";
                request.ContentType = "text/xml";
                // Requests authenticate with the default credentials of the current process or
                // user.
                request.UseDefaultCredentials = true;
                // The request stream is disposed before GetResponse is called, which completes the
                // body before the reply is requested.
                using (Stream rs = request.GetRequestStream())
                {
                    contractSerializer.WriteObject(rs, this.instanceCreationData);
                }

                // For HTTP requests, error status codes surface here as a WebException, which the
                // first catch below reports as NetworkError.
                using (WebResponse webResponse = request.GetResponse())
                {
                    using (Stream streamReader = webResponse.GetResponseStream())
                    {
                        DataContractSerializer serilizer = new DataContractSerializer(typeof(InstanceCreationResultData));
                        InstanceCreationResultData resultData = (InstanceCreationResultData)serilizer.ReadObject(streamReader);

                        // The detail code and message are copied whatever the status is. If the
                        // reply has no fault object, the resulting exception is caught by the
                        // general handler and reported as UnknownError with code 0.
                        response.DetailedErrorCode = resultData.fault.DetailCode;
                        response.DetailedErrorMessage = resultData.fault.Detail;
                        // Server statuses are mapped one to one, except that SPError becomes
                        // WorkflowError. Any status not listed becomes UnknownError.
                        switch (resultData.fault.Status)
                        {
                            case InstanceCreationReturnCodes.Success:
                                response.ResponseErrorCode = ResponseErrorCode.Success;
                                break;
                            case InstanceCreationReturnCodes.PreconditionFailed:
                                response.ResponseErrorCode = ResponseErrorCode.PreconditionFailed;
                                break;
                            case InstanceCreationReturnCodes.ObnevioError:
                                response.ResponseErrorCode = ResponseErrorCode.ObnevioError;
                                break;
                            case InstanceCreationReturnCodes.SPError:
                                response.ResponseErrorCode = ResponseErrorCode.WorkflowError;
                                break;
                            default:
                                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
                                break;
                        }

                        // The instance id is copied even when the status is not Success.
                        response.WorkflowInstanceId = resultData.instanceId;
                    }
                }
            }
            catch (WebException we)
            {
                // The WebExceptionStatus value is stored as its integer, and the error is
                // classified as a network failure.
                response.DetailedErrorCode = (int)we.Status;
                response.DetailedErrorMessage = we.Message;
                response.ResponseErrorCode = ResponseErrorCode.NetworkError;
            }
            catch (ExternalException ex)
            {
                // ExternalException carries a native error code, such as an HRESULT, which is kept
                // as the detailed code.
                response.DetailedErrorCode = ex.ErrorCode;
                response.DetailedErrorMessage = ex.Message;
                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
            }
            catch (Exception error)
            {
                // Any other exception leaves the detailed code at 0 and keeps only the message.
                response.DetailedErrorCode = 0;
                response.DetailedErrorMessage = error.Message;
                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
            }

            return response;
        }

        /// <summary>
        /// This works like StartWorkflow(string, Uri), but the caller's wait handle decides when
        /// the body is sent, and the stopwatch is started and stopped around the exchange. Outcomes
        /// are reported the same way, and the wait handle, stopwatch and URI must be non-null,
        /// because the request is created before the wait and the stopwatch is used right after it.
        /// </summary>
        public StartWorkflowResponse StartWorkflowWaitForEvent(string workflowName, Uri postUri, WaitHandle waitForRequest, Stopwatch stopWatch)
        {
            this.instanceCreationData.WorkflowName = workflowName;

            DataContractSerializer contractSerializer = new DataContractSerializer(this.instanceCreationData.GetType());
            StartWorkflowResponse response = new StartWorkflowResponse();
            try
            {
                WebRequest request = WebRequest.Create(postUri);
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.UseDefaultCredentials = true;
                // WaitOne with no timeout blocks until the handle is signaled. The request object
                // exists already, but nothing has been sent yet.
                waitForRequest.WaitOne();
                // The timing starts after the wait, so it excludes waiting time. It covers writing
                // the body and receiving the response.
                stopWatch.Start();
                using (Stream rs = request.GetRequestStream())
                {
                    contractSerializer.WriteObject(rs, this.instanceCreationData);
                }

                using (WebResponse webResponse = request.GetResponse())
                {
                    // The stopwatch stops once the response is obtained, before deserialization.
                    // If an exception is thrown earlier, it is left running.
                    stopWatch.Stop();
                    using (Stream streamReader = webResponse.GetResponseStream())
                    {
                        DataContractSerializer serilizer = new DataContractSerializer(typeof(InstanceCreationResultData));
                        InstanceCreationResultData resultData = (InstanceCreationResultData)serilizer.ReadObject(streamReader);

                        response.DetailedErrorCode = resultData.fault.DetailCode;
                        response.DetailedErrorMessage = resultData.fault.Detail;
                        switch (resultData.fault.Status)
                        {
                            case InstanceCreationReturnCodes.Success:
                                response.ResponseErrorCode = ResponseErrorCode.Success;
                                break;
                            case InstanceCreationReturnCodes.PreconditionFailed:
                                response.ResponseErrorCode = ResponseErrorCode.PreconditionFailed;
                                break;
                            case InstanceCreationReturnCodes.ObnevioError:
                                response.ResponseErrorCode = ResponseErrorCode.ObnevioError;
                                break;
                            case InstanceCreationReturnCodes.SPError:
                                response.ResponseErrorCode = ResponseErrorCode.WorkflowError;
                                break;
                            default:
                                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
                                break;
                        }

                        response.WorkflowInstanceId = resultData.instanceId;
                    }
                }
            }
            catch (WebException we)
            {
                response.DetailedErrorCode = (int)we.Status;
                response.DetailedErrorMessage = we.Message;
                response.ResponseErrorCode = ResponseErrorCode.NetworkError;
            }
            catch (ExternalException ex)
            {
                response.DetailedErrorCode = ex.ErrorCode;
                response.DetailedErrorMessage = ex.Message;
                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
            }
            catch (Exception error)
            {
                response.DetailedErrorCode = 0;
                response.DetailedErrorMessage = error.Message;
                response.ResponseErrorCode = ResponseErrorCode.UnknownError;
            }

            return response;
        }

        /// <summary>
        /// Adds a new parameter to the starting workflow request
        /// </summary>
        /// <param name="parameterName">parameter name</param>
        /// <param name="parameterValue">parameter value</param>
        private void AddParameter(string parameterName, object parameterValue)
        {
            // The collection is created on first use. Every parameter, including a repeated name,
            // is appended as a new entry in call order.
            if (this.instanceCreationData.ParameterCollection == null)
            {
                this.instanceCreationData.ParameterCollection = new InstanceParameterCollection();
            }

            InstanceParameterData parameterData = new InstanceParameterData();
            parameterData.Name = parameterName;
            parameterData.Value = parameterValue;

            this.instanceCreationData.ParameterCollection.Add(parameterData);
        }
    }
}
