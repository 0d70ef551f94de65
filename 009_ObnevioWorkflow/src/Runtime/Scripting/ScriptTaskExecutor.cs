using Obnevio.Connection;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AppDomains;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime.Scripting
{
  /// <summary>
  /// A <see cref="TaskExecutorBase&lt;ScriptTaskOptions&gt;"/>
  /// to execute C# Script.
  /// </summary>
  public class ScriptTaskExecutor : TaskExecutorBase<ScriptTaskOptions>
  {
    event EventHandler<WorkflowEventArgs> WorkflowCompleted;

    internal void NotifyOfWorkflowCompleted(WorkflowEventArgs args)
    {
      //To support unit tests, we'll do no harm here.
      try
      {
        //Raise TaskEvent: Completed event to notify all interested runtime instances
        WorkflowCompleted?.Invoke(this, args);
      }
      catch
      { }
    }

    /// <summary>
    /// <see cref="TaskExecutorBase&lt;ScriptTaskOptions&gt;"/>
    /// </summary>
    protected override ITaskResult Execute(ScriptTaskOptions options, TaskExecutorContext status)
    {
      TaskResult result = new TaskResult();
      try
      {
        ScriptingServicesSystem scriptSystem = ServerApplication.GetSystem<ScriptingServicesSystem>();
        ScriptAssemblyFile scriptAssembly = CreateScriptAssembly(status, options.Language, options.WorkflowVersion);

        // The controller is created in this domain, which lets the termination handler reach the
        // invoker from outside the script.
        IScriptController controller = (IScriptController)Activator.CreateInstance(options.ControllerType);
        ScriptEntryPointDefinition entryPointDefinition = controller.CreateEntryPointDefinition(options, status);
        
        Exception[] errors = null;
        // Disposing the invoker before the domain unregisters it and stops its sponsor while the
        // domain still exists.
        using (ScriptAppDomain appDomain = scriptSystem.CreateScriptDomain(scriptAssembly, controller, null))
        using (ScriptInvoker remoteInvoker = appDomain.CreateInstanceAndUnwrap<ScriptInvoker>())
        {
          // Loading can hit transient FileLoadExceptions; up to 10 tries 5 ms apart, then the last
          // one is rethrown.
          int maxAttempts = 10;
          int attempt = 0;
          bool retry;
          int entryPointsFound = 0;
          do
          {
            retry = false;
            try
            {
              entryPointsFound = remoteInvoker.LoadEntryPoints(scriptAssembly.Location.FullName, entryPointDefinition);
              try
              {
                // Redirection failures only get logged; the script still runs with the domain's
                // default connections.
                remoteInvoker.InjectNecessaryStatics(ConnectionManager.GetRedirectMaps(), ConnectionManager.GetAllRedirections());
              }
              catch(Exception ex)
              {
                //If this fails, too bad, just trace it
                WfLog.HandleException(ex);
              }
            }
            catch (FileLoadException flEx)
            {
              flEx.Data["Try"] = attempt + 1;
              // Only the first failure is logged with the domain's assembly list, to avoid
              // flooding the log on every retry.
              if (attempt == 0)
              {
                // Trace the initial condition for testing purposes
                WfLog.HandleActivityError(flEx);
                try
                {
                  //In case this is some new type of error condition, tack on the domain trace info that we ordinarily don't log
                  string[] domainTraceMarshalled = remoteInvoker.TraceDomain();
                  flEx.Data["Assemblies"] = String.Join(Environment.NewLine, domainTraceMarshalled);
                }
                catch(Exception ex)
                {
                  WfLog.HandleActivityError(ex);
                }
              }
              retry = true;
              attempt++;
              Thread.Sleep(5);
              if (attempt >= maxAttempts)
              {
                throw;
              }
            }
          }
          while (retry);

          // Zero entry points, or several when not allowed, become a single error carrying the
          // search trace instead of running anything.
          if (entryPointsFound == 0)
          {
            //special case when reflection can't even find the method here
            //save to trace file only for administrators
            WfLog.Trace(remoteInvoker.GetEntryPointTrace());
            Exception ex = WER.NewInvalidOperationException(WorkflowErrors.NoScriptEntryPointFound);
            ex.Data["trace"] = remoteInvoker.GetEntryPointTrace();
            errors = new Exception[] { ex };
          }
          else if (entryPointsFound > 1 && !entryPointDefinition.SupportsMultipleEntryPoints)
          {
            //special case when reflection can find too many methods here
            //save to trace file only for administrators
            WfLog.Trace(remoteInvoker.GetEntryPointTrace());
            Exception ex = WER.NewInvalidOperationException(WorkflowErrors.TooManyScriptEntryPointsFound, entryPointsFound);
            ex.Data["trace"] = remoteInvoker.GetEntryPointTrace();
            errors = new Exception[] { ex };
          }
          else
          {
            errors = PrepareAndExecuteEntryPoints(options, status, controller, entryPointDefinition, remoteInvoker, appDomain);
          }
        }

        if (errors != null)
        {
          bool shouldReportScriptErrorsAsWarnings = false;
          int reportScriptErrorsAsWarnings = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ScriptingUnhandledExceptionProcessingLevel);
          // An explicit per-activity setting overrides the server option, and then retry checking
          // follows CheckForRetryableErrors instead.
          if (options.AdvancedOptions != null && options.AdvancedOptions.ReportScriptErrorsAsWarnings != null)
          {
            reportScriptErrorsAsWarnings = options.AdvancedOptions.ReportScriptErrorsAsWarnings.Value ? 1 : 0;
            shouldReportScriptErrorsAsWarnings = options.AdvancedOptions.CheckForRetryableErrors;
          }
          else
          {
            shouldReportScriptErrorsAsWarnings = (reportScriptErrorsAsWarnings == 1);
          }

          TaskDatabaseSubsystem taskDbModule = null;
          System.Collections.Generic.IEnumerable<TaskErrorHandlerData> enabledTaskHandlers = null;
          int errorHandlerRetryAttempts = 1;

          foreach (Exception item in errors)
          {
            if (item != null)
            {
              //It is an error
              if (reportScriptErrorsAsWarnings == 1 || result.CriticalError != null)
              {
                //This should be reported as a warning or there has already been a critical error accounted for: Make this a warning
                bool retryableErrorSet = false;
                if (shouldReportScriptErrorsAsWarnings)
                {
                  try
                  {
                    // Looked up lazily, only when a warning actually needs retry checking.
                    if (taskDbModule == null)
                    {
                      //delay getting the Task DB so we can defer\skip it for TLA
                      taskDbModule = ServerApplication.GetSystem<TaskDatabaseSubsystem>();
                      errorHandlerRetryAttempts = (int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.TaskErrorHandlingDepth);
                    }

                    if (taskDbModule.ErrorHandlersEnabled && enabledTaskHandlers == null)
                    {
                      //Task error handlers are enabled and we haven't gotten the list yet: Go get it now
                      enabledTaskHandlers = taskDbModule.GetAllErrorHandlers();
                    }

                    if (enabledTaskHandlers != null)
                    {
                      //Prepare the exception so that we can match up any HTTP errors if there are any
                      Exception errorToLog = item;
                      if (LFSOException.IsLFSOException(errorToLog))
                      {
                        errorToLog = new LFSOException(errorToLog);
                      }
                      //An Error handler is enabled: See if any of the stored exceptions is retryable
                      foreach (TaskErrorHandlerData errorHandlerData in enabledTaskHandlers)
                      {
                        // A match both requests a retry and records the error as critical so it is
                        // logged when retries run out.
                        if (taskDbModule.CompareErrors(errorHandlerData, errorToLog, errorHandlerRetryAttempts))
                        {
                          //We want to retry this script, so mark it as such
                          result.Retry = true;
                          result.CriticalError = item;
                          //Match found, don't need to log it (It'll be logged when the retry expires)
                          retryableErrorSet = true;
                          break;
                        }
                      }
                    }
                  }
                  catch (Exception ex)
                  {
                    //Something went wrong trying to do error handling: Log it and proceed with warning
                    WfLog.HandleException(ex);
                  }
                }
                if (!retryableErrorSet)
                {
                  //Add the activity name and any available detail to the message and log it
                  item.Data["ActivityName"] = options.ActivityName;

                  WfLog.HandleActivityError(item);

                  //Then mark the task as needing to succeed with warnings
                  result.AddWarning(item);
                }
              }
              else
              {
                //This should be reported as an error and it is: Add it to the result
                result.CriticalError = item;
              }
            }
          }

        }
      }
      catch (ScriptException scriptEx)
      {
        WfLog.HandleActivityError(scriptEx);
        if (scriptEx.TerminateWorkflow)
        {
          //We need to terminate the workflow, so mark this up
          result.CriticalError = new Exception(scriptEx.TerminationReason, scriptEx);
        }
        else
        {
          //No termination, this is a warning or error based on server configuration
          result.AddWarning(scriptEx);
        }
      }
      catch (ThreadAbortException ex)
      {
        WfLog.HandleActivityError(ex);
        //controller thread aborted
        result.AddWarning(new OperationCanceledException(ex.Message, ex));
        // Cancels the abort raised by TerminateScript so this worker thread survives and returns a
        // warning.
        Thread.ResetAbort();
      }
      catch (AppDomainUnloadedException ex)
      {
        WfLog.HandleActivityError(ex);
        // An unloaded script domain is reported as a script timeout warning.
        result.AddWarning(new OperationCanceledException(WorkflowErrors.ScriptTimeout, ex));
      }
      catch (Exception ex)
      {
        WfLog.HandleActivityError(ex);
        result.AddWarning(ex);
      }

      return result;
    }


    /// <summary>
    /// This structure allows us to get outside of the appdomain and be able to terminate the script
    /// by aborting the thread the action is running on. This method takes advantage of the fact
    /// that the controller (RunScriptController) must exist in this appdomain.
    /// </summary>
    Exception[] PrepareAndExecuteEntryPoints(ScriptTaskOptions options, TaskExecutorContext status, IScriptController controller, ScriptEntryPointDefinition entryPoint, ScriptInvoker remoteInvoker, ScriptAppDomain appDomain)
    {
      object[] args = controller.CreateScriptArguments(options, status);
      //If the workflow is terminated, ensure the script is terminated as well
      EventHandler<WorkflowEventArgs> terminated = (sender,e) =>
      {
        if (e.WorkflowInstance.InstanceId == status.InstanceId)
        {
          remoteInvoker.TerminateScript(e.WorkflowInstance.InstanceId.ToString());
        }
      };
      // The handler is attached only while this script runs, so termination never targets a
      // finished instance.
      WorkflowCompleted += terminated;
      try{
        //DO NOT ADD TRY-FINALLY IN HERE!
        return ExecuteEntryPoints(options,status,controller,entryPoint,remoteInvoker,args);
      }
      finally
      {
        WorkflowCompleted -= terminated;
      }
    }

    /// <summary>
    /// Executes the entry points through the remote invoker, lets the controller process
    /// the resulting errors and always cleans up the script arguments.
    /// </summary>
    static Exception[] ExecuteEntryPoints(ScriptTaskOptions options, TaskExecutorContext status, IScriptController controller, ScriptEntryPointDefinition entryPoint, ScriptInvoker remoteInvoker, object[] args)
    {
      Exception[] errors = null;
      try
      {
        //DO NOT ADD TRY-FINALLY IN HERE!
        errors = remoteInvoker.ExecuteEntryPoints(entryPoint.Namespace, entryPoint.MethodName, status.InstanceId.ToString(), args);
        errors = controller.ProcessScriptExceptions(options, status, errors);
      }
      finally
      {
        // Arguments are cleaned up even when execution throws or the thread is aborted.
        controller.CleanupScriptArguments(args);
      }
      return errors;
    }

    /// <summary>
    /// <see cref="TaskExecutorBase&lt;ScriptTaskOptions&gt;"/>
    /// </summary>
    public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
    {
      runtime.AddService(new ScriptService(this.Runtime, this));
    }

    /// <summary>
    /// <see cref="TaskExecutorBase&lt;ScriptTaskOptions&gt;"/>
    /// </summary>
    public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
    {
      if (typeof(IScriptService).IsAssignableFrom(taskServiceType))
      {
        // Registers the script service on demand when the runtime asks for any IScriptService
        // type.
        runtime.AddService(new ScriptService(this.Runtime, this));
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Creates an assembly, marks it for eventual deletion and returns the full path.
    /// </summary>
    ScriptAssemblyFile CreateScriptAssembly(TaskExecutorContext status, Obnevio.ComponentModel.ScriptLanguage language, int workflowVersion)
    {
      ScriptingServicesSystem subsystem = ServerApplication.GetSystem<ScriptingServicesSystem>();
      if (subsystem != null)
      {
        return subsystem.GetWorkflowInstanceScriptAssembly(status.WorkflowId, status.InstanceId, language, workflowVersion);
      }
      else
      {
        throw WER.NewNotSupportedException(WorkflowErrors.ServerComponentRequired, new object[] { AttributeHelper.GetDisplayName(typeof(ScriptingServicesSystem)) });
      }
    }

    public class ScriptService : TaskRuntimeServiceBase, IScriptService, ITaskServiceBase
    {
      ScriptTaskExecutor executor;

      public ScriptService(ITaskRuntime runtime, ScriptTaskExecutor executor)
        : base(runtime)
      {
        this.executor = executor;
      }

      protected override string TaskType
      {
        get { return "Script"; }
      }

      protected override void Start()
      {
        // Both abort and termination are routed as completion; whether scripts are stopped depends
        // on a server option read at event time.
        Runtime.WorkflowAborted += HandleWorkflowCompleted;
        Runtime.WorkflowTerminated += HandleWorkflowCompleted;
        base.Start();
      }

      private void HandleWorkflowCompleted(object sender, WorkflowEventArgs e)
      {
        if ((bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ScriptingAbortsOnTerminate))
        {
          executor.NotifyOfWorkflowCompleted(e);
        }
      }
    }
  }
}
