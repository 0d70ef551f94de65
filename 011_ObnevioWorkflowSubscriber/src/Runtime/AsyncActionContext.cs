/*
 * Provides the asynchronous plumbing shared by subscriber commands. SubscriberCommand holds the
 * CommandResult created for one execution and disposes it together with itself. CommandResult
 * wraps a wait handle plus a caller's state object: SetCompleted marks it done and signals the
 * handle to release any waiter, and SetSyncComplete records that the caller waited for the
 * outcome. Error gives the code that executes a command a place to record a failure for the caller
 * to read.
 */
using System;
using System.Threading;
using System.Security;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// The result of a command that is executed asynchronously by the subscriber.
    /// </summary>
    public class CommandResult : IAsyncResult, IDisposable
    {
        object state;
        WaitHandle waitHandle;

        /// <summary>
        /// complete and syncWait change only through SetCompleted and SetSyncComplete; both start
        /// false.
        /// </summary>
        bool complete;
        bool syncWait;
        
        Exception exception;

        internal CommandResult(WaitHandle waitHandle, object state)
        {
            this.state = state;
            this.waitHandle = waitHandle;
        }

        #region IAsyncResult Members

        object IAsyncResult.AsyncState
        {
            get { return state; }
        }

        System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return waitHandle; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return syncWait; }
        }

        public bool IsCompleted
        {
            get { return complete; }
        }

        public Exception Error
        {
            get { return exception; }
            set { exception = value; }
        }
        #endregion

        
        #region IDisposable Members

        /// <summary>
        /// Closes the wait handle. A failure while closing goes to the diagnostic handler instead
        /// of propagating out of Dispose.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.waitHandle.Close();
            }
            catch(Exception e)
            {
                Obnevio.ExceptionHandler.DiagnosticException(e);
            }
        }

        #endregion

        internal void SetSyncComplete()
        {
            syncWait = true;
        }

        internal void SetCompleted()
        {
            complete = true;
            // Only an EventWaitHandle can be signalled here, such as the ManualResetEvent that
            // WorkflowManagerCommand creates. Any other handle type only gets the complete flag
            // set.
            if (waitHandle is EventWaitHandle) ((EventWaitHandle)waitHandle).Set();
        }
    }


    /// <summary>
    /// The superclass of all types of commands that can be sent asynchronously to the subscriber
    /// </summary>
    public abstract class SubscriberCommand: IDisposable
    {
        /// <summary>
        /// Null until a subclass assigns one through the protected setter, and null again after
        /// Dispose.
        /// </summary>
        CommandResult result;


        /// <summary>
        /// Starts the execution of a command.
        /// </summary>
        /// <param name="state">
        /// A user defined state object.
        /// </param>
        /// <returns></returns>
        public abstract IAsyncResult BeginExecute(object state);

        /// <summary>
        /// Ends the execution of a command.
        /// </summary>
        /// <param name="result">
        /// The result returned when the execution was started.
        /// </param>
        public abstract void EndExecute(IAsyncResult result);

        /// <summary>
        /// Executes a command.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Gets or sets the result of an action.
        /// </summary>
        /// <value>
        /// A <see cref="CommandResult"/> representing the outcome of an action.
        /// </value>
        public CommandResult Result
        {
            get
            {
                return result;
            }

            protected set
            {
                result = value;
            }
        }

        /// <summary>
        /// Gets or sets the ordinal value of a command.
        /// </summary>
        /// <value>
        /// The ordinal value of a command as a 32-bit signed integer.
        /// </value>
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        #region IDisposable Members

        /// <summary>
        /// Frees all resources for a command.
        /// </summary>
        public void Dispose()
        {
            // The result is disposed and cleared before the subclass hook runs, so a second
            // Dispose call skips it.
            if (result != null)
            {
                result.Dispose();
                result = null;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Whether to free up all managed resources for the command.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether to dispose all managed resources for this command.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Commands whose Priority is never set have the value 10.
        /// </summary>
        private int priority = 10;

        #endregion
    }
}
