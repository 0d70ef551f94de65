/*
 * Base class for subscriber commands that run against the workflow server through the
 * ObnevioSubscriber82 singleton. BeginExecute creates an unsignalled ManualResetEvent wrapped in a
 * CommandResult, stores it as Result and queues the command. EndExecute then blocks on that handle
 * until something signals it, such as a call to CommandResult.SetCompleted. Execute runs both back
 * to back and marks the result as completed synchronously. Subclasses supply only Run, which
 * receives the connection and the workflow subscriber.
 */
using System;
using Obnevio.Workflow.Objects.Subscriber;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// A command that is queued with the subscriber for execution against the workflow server.
    /// </summary>
    public abstract class WorkflowManagerCommand : SubscriberCommand
    {
        /// <summary>
        /// Defaults to true for every command.
        /// </summary>
        bool queueCommandForExecute = true;
        /// <summary>
        /// Gets or sets whether the command is queued for sequential execution in a threadpool or runs synchronously
        /// </summary>
        /// <value>
        /// A <see cref="Boolean"/> indicating whether the execution is asynchronous.
        /// </value>
        public bool QueueCommandForExecute
        {
            get { return queueCommandForExecute; }
            set { queueCommandForExecute = value; }
        }


        protected internal abstract void Run(WorkflowConnection connection, WorkflowSubscriber subscriber);

        /// <summary>
        /// Starts the asynchronous execution of an action.
        /// </summary>
        /// <param name="state">
        /// The configuration state in which to execute an action.
        /// </param>
        /// <returns>
        /// The start state of an asynchronous request.
        /// </returns>
        public override IAsyncResult BeginExecute(object state)
        {
            ManualResetEvent waitHandle = new ManualResetEvent(false);
            CommandResult asyncContext = new CommandResult(waitHandle, state);
            // Result is assigned before the command is queued, so whoever takes it from the queue
            // can already reach its wait handle.
            Result = asyncContext;
            InternalExecute();
            return Result;
        }

        /// <summary>
        /// Ends the execution of an action.
        /// </summary>
        /// <param name="result">
        /// An object that represents the outcome of an action.
        /// </param>
        public override void EndExecute(IAsyncResult result)
        {
            if (result.AsyncWaitHandle != null)
            {
                // A timeout of -1 waits without limit; if the handle is never signalled, this call
                // never returns.
                result.AsyncWaitHandle.WaitOne(-1, false);
            }
        }

        /// <summary>
        /// Executes an action.
        /// </summary>
        public override void Execute()
        {
            IAsyncResult result = BeginExecute(null);
            try
            {
                // SetSyncComplete runs in the finally block, so the result is marked as waited-for
                // even if waiting throws.
                EndExecute(result);
            }
            finally
            {
                ((CommandResult)result).SetSyncComplete();
            }
        }

        /// <summary>
        /// Instructs the subscriber service to execute an action.
        /// </summary>
        private void InternalExecute()
        {
            ObnevioSubscriber82.Instance.QueueWorkflowCommand(this);
        }
    }
}
