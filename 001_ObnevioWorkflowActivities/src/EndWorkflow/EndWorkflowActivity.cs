/*
 * Runs when the workflow reaches this step and ends the workflow it belongs to, the workflow that
 * invoked it, or both, as chosen by the flags in Options. Execute first resolves tokens in the
 * reason text. It then turns that text into a completion reason or a termination message. If
 * RunOnParent is set, it finds the invoker on the root activity or in the workflow parameters and
 * terminates that instance through the runtime host. If RunOnSelf is set, it calls a non-public
 * terminate method on the execution context through reflection, and uses the runtime host if that
 * does not work. The parent is handled before the current workflow, and any exception that escapes
 * is tracked instead of faulting the activity.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.Runtime;
using System.Xml.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.EndWorkflow
{
    public class EndWorkflowActivity : ActivityBase
    {
        /// <summary>
        /// Registered as metadata, so the value is fixed with the workflow definition rather than
        /// set per running instance.
        /// </summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(EndWorkflowOptions),
            typeof(EndWorkflowActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        /// <summary>
        /// The proxy's Publish assigns its options to a property with this same name, so the two
        /// strings must stay equal.
        /// </summary>
        internal const string OptionsPropertyName = "Options";

        public EndWorkflowOptions Options
        {
            get { return (EndWorkflowOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// Returns Closed on every path except one: the runtime-host fallback for ending the
        /// current workflow returns Executing.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            try
            {
                // The root activity supplies the invoker information, the workflow name and the
                // parent-ended marker.
                var root = ActivityUtils.GetRootActivity(this);

                //retrieve and resolve terminate reason
                var tokenService = ActivityUtils.GetTokenService(executionContext);
                var resolvedReason = tokenService.ResolveTokens(this, Options.Reason);

                // A completed workflow's reason is passed on as resolved, even when empty; only
                // the terminate branch below swaps an empty reason for the default text.
                if (Options.IsCompleted)
                {
                    resolvedReason = TrackSpecialItem.CreateCompletedWorkflowReason(resolvedReason);
                }
                else
                {
                    if (string.IsNullOrEmpty(resolvedReason))
                    {
                        resolvedReason = ActivityWarnings.EndWorkflowTerminateDefaultReason;
                    }

                    //Set the reason for termination
                    resolvedReason = string.Format(ActivityWarnings.EndWorkflowTerminate, QualifiedName, resolvedReason);
                }

                //------------------------
                //*End Parent Workflow*
                //------------------------
                if (Options.RunOnParent)
                {
                    //end the parent workflow
                    var info = RetrieveInvokerInformation(root);
                    // The parent is ended only when both the instance id and the workflow name are
                    // known; if either is missing, the EndWorkflowNoParent warning is tracked
                    // instead.
                    if (info.InvokingInstanceId != Guid.Empty && !string.IsNullOrEmpty(info.InvokingWorkflowName))
                    {
                        // By default the parent gets the same reason as the current workflow; it
                        // is rebuilt below only when the invoker information names an activity.
                        var newReason = resolvedReason;
                        var workflowName = root.Name;
                        // The workflow's display name, when set, takes the place of root.Name in
                        // the parent message.
                        var workflowInformation = root.GetValue(ObnevioWorkflowInformation.WorkflowInformationProperty)
                            as ObnevioWorkflowInformation;
                        if (workflowInformation != null && !string.IsNullOrEmpty(workflowInformation.DisplayName))
                        {
                            workflowName = workflowInformation.DisplayName;
                        }
                        // With a named invoking activity, the reason is resolved again from
                        // Options.Reason. In the completed case the default text is applied after
                        // wrapping; in the terminate case it is applied before formatting with the
                        // name, workflow and activity.
                        if (!string.IsNullOrEmpty(info.ActivityName))
                        {
                            //reset the reason for termination
                            newReason = tokenService.ResolveTokens(this, Options.Reason);

                            if (Options.IsCompleted)
                            {
                                newReason = TrackSpecialItem.CreateCompletedWorkflowReason(newReason);
                                if (string.IsNullOrEmpty(newReason))
                                {
                                    newReason = ActivityWarnings.EndWorkflowTerminateDefaultReason;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(newReason))
                                {
                                    newReason = ActivityWarnings.EndWorkflowTerminateDefaultReason;
                                }
                                newReason = string.Format(ActivityWarnings.EndWorkflowTerminateParent, QualifiedName, workflowName, info.ActivityName, newReason);
                            }
                        }
                        // Failures here are only tracked, so a failed parent termination does not
                        // stop the current workflow from being ended below.
                        try
                        {
                            var terminated = TerminateViaRuntimeHost(executionContext, info.InvokingWorkflowName, info.InvokingInstanceId, newReason);
                            if (terminated)
                            {
                                //workaround to prevent post event callbacks
                                root.SetValue(InstanceCallbackInformation.EndedParentProperty, true);
                            }
                        }
                        catch (InvalidOperationException exception)
                        {
                            TrackWarning(WER.NewInvalidOperationException(WFErr.FailToEndCompletedParentWorkflow, exception));
                        }
                        catch (Exception exception)
                        {
                            TrackData("{21}", ActivityWarnings.FailToEndParentWorkflow);
                            // Exceptions whose Data carries the "WorkflowNotFound" key are tracked
                            // but not logged.
                            if (!exception.Data.Contains("WorkflowNotFound"))
                            {
                                WriteDiagnosticDataToException(exception, executionContext);
                                WfLog.HandleActivityWarning(exception);
                            }
                        }
                    }
                    else
                    {
                        TrackWarning(WorkflowErrors.EndWorkflowNoParent);
                    }
                }

                //------------------------
                //*End Current Workflow*
                //------------------------
                if (Options.RunOnSelf)
                {
                    // Name and id are read before termination is tried, for use by the
                    // runtime-host fallback.
                    var name = root.Name;
                    var instanceId = WorkflowInstanceId;
                    var terminated = false;
                    try
                    {
                        terminated = TerminateViaContext(executionContext, resolvedReason);
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        // The reflected terminate method throws by design once it has run.
                        terminated = true;
                    }
                    catch (Exception exception)
                    {
                        WfLog.HandleActivityWarning(exception);
                    }
                    // Reached when the context method was not found or failed with an exception
                    // other than TargetInvocationException; the instance is then terminated
                    // through the host, and the activity is left executing.
                    if (!terminated)
                    {
                        TerminateViaRuntimeHost(executionContext, name, instanceId, resolvedReason);
                        //return immediately with executing status
                        return ActivityExecutionStatus.Executing;
                    }
                }
            }
            catch (Exception exception)
            {
                // This catch also covers the parent path outside its own try, such as a malformed
                // invoker id, which skips ending the current workflow as well.
                TrackData("{21}", exception);
            }
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Uses the WorkflowInvokerInformation stored on the root when present. Otherwise it builds
        /// one from the "InvokeWorkflowName" and "InvokeWorkflowID" workflow parameters, without
        /// setting ActivityName, and does not store it back.
        /// </summary>
        static WorkflowInvokerInformation RetrieveInvokerInformation(System.Workflow.ComponentModel.Activity rootActivity)
        {
            var information = rootActivity.GetValue(WorkflowInvokerInformation.InvokerInformationProperty) as WorkflowInvokerInformation;
            if (information == null)
            {
                information = new WorkflowInvokerInformation();
                SequentialWorkflow workflowActivity = rootActivity as SequentialWorkflow;
                object invokerWorkflowName;
                if (workflowActivity.WorkflowParameters.Parameters.TryGetValue("InvokeWorkflowName", out invokerWorkflowName))
                {
                    information.InvokingWorkflowName = invokerWorkflowName.ToString();
                }
                if (workflowActivity.WorkflowParameters.Parameters.TryGetValue("InvokeWorkflowID", out invokerWorkflowName))
                {
                    // The Guid constructor throws FormatException when the parameter text is not a
                    // GUID.
                    information.InvokingInstanceId = new Guid(invokerWorkflowName.ToString());
                }
            }

            return information;
        }

        /// <summary>
        /// Returns false only when the non-public method cannot be found; after a successful invoke
        /// it returns true.
        /// </summary>
        private static bool TerminateViaContext(ActivityExecutionContext executionContext, string reason)
        {
            //v8 approach. Will throw Workflow terminate exception
            var terminateMethod = executionContext.GetType().GetMethod("TerminateWorkflowInstance",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (terminateMethod != null)
            {
                var e = new WorkflowTerminatedException(reason);
                //PR1559 Close the executing activity before terminating the entire workflow
                executionContext.CloseActivity();
                //Throw Exception
                terminateMethod.Invoke(executionContext, new Object[] { e });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the workflow id by name, then the instance by id, and terminates it; returns
        /// false only when there is no runtime host, and exceptions from the lookups or Terminate
        /// reach the caller.
        /// </summary>
        private static bool TerminateViaRuntimeHost(ActivityExecutionContext context, string workflowNameToTerminate, Guid instanceToTerminate, string reason)
        {
            //try runtime host if possible
            var host = RuntimeUtils.GetRuntimeHost(context);
            if (host != null)
            {
                var id = host.GetWorkflowId(workflowNameToTerminate);
                var workflowInstance = host.GetWorkflowInstance(id, instanceToTerminate);
                workflowInstance.Terminate(reason);
                return true;
            }
            return false;
        }
    }
}
