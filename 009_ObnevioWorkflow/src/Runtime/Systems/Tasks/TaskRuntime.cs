/*
 * Runs tasks by task type through registered executors, using a pool of background worker threads
 * that take work from a queue ordered by due time. Execute first runs a task on the caller's
 * thread unless told not to. It queues the task when the result asks for a retry and tries remain,
 * and otherwise returns the result at once. A worker takes the earliest due item, runs it, and
 * either queues it again after its retry wait or delivers the final result to the workflow queue
 * named by the task token. A static list of live runtimes lets IsInstanceExecuting look at the
 * running tasks of every runtime in the process. Dispose leaves that list and stops the workers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Runtime.Systems.Tasks
{
    /// <summary>
    /// Runs the tasks of the task types it has executors for. A task is run at once unless the
    /// activity asks for it to be queued; a task that fails and asks to be retried is queued and
    /// run again after its wait, until its tries are used up. The result of a queued task is
    /// delivered to the workflow queue named by the task's token.
    /// </summary>
    public class TaskRuntime : ITaskRuntime, IDisposable
    {
        /// <summary>
        /// The default tries after the first, and the default wait between them, for one task type;
        /// a task result can override both.
        /// </summary>
        private sealed class Registration
        {
            public IExecutor Executor;
            public int MaxRetries;
            public TimeSpan RetryWait;
        }

        /// <summary>
        /// Attempts counts the runs so far, including the first direct one. DueUtc is the earliest
        /// time a worker may take the item.
        /// </summary>
        private sealed class WorkItem
        {
            public TaskRequest Request;
            public Registration Registration;
            public TaskExecutorContext Context;
            public int Attempts;
            public DateTime DueUtc;
        }

        /// <summary>
        /// Task types match regardless of case, so "Mail" and "mail" share one registration.
        /// </summary>
        private readonly Dictionary<string, Registration> executors = new Dictionary<string, Registration>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a task token to its context only while an executor is running that task.
        /// </summary>
        private readonly Dictionary<Guid, TaskExecutorContext> running = new Dictionary<Guid, TaskExecutorContext>();
        /// <summary>
        /// Kept unordered, because Work scans it for the earliest DueUtc. It is also the monitor
        /// that workers wait on for new items and for stopping.
        /// </summary>
        private readonly List<WorkItem> queue = new List<WorkItem>();
        private readonly List<Thread> workers = new List<Thread>();
        private bool stopping;
        /// <summary>
        /// Shared by every TaskRuntime in the process so IsInstanceExecuting can search them all;
        /// it is guarded by its own lock.
        /// </summary>
        private static readonly List<TaskRuntime> live = new List<TaskRuntime>();

        public TaskRuntime(string name, int threads)
        {
            this.Name = name;
            lock (live)
                live.Add(this);
            // Starts at least one worker even when threads is zero or negative. Workers are named
            // like "<name> task 0".
            for (int i = 0; i < Math.Max(1, threads); i++)
            {
                Thread worker = new Thread(this.Work) { IsBackground = true, Name = name + " task " + i };
                this.workers.Add(worker);
                worker.Start();
            }
        }

        public string Name { get; private set; }

        /// <summary>
        /// A runtime with the enabled executors of its configuration element.
        /// </summary>
        public static TaskRuntime Create(TaskRuntimeElement element)
        {
            TaskRuntime runtime = new TaskRuntime(element.Name, element.Threads);
            foreach (TaskExecutorElement executorElement in element.Executors)
            {
                if (!executorElement.Enabled)
                    continue;
                // An unknown type name throws, because throwOnError is true. The type needs a
                // public parameterless constructor and must implement IExecutor, or the cast
                // throws.
                IExecutor executor = (IExecutor)Activator.CreateInstance(Type.GetType(executorElement.Type, true));
                executor.Initialize(runtime, executorElement);
                // RetryWaitInMinutes is whole or fractional minutes, so 1.5 becomes a 90-second
                // wait.
                runtime.AddExecutor(executorElement.TaskType, executor, executorElement.Retries, TimeSpan.FromMinutes(executorElement.RetryWaitInMinutes));
            }
            return runtime;
        }

        /// <summary>
        /// Registers the executor of a task type with the tries after the first and the wait
        /// between them that apply when a result names none.
        /// </summary>
        public void AddExecutor(string taskType, IExecutor executor, int maxRetries, TimeSpan retryWait)
        {
            // Registering a type again replaces its earlier executor and retry settings.
            lock (this.executors)
                this.executors[taskType] = new Registration { Executor = executor, MaxRetries = maxRetries, RetryWait = retryWait };
        }

        /// <summary>
        /// Lets each executor add its services to a new workflow runtime.
        /// </summary>
        public void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // Iterates a copy, so executors are called outside the executors lock.
            foreach (Registration registration in this.Registrations())
                registration.Executor.NotifyWorkflowRuntimeAdded(runtime);
        }

        public void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime)
        {
            foreach (Registration registration in this.Registrations())
                registration.Executor.NotifyWorkflowRuntimeDeleted(runtime);
        }

        public ExecuteTaskResult Execute(TaskRequest request)
        {
            Registration registration;
            lock (this.executors)
            {
                // An unknown task type fails before any work is queued or run.
                if (!this.executors.TryGetValue(request.TaskType, out registration))
                    throw new InvalidOperationException(string.Format("No executor handles tasks of type {0}.", request.TaskType));
            }

            ExecuteTaskOptions options = request.ExecuteOptions;
            // An empty token gets a fresh Guid. The token keys the running map, and it names the
            // workflow queue that a queued result is delivered to.
            Guid token = options.TaskToken == Guid.Empty ? Guid.NewGuid() : options.TaskToken;
            WorkItem item = new WorkItem
            {
                Request = request,
                Registration = registration,
                Context = new TaskExecutorContext
                {
                    InstanceId = options.InstanceId,
                    ActivityName = options.ActivityName,
                    TaskToken = token,
                    WorkflowId = request.WorkflowId,
                    WorkflowName = request.WorkflowName
                },
                DueUtc = DateTime.UtcNow
            };

            if (!options.NeverExecuteDirectly)
            {
                TaskResult result = this.Run(item);
                // Returns Executed for any result that may not be retried, whether it succeeded or
                // failed. With ReturnDirectlyExecutedCriticalErrors set, even a retryable failure
                // comes back to the caller instead of being queued.
                if (options.ReturnDirectlyExecutedCriticalErrors || !this.MayRetry(item, result))
                    return new ExecuteTaskResult { TaskToken = token, Status = ExecuteTaskStatus.Executed, DirectExecuteResults = result };
                // Lets the caller see the error of the direct run before the retry is queued.
                if (options.BeforeRetryErrorCallback != null)
                    options.BeforeRetryErrorCallback(result.CriticalError);
                // The direct run already counts as attempt 1, so the queued item has one try fewer
                // left.
                item.DueUtc = DateTime.UtcNow + this.RetryWait(item, result);
            }
            // With NeverExecuteDirectly the item is due now; a worker runs it, and the caller only
            // ever sees the result on the workflow queue.
            this.Enqueue(item);
            return new ExecuteTaskResult { TaskToken = token, Status = ExecuteTaskStatus.Queued };
        }

        public void SendTaskData(Guid taskToken, string requestId, object data)
        {
            TaskExecutorContext context;
            lock (this.running)
                this.running.TryGetValue(taskToken, out context);
            // Data for a token that is not currently running, whether finished, queued or unknown,
            // is dropped.
            if (context != null)
                context.OnDataReceived(requestId, data);
        }

        /// <summary>Whether a task of the instance runs in any task runtime now.</summary>
        public static bool IsInstanceExecuting(Guid instanceId)
        {
            // Always locks live first and then one runtime's running map; Run takes only the
            // running lock, so the two never wait on each other in opposite order.
            lock (live)
            {
                foreach (TaskRuntime runtime in live)
                {
                    lock (runtime.running)
                    {
                        foreach (TaskExecutorContext context in runtime.running.Values)
                        {
                            if (context.InstanceId == instanceId)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Workers finish the task they are running, then return at their next check of stopping.
        /// Items still waiting in the queue are neither run nor delivered.
        /// </summary>
        public void Dispose()
        {
            lock (live)
                live.Remove(this);
            lock (this.queue)
            {
                this.stopping = true;
                Monitor.PulseAll(this.queue);
            }
            foreach (Thread worker in this.workers)
                worker.Join();
        }

        private IEnumerable<Registration> Registrations()
        {
            // Returns a copy, so callers can iterate without holding the lock while AddExecutor
            // runs.
            lock (this.executors)
                return new List<Registration>(this.executors.Values);
        }

        private bool MayRetry(WorkItem item, TaskResult result)
        {
            // A positive MaxRetryCount from the result wins; zero or less falls back to the
            // registration's count.
            int maxRetries = result.MaxRetryCount > 0 ? result.MaxRetryCount : item.Registration.MaxRetries;
            // Attempts includes the first run. With maxRetries 2: after run 1, 1<=2 gives a retry;
            // after run 2, 2<=2 gives a retry; after run 3, 3>2 stops. That is three runs, one
            // plus two retries, and only when each result sets Retry.
            return result.Retry && item.Attempts <= maxRetries;
        }

        private TimeSpan RetryWait(WorkItem item, TaskResult result)
        {
            // The result's own wait wins when it has one.
            return result.NextRetryAttempt ?? item.Registration.RetryWait;
        }

        private void Enqueue(WorkItem item)
        {
            lock (this.queue)
            {
                this.queue.Add(item);
                // Wakes every waiting worker, so one sleeping until a later item recomputes its
                // wait for this possibly earlier one.
                Monitor.PulseAll(this.queue);
            }
        }

        /// <summary>
        /// Runs the task once. An executor that throws, or returns no task result, gives a result
        /// with the error.
        /// </summary>
        private TaskResult Run(WorkItem item)
        {
            // Counted before running, so MayRetry sees this run in Attempts.
            item.Attempts++;
            lock (this.running)
                this.running[item.Context.TaskToken] = item.Context;
            try
            {
                IResult result = item.Registration.Executor.Execute(item.Request.TaskOptions, item.Context);
                TaskResult taskResult = result as TaskResult;
                // A result of another IResult type is copied into a TaskResult. A null result
                // becomes an empty TaskResult with Retry unset, so it is never retried.
                if (taskResult == null)
                {
                    taskResult = new TaskResult();
                    if (result != null)
                    {
                        taskResult.SetResult(result.Results);
                        taskResult.CriticalError = result.CriticalError;
                        taskResult.Retry = result.Retry;
                        taskResult.NextRetryAttempt = result.NextRetryAttempt;
                        taskResult.MaxRetryCount = result.MaxRetryCount;
                    }
                }
                return taskResult;
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                // A thrown exception becomes the critical error with Retry unset, so the task is
                // not retried.
                return new TaskResult { CriticalError = ex };
            }
            finally
            {
                // Removed whether the executor returned or threw, so the map never keeps a
                // finished task.
                lock (this.running)
                    this.running.Remove(item.Context.TaskToken);
            }
        }

        private void Work()
        {
            while (true)
            {
                WorkItem item = null;
                lock (this.queue)
                {
                    while (item == null)
                    {
                        // Checked on every wake, so Dispose stops a worker even while items are
                        // still waiting.
                        if (this.stopping)
                            return;
                        DateTime now = DateTime.UtcNow;
                        WorkItem next = null;
                        foreach (WorkItem queued in this.queue)
                        {
                            // The strict < keeps the first item found among those with equal due
                            // times.
                            if (next == null || queued.DueUtc < next.DueUtc)
                                next = queued;
                        }
                        if (next != null && next.DueUtc <= now)
                        {
                            this.queue.Remove(next);
                            item = next;
                        }
                        else
                        {
                            // Monitor.Wait releases the lock while waiting. With an empty queue it
                            // waits until Enqueue or Dispose pulses; otherwise it waits only until
                            // the earliest item falls due. The wait is positive here, because the
                            // item was not yet due.
                            Monitor.Wait(this.queue, next == null ? Timeout.InfiniteTimeSpan : next.DueUtc - now);
                        }
                    }
                }

                TaskResult result = this.Run(item);
                // Retries go back on the queue from the worker. Final results, failed ones
                // included, are delivered.
                if (this.MayRetry(item, result))
                {
                    item.DueUtc = DateTime.UtcNow + this.RetryWait(item, result);
                    this.Enqueue(item);
                }
                else
                {
                    this.Deliver(item, result);
                }
            }
        }

        /// <summary>
        /// Puts the result on the workflow queue of the task's token, where the activity waits.
        /// </summary>
        private void Deliver(WorkItem item, TaskResult result)
        {
            try
            {
                WorkflowRuntime runtime = item.Request.WorkflowRuntime;
                // Puts the result on the instance's queue named by the task token, where the
                // waiting activity picks it up.
                runtime.GetWorkflow(item.Context.InstanceId).EnqueueItem(item.Context.TaskToken, result, null, null);
            }
            catch (Exception ex)
            {
                // When delivery fails, for example because the instance can no longer be loaded,
                // the result is dropped. The log keeps the instance id and token in the
                // exception's Data.
                ex.Data["InstanceId"] = item.Context.InstanceId;
                ex.Data["TaskToken"] = item.Context.TaskToken;
                WfLog.HandleException(ex);
            }
        }
    }
}
