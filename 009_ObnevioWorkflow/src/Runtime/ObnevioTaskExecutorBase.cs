using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Collections.Generic;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Base class for ObnevioTaskExecutor classes
    /// </summary>
    public abstract class ObnevioTaskExecutorBase : Obnevio.Workflow.Runtime.Systems.Delegator.IExecutor
    {
        /// <summary>
        /// Method for handling delegation to the ObnevioTaskService SubSystem
        /// </summary>
        /// <param name="runtime">WorkflowRuntime of the DelegationWorkflow</param>
        public abstract void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime);

        /// <summary>
        /// Method for handling the Runtime without a TaskRuntimeService defined.
        /// More can be used if the SubSystem can handle Tasks other than
        /// ObnevioSubSystemTasks
        /// </summary>
        /// <param name="runtime">WorkflowRuntime of the DelegationWorkflow</param>
        /// <param name="taskServiceType">type of the taskService</param>
        public abstract bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType);

        private Obnevio.Workflow.Runtime.Systems.Tasks.ITaskRuntime runtime = null;

        /// <summary>
        /// Gets the assoc runtime
        /// </summary>
        protected Obnevio.Workflow.Runtime.Systems.Tasks.ITaskRuntime Runtime
        {
            get { return this.runtime; }
        }

        /// <summary>
        /// Initializes the Executor with the assoc runtime and configuration
        /// </summary>
        /// <param name="runtime">WorkflowRuntime of the Delegation Workflow</param>
        /// <param name="configuration">configuration of executor</param>
        public void Initialize(Obnevio.Workflow.Runtime.Systems.Delegator.IRuntime runtime, Obnevio.Workflow.Configuration.TaskExecutorElement configuration)
        {
            // Stays null if the runtime passed in is not an ITaskRuntime. The configuration
            // argument is not used.
            this.runtime = runtime as Obnevio.Workflow.Runtime.Systems.Tasks.ITaskRuntime;
        }

        /// <summary>
        /// Makes the actual call to the service, does the service mapping
        /// </summary>
        /// <param name="options">options for the Task Execution</param>
        /// <param name="statusContext">current status context</param>
        public Obnevio.Workflow.Runtime.Systems.Delegator.IResult Execute(object options, Obnevio.Workflow.Runtime.Systems.SubsystemContextBase statusContext)
        {
            // The options must implement IObnevioTaskOptions, or the cast throws before the try
            // block and Execute fails outright instead of returning a result.
            IObnevioTaskOptions obnevioOptions = (IObnevioTaskOptions)options;
            TaskResult result = new TaskResult();
            // No retry is the default, and it still applies when the module or its type cannot be
            // created.
            result.Retry = false;


            //execute the service and get back the result
            //this all depends on the dispatch method
            IObnevioTaskModule module = null;
            try
            {
                Type type = obnevioOptions.GetModule();
                if (type != null)
                {
                    // The module type must have a public parameterless constructor and implement
                    // IObnevioTaskModule. Otherwise an error is thrown and recorded as a
                    // critical, non-retried result.
                    module = Activator.CreateInstance(type) as IObnevioTaskModule;
                    if (module != null)
                    {
                        try
                        {
                            List<object> response = new List<object>();
                            List<Exception> errors = new List<Exception>();
                            TaskRetryOptions retryOptions = new TaskRetryOptions();
                            //execute the module
                            try
                            {
                                response = module.Execute(obnevioOptions);
                                SetResultProperties(result, module, errors);
                            }
                            catch (Exception e)
                            {
                                Exception converted = e;
                                // Exceptions that LFSOException recognises are rewrapped, and the
                                // original stack trace is kept in the exception's Data.
                                if (Obnevio.Connection.LFSOException.IsLFSOException(e))
                                {
                                    converted = new Obnevio.Connection.LFSOException(e);
                                    converted.Data["StackTrace"] = e.StackTrace;
                                }
                                errors.Add(converted);
                                retryOptions.CriticalError = converted;
                            }

                            // On failure the response is still the empty list created above, so
                            // the result always holds an array, never null.
                            result.SetResult(response.ToArray());
                            if (errors.Count > 0)
                                module.ModifyTaskRetryOptions(retryOptions);
                            result.NextRetryAttempt = retryOptions.RetryTime;
                            result.MaxRetryCount = retryOptions.MaxRetryAttempts;
                            result.Retry = retryOptions.Retry;
                            result.CriticalError = retryOptions.CriticalError;
                        }
                        finally
                        {
                            // The module is always disposed, and an error from disposing it is
                            // only traced, so it cannot replace the task's result.
                            try
                            {
                                // if we can dispose of this module, we should.
                                module.Dispose();
                            }
                            catch (Exception ex)
                            {
                                WfLog.Trace(ex);
                                //swallow it
                            }
                        }
                    }
                    else
                    {
                        throw WER.NewInvalidOperationException(593, obnevioOptions.GetType(), "IObnevioTaskModule");
                    }
                }
                else
                {
                    throw WER.NewInvalidOperationException(594, obnevioOptions.GetType());
                }
            }
            catch (Exception e)
            {
                result.CriticalError = e;
                result.Retry = false;
                WfLog.HandleException(e);
            }
            // return
            return result;
        }

        /// <summary>
        /// Method to handle the notification that the <see cref="T:System.Workflow.Runtime.WorkflowRuntime" /> has been deleted.
        /// </summary>
        /// <param name="runtime">
        /// The <see cref="T:System.Workflow.Runtime.WorkflowRuntime" /> object that has been deleted.
        /// </param>
        public virtual void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime)
        {
        }

        /// <summary>
        /// Method to handle the periodic maintenance for the executor
        /// </summary>
        /// <param name="subsystemContext">subsystem context</param>
        /// <param name="collectionContext">collection context</param>
        public virtual void PerformMaintenance(SubsystemContextBase subsystemContext, GCContext collectionContext)
        {
        }

        /// <summary>
        /// Copies the module's warnings and messages into the result. The errors list is not read
        /// here.
        /// </summary>
        private static void SetResultProperties(TaskResult result, IObnevioTaskModule module, List<System.Exception> errors)
        {
            //set the warnings
            foreach (Object warning in module.Warnings)
            {
                result.AddWarning(warning);
            }
            //set the messages
            foreach (string message in module.Messages)
            {
                result.AddMessage(message);
            }
        }
    }
}
