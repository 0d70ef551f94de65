/*
 * Runs one background subscriber thread that first registers with the workflow server, then calls
 * each handler's DoWork once per pass and waits five seconds, until a stop is requested. The
 * constructor reads the subscriber configuration section and sets up the default
 * WorkflowApplication. Initialize adds the cleanup and monitored-repository handlers only when a
 * subscriber name is configured. Repository contexts are built by StartupRepositoryThread, changed
 * by SetRepositoryOptions, and moved by ShutdownRepositoryThread into a shut-down list that
 * GetDeletedContexts drains once each context's notification thread has exited. ShutdownAll
 * signals every ThreadBase thread, waits up to ten seconds, then releases connections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CommonWorkflowSR = Obnevio.Workflow.CommonWorkflowSR;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    using Obnevio.Workflow.Configuration;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.Objects;
    using Obnevio.Workflow.Objects.Options;
    using Obnevio.Workflow.Objects.Subscriber;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Connection;

    /// <summary>
    /// ThreadBase.Start calls Initialize on the caller's thread and only then starts Run on the new
    /// thread; StopRequested and WaitForStopEvent come from the base class.
    /// </summary>
    internal class ObnevioSubscriber82 : ThreadBase
    {
        /// <summary>
        /// A read write lock used when shutting down the repository thread list.
        /// </summary>
        /// <remarks>The shutdownContexts are used as a way to ensure the objects are finalized.</remarks>
        ReaderWriterLockSlim repositoryThreadsLock = new ReaderWriterLockSlim();
        ReaderWriterLockSlim emailThreadsLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Active repository contexts; lookups take the read side of repositoryThreadsLock, while
        /// adds and removes take the write side.
        /// </summary>
        List<RepositoryContext> contexts = new List<RepositoryContext>();
        /// <summary>
        /// Contexts already stopped but whose notification thread may still be alive; guarded by
        /// locking the list itself, not the reader-writer lock.
        /// </summary>
        List<RepositoryContext> shutDownContexts = new List<RepositoryContext>();
        /// <summary>
        /// Built when the type is initialized, so the constructor's configuration read and
        /// WorkflowApplication setup happen then; Instance and the static Configuration both read
        /// from this object.
        /// </summary>
        static ObnevioSubscriber82 instance = new ObnevioSubscriber82();
        private string subscriberName;
        private SubscriberConfigurationSection configuration;
        /// <summary>
        /// Started in Initialize only when a subscriber name is configured.
        /// </summary>
        private UsageThread usageThread = new UsageThread();
        /// <summary>
        /// Filled by Initialize before the thread starts, then walked by Run on the subscriber
        /// thread on every pass.
        /// </summary>
        private List<ISubscriberHandler> handlers = new List<ISubscriberHandler>();

        public ObnevioSubscriber82()
        {
            WfLog.Log("Initializing subscriber instance...");
            this.Name = "Subscriber Thread";
            // A background thread does not keep the process alive on exit.
            this.IsBackground = true;
            this.configuration = SubscriberConfigurationSection.GetSection();
            this.subscriberName = this.configuration.SubscriberName;
            // Setup the WorkflowServer to connect to
            if (!string.IsNullOrEmpty(this.configuration.WorkflowServerMachine))
            {
                // Registration is replaced only when a server machine is configured; otherwise an
                // error is logged and the existing registration is left as it was.
                WorkflowApplication.Default.Registration = new WorkflowServerRegistration(this.configuration.WorkflowServerMachine);
            }
            else
            {
                WfLog.Log(WER.FormatErrorMessage(WFErr.SubscriberNotConfigured_WorkflowServerIsNotSet), true);
            }

            // Set the type
            WorkflowApplication.Default.ApplicationType = WorkflowApplicationType.WorkflowServerSubscriber;
            WorkflowApplication.Default.ApplicationName = "Obnevio Workflow Subscriber";
        }

        internal static ObnevioSubscriber82 Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the configuration of this subscriber instance.
        /// </summary>
        internal static SubscriberConfigurationSection Configuration
        {
            get
            {
                // Always reads the static instance's configuration, not that of any other
                // instance.
                return ObnevioSubscriber82.instance.configuration;
            }
        }

        /// <summary>
        /// Gets the subscribers configuration.
        /// </summary>
        internal SubscriberConfigurationSection Config
        {
            get
            {
                return this.configuration;
            }
        }

        /// <summary>
        /// Gets the name of this subscriber.
        /// </summary>
        internal string SubscriberName
        {
            get
            {
                return this.subscriberName;
            }
        }

        /// <summary>
        /// Gets or sets data used in console mode.
        /// </summary>
        internal ConsoleModeData ConsoleModeData { get; set; }

        #region - private/protected functions ////////////////////////////////////////////////////////////

        /// <summary>
        /// Called when the parent thread starts the ThreadBase providing the work method.
        /// </summary>
        protected override void Run(object state)
        {
            // Register this version of the Subscriber with the server.
            this.RegisterSubscriber();

            // Process thread.
            while (!this.StopRequested)
            {
                // One handler throwing skips the remaining handlers for this pass; the error is
                // logged and the loop carries on after the idle wait.
                try
                {
                    foreach (var handler in this.handlers)
                    {
                        handler.DoWork(this);
                    }
                }
                catch (Exception ex)
                {
                    WfLog.HandleException(ex);
                }

                // Returns early when a stop is signalled, so the while condition is checked again
                // without waiting the full five seconds.
                this.Idle();
            }
        }

        protected override void Initialize()
        {
            // The registry host falls back to the machine name; here it is only used for logging.
            string machineName = this.configuration.RegistryHost;
            if (string.IsNullOrEmpty(machineName))
            {
                machineName = Environment.MachineName;
            }

            // Without a subscriber name, no handlers are added and the usage thread is not
            // started, so Run only registers and then idles.
            if (!string.IsNullOrEmpty(this.configuration.SubscriberName))
            {
                WfLog.Log(string.Format("Subscriber Name = '{0}', Workflow Server = '{1}', Windows User = '{2}'", this.configuration.SubscriberName, this.configuration.WorkflowServerMachine, Environment.UserName));
                WfLog.Log(string.Format("Queue Host = '{0}', Registry Host = '{1}'", this.configuration.QueueHost, machineName));

                // Set up the thread objects.

                // Create monitoring threads that are shared across connections
                this.handlers.Add(new CleanupHandler());
                this.handlers.Add(new MonitoredRepositoryHandler());
                this.usageThread.Start();
            }
            else
            {
                WfLog.Log(WER.FormatErrorMessage(WFErr.SubscriberNotConfigured_SubcriberNameIsNotSet), true);
            }

            // ThreadBase.Initialize does nothing, so this call only keeps the override chain
            // intact.
            base.Initialize();
        }

        /// <summary>
        /// Gets all deleted repository contexts in a thread safe manner.
        /// This function also deletes references to the old repository and recreated threads.
        /// </summary>
        internal List<RepositoryContext> GetDeletedContexts()
        {
            // Uses the same list lock as ShutdownRepositoryThread, so adds and drains cannot
            // interleave.
            lock (this.shutDownContexts)
            {
                List<RepositoryContext> deleted = new List<RepositoryContext>();

                // Walks backwards so that RemoveAt does not shift entries not yet visited; with
                // three entries, removing index 2 leaves indexes 0 and 1 in place.
                for (int i = this.shutDownContexts.Count - 1; i >= 0; i--)
                {
                    // Contexts whose notification thread is still alive stay in the list for a
                    // later call.
                    if (!this.shutDownContexts[i].NotificationThread.IsRunning)
                    {
                        deleted.Add(this.shutDownContexts[i]);
                        this.shutDownContexts.RemoveAt(i);
                    }
                }

                return deleted;
            }
        }

        internal static void ShutdownAll()
        {
            // Provide cosmetic report to user about request
            Console.WriteLine("Shutting down... please wait");

            // Signal all thread contexts that we're shutting down
            ThreadBase.Shutdown();

            // Start by requesting all threads to stop. This way if one thread hangs others will still work.
            List<IAsyncResult> results = new List<IAsyncResult>();
            // Threads returns a copied array, so threads released during this loop do not disturb
            // the enumeration.
            foreach (ThreadBase thread in ThreadBase.Threads)
            {
                try
                {
                    // BeginStop sets the thread's stop event and returns a result whose
                    // IsCompleted follows that thread's stopped event.
                    results.Add(thread.BeginStop());
                }
                catch (Exception ex)
                {
                    WfLog.Trace(ex);
                }
            }

            DateTime start = DateTime.UtcNow;

            // Wait for all threads to stop, giving them 10 seconds of patience in total
            try
            {
                // With no results, the wait loop is skipped.
                bool allThreadStopped = results.Count == 0;
                // Polls repeatedly until every result is complete or ten seconds pass.
                while (!allThreadStopped && DateTime.UtcNow - start < TimeSpan.FromSeconds(10))
                {
                    // Each pass starts as true and any incomplete result turns it false; for
                    // example, with three results of which two finish, those two are removed and
                    // the flag stays false until the third completes.
                    allThreadStopped = results.Count > 0;
                    // Backwards again, so removing completed results does not skip any entry.
                    for (int i = results.Count - 1; i >= 0; i--)
                    {
                        IAsyncResult result = results[i];
                        if (result.IsCompleted)
                        {
                            results.RemoveAt(i);
                            // Only results that implement IDisposable are disposed.
                            if (result is IDisposable)
                                ((IDisposable)result).Dispose();
                        }
                        else
                        {
                            allThreadStopped = false;
                        }
                    }
                }

                // The elapsed time is logged even when the ten-second limit ended the wait.
                WfLog.Trace("Shutdown time took {0}.", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(DateTime.UtcNow - start, 2, false));
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }

            // release the connections
            ConnectionManager.ShutDown();
        }

        #endregion

        #region - repository management functions

        /// <summary>
        /// Passes the command to the shared WorkflowServerCommandExecutor instance.
        /// </summary>
        internal void QueueWorkflowCommand(SubscriberCommand command)
        {
            WorkflowServerCommandExecutor.Instance.ExecuteCommand(command);
        }

        /// <summary>
        /// Creates a new repository monitoring thread starts it.
        /// </summary>
        /// <param name="repositoryGuid">The repository's guid</param>
        internal void StartupRepositoryThread(string repositoryGuid, ConnectionProfile profile, SubscriberRepositoryOptions options)
        {
            // Any failure is logged, and a context that fails before it is added is never
            // monitored.
            try
            {
                WfLog.Log(string.Format("Starting up repository: Name = '{0}' Server = '{1}' Id = '{2}'", profile.Repository, profile.Server, repositoryGuid));

                string queueHost = this.configuration.QueueHost;

                RepositoryContext context = new RepositoryContext(profile, repositoryGuid);

                // Either the repository options or the global setting can switch connections to
                // Lfso90; otherwise RepositoryAccess102 is used, and console mode can still
                // override this below.
                bool useLFSO = (options.UseLFSOForConnections || Settings.Default.UseLFSO);
                context.LfsoVersion = useLFSO ? LfsoVersion.Lfso90 : LfsoVersion.RepositoryAccess102;
                // One queue map, keyed by queue host, repository name and guid, is shared by all
                // three managers and both notification threads.
                context.MessageQueueMap = MessageQueueMap.CreateMessageQueues(queueHost, profile.Repository, repositoryGuid);

                // When options are null, the defaults are one start thread, two wait threads, one
                // parent thread, and tracing on.
                int startCount = (options != null) ? options.StartConditionThreadCount : 1;
                int waitCount = (options != null) ? options.WaitConditionThreadCount : 2;
                int parentCount = (options != null) ? options.ParentConditionThreadCount : 1;
                context.TraceConditions = (options != null) ? options.TraceConditions : true;
                context.ParentConditionOptimizationLevel = options.ParentConditionOptimization;

                // The activity cache reference count equals the number of condition kinds with at
                // least one thread; for example, start 1, wait 2 and parent 0 gives 2. It is
                // forced to 0 when the subscriber does not cache notification activity.
                int referenceCountForCache = 0;
                if (startCount > 0)
                    referenceCountForCache++;
                if (waitCount > 0)
                    referenceCountForCache++;
                if (parentCount > 0)
                    referenceCountForCache++;
                if (!options.SubscriberCachesNotificationActivity)
                    referenceCountForCache = 0;
                context.SetActivityCacheReferenceCount(referenceCountForCache);
                context.SetActivityCacheExpirationTime(TimeSpan.FromSeconds(options.ActivityCacheExpirationTimeInSeconds));

                WfLog.Trace("Repository Context Thread Counts: {0} {1} {2} {3}", startCount, waitCount, parentCount, repositoryGuid);

                // Each manager gets its thread count from the values above.
                context.StartingRuleThreadManager = new Threads.StartingRuleManagerThread(context, startCount, context.MessageQueueMap);
                context.WaitConditionThreadManager = new Threads.WaitConditionManagerThread2(context, waitCount, context.MessageQueueMap);
                context.ParentConditionThreadManager = new Threads.ParentConditionManagerThread(context, parentCount, context.MessageQueueMap);


                WfLog.Trace("Creating repository context Notification Thread {0}", repositoryGuid);
                Threads.NotificationThreadOptions notificationThreadOptions = CreateNotificationThreadOptions(options);
                context.NotificationThread = new Runtime.Threads.NotificationThread(context, profile, context.MessageQueueMap, notificationThreadOptions);
                // The retry thread shares the notification thread's tracker.
                context.RetryThread = new Runtime.Threads.MissingNotificationThread(context, context.MessageQueueMap, context.NotificationThread.Tracker);

                // In console mode, the console's version replaces the one chosen from the options.
                if (this.ConsoleModeData != null)
                {
                    context.LfsoVersion = this.ConsoleModeData.Version;
                }

                // Add the repository to the contexts to monitor
                using (new WriteLock(this.repositoryThreadsLock))
                {
                    // The add and StartAll both happen under the write lock, so readers that take
                    // the read lock cannot find the context before it has started.
                    this.contexts.Add(context);

                    // Start the context after we've resolved the rest
                    context.StartAll();
                }
            }
            catch (Exception t)
            {
                WfLog.HandleException(t);
            }
        }

        /// <summary>
        /// Finds the context by guid, ignoring case; if there is no match, nothing changes.
        /// </summary>
        internal void SetRepositoryOptions(string repositoryGuid, SubscriberRepositoryOptions options)
        {
            RepositoryContext context = null;
            // The read lock stops contexts from being added or removed while one is found and
            // updated.
            using (ReadLock rLock = new ReadLock(repositoryThreadsLock)) // protects the find and update operations
            {
                foreach (RepositoryContext item in this.contexts)
                {
                    if (string.Equals(item.RepositoryGuid, repositoryGuid, StringComparison.OrdinalIgnoreCase))
                    {
                        context = item;
                        break;
                    }
                }

                if (context != null)
                {
                    context.TraceConditions = options.TraceConditions;

                    Threads.NotificationThreadOptions notificationOptions = CreateNotificationThreadOptions(options);
                    // The notification thread gets new options built by the same routine used at
                    // startup.
                    context.NotificationThread.Options = notificationOptions;
                    // New expected thread counts are handed to each manager.
                    context.StartingRuleThreadManager.ExpectedThreadCount = options.StartConditionThreadCount;
                    context.WaitConditionThreadManager.ExpectedThreadCount = options.WaitConditionThreadCount;
                    context.ParentConditionThreadManager.ExpectedThreadCount = options.ParentConditionThreadCount;

                    context.ParentConditionOptimizationLevel = options.ParentConditionOptimization;

                    // Uses the same cache reference count rule as startup; the cache expiration
                    // time is not changed here.
                    int referenceCountForCache = 0;
                    if (options.StartConditionThreadCount > 0)
                        referenceCountForCache++;
                    if (options.WaitConditionThreadCount > 0)
                        referenceCountForCache++;
                    if (options.ParentConditionThreadCount > 0)
                        referenceCountForCache++;
                    if (!options.SubscriberCachesNotificationActivity)
                        referenceCountForCache = 0;
                    context.SetActivityCacheReferenceCount(referenceCountForCache);
                }
            }
        }

        /// <summary>
        /// Shuts down the requested repository context. This also removes it from the contexts collection.
        /// </summary>
        /// <param name="repositoryKey">The repositoryKey to shut down.</param>
        /// <param name="removedProfile">The profile of the repository to shut down.</param>
        internal void ShutdownRepositoryThread(string repositoryKey, ConnectionProfile removedProfile)
        {
            RepositoryContext context = null;
            using (ReadLock rLock = new ReadLock(repositoryThreadsLock)) // protects the find operation
            {
                foreach (RepositoryContext item in this.contexts)
                {
                    // The match is made by profile comparison, not by guid.
                    if (item.Profile.CompareTo(removedProfile) == 0)
                    {
                        context = item;
                        break;
                    }
                }
            }

            if (context != null)
            {
                // StopAll runs with no lock held, so searches made by other calls are not blocked
                // while threads stop.
                context.StopAll();

                using (new WriteLock(this.repositoryThreadsLock)) // proctects the remove function
                {
                    // The write lock is taken only for the removal.
                    this.contexts.Remove(context);
                }

                lock (this.shutDownContexts)
                {
                    // Parked here until GetDeletedContexts sees that its notification thread has
                    // exited.
                    this.shutDownContexts.Add(context);
                }
            }
        }
        #endregion

        #region *** Private Functions ***

        #region - subscriber registry functions


        /// <summary>
        /// Builds notification options from repository options; when options are null,
        /// NotificationThreadOptions keeps its own defaults.
        /// </summary>
        static private Threads.NotificationThreadOptions CreateNotificationThreadOptions(SubscriberRepositoryOptions options)
        {
            // Read exclusions
            List<Obnevio.ComponentModel.StarFilter> userFilters = new List<Obnevio.ComponentModel.StarFilter>();
            string userExclusions = options != null ? options.UserExclusionFilter : null;
            if (!string.IsNullOrEmpty(userExclusions))
            {
                // Splits on semicolons, drops empty pieces, and trims each one; for example,
                // "svc*; admin;;" yields the filters "svc*" and "admin".
                string[] usernames = userExclusions.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string username in usernames)
                {
                    userFilters.Add(new Obnevio.ComponentModel.StarFilter(username.Trim()));
                }
            }

            Threads.NotificationThreadOptions notificationOptions = new Threads.NotificationThreadOptions();
            if (options != null)
            {
                // The stall timeout and notification wait are given in seconds.
                notificationOptions.StallTimeout = TimeSpan.FromSeconds(options.StallTimeoutInSeconds);

                // Each queue flag is true only when that condition kind has at least one thread.
                notificationOptions.QueueParentConditionItems = (options.ParentConditionThreadCount > 0);
                notificationOptions.QueueStartConditionItems = (options.StartConditionThreadCount > 0);
                notificationOptions.QueueWaitConditionItems = (options.WaitConditionThreadCount > 0);
                notificationOptions.UserExclusionFilters = userFilters;
                notificationOptions.NotificationWaitSeconds = TimeSpan.FromSeconds(options.NotificationWaitSeconds);
            }

            return notificationOptions;
        }
        /// <summary>
        /// Only called on startup, adding the subscribertype to the subscriber registry so the
        /// manager knows we exist
        /// </summary>
        private void RegisterSubscriber()
        {
            // Retries until registration succeeds or a stop is requested.
            WfLog.Log("Starting registration...");

            // Register
            Exception lastException = null;
            // Remembers the last logged error and when it was logged, so repeated failures are not
            // logged on every retry.
            DateTime lastExceptionDate = DateTime.MinValue;
            bool complete = false;
            while (!this.StopRequested && !complete)
            {
                try
                {
                    using (WorkflowConnection conn = WorkflowApplication.Default.Open())
                    {
                        WorkflowSubscriber workflowSubscriber = new WorkflowSubscriber(conn);
                        workflowSubscriber.RegisterSubscriber(this.configuration.SubscriberName);
                        // Set as soon as registration returns, so a failure reading the SSL
                        // setting is only logged and does not repeat registration.
                        complete = true;

                        // remember the SSL setting
                        try
                        {
                            // The SSL setting from the server's profiles is copied into
                            // ConnectionManager for connections created later.
                            ConnectionManager.CreateWithSSL = conn.Settings.ObnevioProfiles.UseSSL;
                        }
                        catch (System.Exception ex)
                        {
                            WfLog.HandleException(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs only the first error, a different message, or the same message after
                    // more than 15 minutes; for example, the same error every 10 seconds is logged
                    // at the start and then again after 15 minutes.
                    if (lastException == null
                        || !string.Equals(ex.Message, lastException.Message)
                        || DateTime.UtcNow - lastExceptionDate > TimeSpan.FromMinutes(15))
                    {
                        lastException = ex;
                        lastExceptionDate = DateTime.UtcNow;

                        WfLog.HandleException(ex);
                    }

                    // Waits ten seconds or until a stop; a stop ends the loop without completing
                    // registration.
                    this.WaitForStopEvent(TimeSpan.FromSeconds(10), false);
                }
            }

            // If a stop ended the loop first, no completion message is logged.
            if (complete)
            {
                WfLog.Log("Registration complete.");
            }
        }
        #endregion

        /// <summary>
        /// The five-second wait between handler passes; it ends early on a stop or when the
        /// application closes.
        /// </summary>
        protected virtual void Idle()
        {
            this.WaitForStopEvent(TimeSpan.FromSeconds(5), false);
        }

        #endregion



    }

}
