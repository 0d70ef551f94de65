/*
 * Static helpers that let script code call back into its running workflow instance. Token
 * resolution, tracking and token setting each build a command object and pass it to
 * ExecuteCommand, which enqueues it on the named workflow queue. A command that wants a reply
 * blocks until a matching DataReceived event arrives, the instance ends, or the context is
 * cancelled. TerminateWorkflow ends the instance directly, and ConvertTokenList copies a
 * collection into a list of objects.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel.AppDomains;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime.Scripting.Commands;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime.Scripting
{
  public static class ScriptRuntimeUtils
  {
    public static object ResolveToken(TaskExecutorContext context, IComparable queueName, string textToResolve, ResolveTokenMethod tokenMethod, bool makeBlank)
    {
      ScriptTokenCommand command = new ScriptTokenCommand();
      command.ReplaceWithBlank = makeBlank;
      command.ResolveMethod = tokenMethod;
      command.Text = textToResolve;
      // Returns whatever reply ExecuteCommand collects; whether it waits depends on the command's
      // SendReply.
      return ExecuteCommand(context, queueName, command);
    }

    public static void TerminateWorkflow(TaskExecutorContext context, bool completeWorkflow, string reason)
    {
      var workflowInstance = ServerApplication.Instance.GetWorkflowInstance(context.WorkflowId, context.InstanceId);
      // A missing instance is silently ignored here, whereas ExecuteCommand throws in that case.
      if (workflowInstance != null)
      {
        // Completing still terminates the instance, but with a reason built by
        // TrackSpecialItem.CreateCompletedWorkflowReason instead of the raw text.
        if (completeWorkflow)
        {
          workflowInstance.Terminate(TrackSpecialItem.CreateCompletedWorkflowReason(reason));
        }
        else
        {
          workflowInstance.Terminate(reason);
        }
      }
    }

    public static void TrackData(TaskExecutorContext context, IComparable queueName, string trackingKey, object trackingData)
    {
      ScriptTrackingCommand command = new Commands.ScriptTrackingCommand(trackingKey, trackingData);
      ExecuteCommand(context, queueName, command);
    }

    public static void SetToken(TaskExecutorContext context, IComparable queueName, string tokenName, object tokenValue, bool activityToken)
    {
      SetTokenCommand command = new SetTokenCommand(tokenName, tokenValue, activityToken);
      ExecuteCommand(context, queueName, command);
    }

    /// <summary>
    /// Converts a list into a generic list enumerating the contents as object
    /// this is required to ensure lists stay lists and arrays stay arrays and end up the workflow as generic types.
    /// </summary>
    public static List<object> ConvertTokenList(ICollection collection, bool convertToString)
    {
      // A null collection yields null, not an empty list. With convertToString set, each item goes
      // through Convert.ToString, so a null item becomes an empty string.
      List<object> list = null;
      if (collection != null)
      {
        list = new List<object>();
        foreach (object item in collection)
        {
          var value = convertToString ? Convert.ToString(item) : item;
          list.Add(value);
        }
      }
      return list;
    }

    public static object ExecuteCommand(TaskExecutorContext context, IComparable queueName, IScriptCallbackCommand command)
    {
      var workflowInstance = ServerApplication.Instance.GetWorkflowInstance(context.WorkflowId, context.InstanceId);
      if (workflowInstance != null)
      {
        if (command.SendReply)
        {
          var completion = new ManualResetEvent(false);
          bool done = false;
          bool instanceTerminated = false;
          object result = null;
          WorkflowRuntime workflowRuntime = null;
          var requestId = String.Empty;
          bool closed = false;
          object sync = new object();

          // Accepts any data event while requestId is empty, and otherwise only one whose
          // correlation id matches. The closed flag, checked under the lock, keeps late events
          // from touching the wait handle after cleanup.
          EventHandler<TaskDataEventArgs> dataHandler = (sender, args) =>
            {
              lock (sync)
              {
                if (!closed && (String.IsNullOrEmpty(requestId) || String.Equals(requestId, args.CorrelationId)))
                {
                  done = true;
                  result = args.Data;
                  completion.Set();
                }
              }
            };
          context.DataReceived += dataHandler;

          // The abort, termination and completion handlers treat all three outcomes for this
          // instance alike: they flag the instance as gone and wake the wait loop.
          EventHandler<WorkflowEventArgs> abortedHandler = (sender, args) =>
            {
              if (args.WorkflowInstance.InstanceId.Equals(context.InstanceId))
              {
                instanceTerminated = true;
                completion.Set();
              }
            };

          EventHandler<System.Workflow.Runtime.WorkflowTerminatedEventArgs> terminatedHandler = (sender, args) =>
            {
              if (args.WorkflowInstance.InstanceId.Equals(context.InstanceId))
              {
                instanceTerminated = true;
                completion.Set();
              }
            };

          EventHandler<WorkflowCompletedEventArgs> completedHandler = (sender, args) =>
            {
              if (args.WorkflowInstance.InstanceId.Equals(context.InstanceId))
              {
                instanceTerminated = true;
                completion.Set();
              }
            };


          // Filled in before the command is enqueued, so the data handler can match the reply to
          // this request.
          requestId = command.RequestId;

          try
          {
            workflowRuntime = ServerApplication.Instance.GetWorkflowRuntime(context.WorkflowId);
            workflowRuntime.WorkflowTerminated += terminatedHandler;
            workflowRuntime.WorkflowAborted += abortedHandler;
            workflowRuntime.WorkflowCompleted += completedHandler;
            workflowInstance.EnqueueItem(queueName, command, null, null);
            // Polls every 50 ms rather than waiting indefinitely, because cancelling the context
            // raises no event here. On cancellation the loop exits and null is returned.
            do
            {
              completion.WaitOne(50);
            }
            while (!(done | instanceTerminated) && !context.IsCanceled);

            // If the instance has ended, the call throws even when a reply also arrived.
            if (instanceTerminated)
            {
              throw WER.NewInvalidOperationException(WorkflowErrors.ScriptCallbackInstanceRequired);
            }
          }
          finally
          {
            // workflowRuntime stays null if GetWorkflowRuntime threw, and then there are no
            // runtime handlers to detach.
            if (workflowRuntime != null)
            {
              workflowRuntime.WorkflowTerminated -= terminatedHandler;
              workflowRuntime.WorkflowAborted -= abortedHandler;
              workflowRuntime.WorkflowCompleted -= completedHandler;
            }
            context.DataReceived -= dataHandler;
            // Closing under the same lock as the data handler stops a concurrent handler from
            // calling Set on a closed event.
            lock (sync)
            {
              closed = true;
              completion.Close();
            }
          }

          return result;
        }
        else
        {
          // The command is enqueued without waiting, and null is returned.
          workflowInstance.EnqueueItem(queueName, command, null, null);
        }
      }
      else
      {
        // With no live workflow instance no command can be delivered, whether or not a reply is
        // expected.
        throw WER.NewInvalidOperationException(WorkflowErrors.ScriptCallbackInstanceRequired);
      }
      return null;
    }
  }
}
