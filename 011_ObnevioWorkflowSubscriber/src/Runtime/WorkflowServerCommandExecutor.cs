/*
 * Runs subscriber commands against the workflow server over one shared connection and reconnects
 * when it is lost. ExecuteCommand waits on the waitForExecute gate, which is closed while a
 * reconnect runs, then calls ExecuteCommandInternal. That method runs the command and, on
 * connection errors, marks the connection lost, reconnects under a write lock and calls itself
 * again. RestoreConnection loops until it connects or shutdown begins, sleeping 5 seconds between
 * attempts.
 */
using Obnevio.Workflow.Objects.Subscriber;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using System;
using System.Diagnostics;
using System.Runtime.Caching;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    public class WorkflowServerCommandExecutor
    {
        /// <summary>
        /// A single process-wide instance, created when the type is first used.
        /// </summary>
        public static WorkflowServerCommandExecutor Instance { get { return instance; } }

        public WorkflowServerCommandExecutor()
        {

        }

        TimeSpan reconnectWaitTime = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Starts open, so the first callers go straight through. Because connected starts false,
        /// the first call connects on demand.
        /// </summary>
        ManualResetEventSlim waitForExecute = new ManualResetEventSlim(true);


        /// <summary>
        /// Compared with each caller's request time, so threads that failed before a reconnect
        /// finished do not reconnect again.
        /// </summary>
        DateTime lastConnectionTime = DateTime.MinValue;
        ReaderWriterLockSlim reconnectLock = new ReaderWriterLockSlim();

        private static WorkflowServerCommandExecutor instance = new WorkflowServerCommandExecutor();

        private bool connected = false;
        private bool shuttingDown = false;
        private WorkflowConnection workflowConnection;
        private WorkflowSubscriber workflowSubscriber;

        /// <summary>
        /// This method will block until the processing actually occurs
        /// </summary>
        public bool ExecuteCommand(SubscriberCommand command)
        {
            // For the first 3 minutes callers keep waiting until the reconnect sets the gate or
            // shutdown begins; after that a timed-out wait forces the gate open.
            DateTime endTime = DateTime.UtcNow.AddMinutes(3);
            // Polls every 500 ms. Once shutdown begins it stops waiting, the command is not run
            // and false is returned.
            while (!shuttingDown && !waitForExecute.Wait(500))
            {
                if (DateTime.UtcNow > endTime)
                {
                    waitForExecute.Set();
                }
            }

            if (!shuttingDown)
            {
                ExecuteCommandInternal(command, 0);
                // The result is marked completed even when the command recorded an error on it.
                if (command != null && command.Result != null)
                {
                    command.Result.SetCompleted();
                }
            }

            return !shuttingDown;
        }

        private void ExecuteCommandInternal(SubscriberCommand command, int retryCount)
        {
            if (!shuttingDown)
            {
                bool exit = false;
                // When not connected the command is not run on this pass. The reconnect below runs
                // first, and the recursive call then runs it.
                if (connected)
                {
                    try
                    {
                        if (command != null)
                        {
                            ((Threads.WorkflowManagerCommand)command).Run(workflowConnection, workflowSubscriber);

                            if (command.Result != null)
                            {
                                command.Result.SetCompleted();
                            }
                        }
                    }

                    catch (WorkflowServerNotFoundException ex)
                    {
                        // Logged only by the first thread to see the lost connection, because it
                        // is the one that still finds connected true.
                        exit = true;
                        if (connected)
                        {
                            WfLog.HandleException(ex);
                            connected = false;
                        }
                    }
                    catch (WorkflowConnectionResetException ex)
                    {
                        exit = true;
                        if (connected)
                        {
                            WfLog.HandleException(ex);
                            connected = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other errors are stored on the result for the caller. The connection
                        // stays marked connected, so no reconnect or retry follows.
                        exit = true;
                        WfLog.Trace("Workflow command {0} encountered an error: {1}", command, ex);
                        if (command != null && command.Result != null)
                        {
                            command.Result.Error = ex;
                        }
                        else
                        {
                            WfLog.HandleException(ex);
                        }
                    }
                }

                if (!connected)
                {
                    if (exit || workflowConnection == null || !connected)
                    {
                        // Example: threads A and B both fail at time t. A reconnects and sets
                        // lastConnectionTime to t plus 6 s. B's request time t is earlier, so B
                        // skips reconnecting and retries on the new connection.
                        DateTime requestTime = DateTime.UtcNow;
                        reconnectLock.EnterWriteLock();
                        try
                        {

                            if (requestTime > lastConnectionTime)
                            {
                                // Closing the gate makes new ExecuteCommand callers wait while the
                                // reconnect runs.
                                waitForExecute.Reset();
                                RestoreConnection();
                                if (!waitForExecute.IsSet)
                                {
                                    waitForExecute.Set();
                                }
                            }
                        }
                        finally
                        {
                            reconnectLock.ExitWriteLock();
                        }

                        // Retries the same command with the count raised by one. If shutdown has
                        // begun, the call returns at once.
                        ExecuteCommandInternal(command, retryCount + 1);
                    }
                }
            }
        }

        private void RestoreConnection()
        {
            DateTime lastLogged = DateTime.MinValue;
            int warningThreshold = 1;
            while (!shuttingDown && !connected)
            {
                bool isSuccess = true;
                try
                {
                    WfLog.Trace("Attempting to restore workflow server connection.");
                    // The first attempt creates the connection and subscriber. Later attempts
                    // reconnect the existing connection.
                    if (workflowConnection == null)
                    {
                        workflowConnection = WorkflowConnection.CreateDefaultConnection();
                        workflowSubscriber = new WorkflowSubscriber(workflowConnection);
                    }
                    else
                    {
                        workflowConnection.Connect();
                    }
                }
                catch (Exception ex)
                {
                    // The first failure is logged at once. Each later log needs one more minute of
                    // quiet, so gaps go over 1, then 2, then 3 minutes.
                    if (DateTime.UtcNow.Subtract(lastLogged) > TimeSpan.FromMinutes(warningThreshold))
                    {
                        WfLog.HandleException(ex);
                        lastLogged = DateTime.UtcNow;
                        warningThreshold++;
                    }
                    isSuccess = false;
                }

                if (isSuccess)
                {
                    //record the time of the last connection
                    lastConnectionTime = DateTime.UtcNow;
                    WfLog.Trace("Restored workflow server connection.");
                    connected = true;
                    // Reopens the gate so waiting callers continue.
                    waitForExecute.Set();
                    break;
                }
                else
                {
                    Thread.Sleep(reconnectWaitTime);
                }
            }
        }

    }
}
