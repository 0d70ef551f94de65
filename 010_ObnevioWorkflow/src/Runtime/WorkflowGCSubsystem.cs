/*
 * Runs workflow-specific maintenance on top of the base garbage-collection loop. After each work
 * loop it checks per-task cooldowns. When a cooldown has elapsed and the matching option is
 * enabled, it queues log file compression and/or deletion as one thread-pool work item. Cooldown
 * lengths come from server options: they are loaded in Create and re-read after every loop, so
 * option changes take effect without a restart. PerformPrimaryDatabaseCleanup separately runs the
 * tracking archive, reporting archive and message table cleanups, in that order, against the
 * tracking database provider, reporting progress to the caller's logging context. Each of those
 * three cleanups has its own interlocked flag, so a second concurrent call is rejected with an
 * error instead of running the same query twice.
 */
using System;
using System.Data.SqlTypes;
using System.Threading;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Options;
using CWp = Obnevio.Workflow.CommonWorkflowSR;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// A workflow-specific extension of the standard GCSubsystem that invokes archive/tracking datastore cleanup.
    /// </summary>
    public class WorkflowGCSubsystem : GCSubsystem, IWorkflowMaintenanceSystem
    {
        /// <summary>
        /// Each last-check timestamp is in UTC and is compared against the matching cooldown;
        /// Create overwrites both the timestamps and the cooldowns, so these initializers only
        /// matter before Create runs.
        /// </summary>
        private DateTime lastLogCompressionCheck = DateTime.MinValue;
        private TimeSpan logCompressionCooldownCheck = TimeSpan.FromHours(6);
        private DateTime lastLogDeletionCheck = DateTime.MinValue;
        private TimeSpan logDeletionCooldownCheck = TimeSpan.FromHours(24);
        /// <summary>
        /// The tracking and reporting cooldowns are loaded from options in Create and refreshed
        /// after every loop, the same way as the log cooldowns.
        /// </summary>
        private DateTime lastTrackingCleanupCheck = DateTime.MinValue;
        private TimeSpan trackingCleanupCooldown = TimeSpan.FromMinutes(15);
        private DateTime lastReportingCleanupCheck = DateTime.MinValue;
        private TimeSpan reportingCleanupCooldown = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Each flag is 0 when idle and 1 while its cleanup query runs; they are only changed
        /// through Interlocked, so calls on different threads see one consistent value.
        /// </summary>
        private int runningTrackingCleanupQuery;
        private int runningMessageCleanupQuery;
        private int runningReportingCleanupQuery;

        /// <include file='DocExt/WorkflowGCSubsystem.Create.xml' path='root/method'/>
        public override void Create(string configurationString)
        {
            // The base subsystem processes the configuration string first; the option-based
            // settings below are independent of it.
            base.Create(configurationString);

            OptionsSystem options = ServerApplication.GetOptions();
            // Log frequencies are whole hours and archive frequencies are whole minutes; e.g. a
            // compression frequency of 6 becomes a 6-hour cooldown.
            this.logCompressionCooldownCheck = TimeSpan.FromHours((int)options.GetServerOption(WorkflowServerOptionType.LogFileCompressionFrequency));
            this.logDeletionCooldownCheck = TimeSpan.FromHours((int)options.GetServerOption(WorkflowServerOptionType.LogFilePurgingFrequency));
            this.trackingCleanupCooldown = TimeSpan.FromMinutes((int)options.GetServerOption(WorkflowServerOptionType.TrackingArchiveFrequency));
            this.reportingCleanupCooldown = TimeSpan.FromMinutes((int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveFrequency));

            // The last-check times are set into the future so nothing runs right at startup. With
            // a 6-hour compression cooldown and Create at time T, compression is first queued on
            // the first loop after T + 6h10m. Deletion shares the same 10-minute offset, while
            // tracking and reporting are offset by 5 and 15 minutes.
            this.lastLogCompressionCheck = DateTime.UtcNow.AddMinutes(10);
            this.lastLogDeletionCheck = this.lastLogCompressionCheck;
            this.lastTrackingCleanupCheck = DateTime.UtcNow.AddMinutes(5);
            this.lastReportingCleanupCheck = DateTime.UtcNow.AddMinutes(15);
        }

        /// <include file='DocExt/WorkflowGCSubsystem.OnAfterWorkLoop.xml' path='root/method'/>
        protected override void OnAfterWorkLoop(GCSubsystemContext context)
        {
            // Options are fetched outside the try because the cooldown refresh after the catch
            // also needs them.
            OptionsSystem options = ServerApplication.GetOptions();
            try
            {
                // Flags accumulate here, so when compression and deletion are both due they go
                // into one work item (Compress | Delete = 3) rather than two.
                LogFileCleanupTasks queuedTasks   = LogFileCleanupTasks.None;
                DateTime            utcTimeNow    = DateTime.UtcNow;

                // The comparison is strictly greater than. The timestamp is reset even when the
                // option is disabled, so turning compression on waits for the next full cooldown
                // window rather than running at once.
                if (utcTimeNow - this.lastLogCompressionCheck > this.logCompressionCooldownCheck)
                {
                    this.lastLogCompressionCheck = utcTimeNow;

                    if ((bool)options.GetServerOption(WorkflowServerOptionType.CompressLogFiles))
                    {
                        queuedTasks      |= LogFileCleanupTasks.Compress;
                    }
                }
                // Deletion uses its own timestamp and cooldown, independent of compression.
                if (utcTimeNow - this.lastLogDeletionCheck > this.logDeletionCooldownCheck)
                {
                    this.lastLogDeletionCheck = utcTimeNow;

                    if ((bool)options.GetServerOption(WorkflowServerOptionType.DeleteOldLogFiles))
                    {
                        queuedTasks      |= LogFileCleanupTasks.Delete;
                    }
                }

                // The file work runs on the thread pool, so the GC loop is not held up by log
                // processing; when nothing is due, no work item is queued.
                if (queuedTasks != LogFileCleanupTasks.None)
                    ThreadPool.QueueUserWorkItem(ProcessLogActions, queuedTasks);
            }
            catch (Exception ex)
            {
                // Failures while checking or queuing are logged through HandleException and not
                // rethrown, so the cooldown refresh below still runs.
                WfLog.HandleException(ex, true);
            }

            // update cooldown timers in case they were changed
            this.logCompressionCooldownCheck = TimeSpan.FromHours((int)options.GetServerOption(WorkflowServerOptionType.LogFileCompressionFrequency));
            // These reads are outside the try, so an exception from the options lookup here
            // propagates out of OnAfterWorkLoop.
            this.logDeletionCooldownCheck    = TimeSpan.FromHours((int)options.GetServerOption(WorkflowServerOptionType.LogFilePurgingFrequency));
            this.trackingCleanupCooldown     = TimeSpan.FromMinutes((int)options.GetServerOption(WorkflowServerOptionType.TrackingArchiveFrequency));
            this.reportingCleanupCooldown    = TimeSpan.FromMinutes((int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveFrequency));
        }

        /// <summary>
        /// Thread-pool callback queued by OnAfterWorkLoop, which always passes a boxed
        /// LogFileCleanupTasks value. Exceptions are caught and logged because an unhandled
        /// exception on a thread-pool thread would end the process.
        /// </summary>
        private void ProcessLogActions(object state)
        {
            try
            {
                OptionsSystem options = ServerApplication.GetOptions();
                LogFileCleanupTasks tasks = (LogFileCleanupTasks)state;
                var processor = new LogFileProcessor();

                WfLog.Log($"Processing log cleanup tasks: {tasks}");

                // The cutoff is now minus the keep time in days; e.g. a keep time of 30 gives
                // UtcNow minus 30 days. It is read when the work item runs, not when it was
                // queued.
                processor.LogExpirationTime = DateTime.UtcNow.AddDays((-1 * (int)options.GetServerOption(WorkflowServerOptionType.LogFileKeepTime)));
                processor.MergeOverflowLogs = (bool)options.GetServerOption(WorkflowServerOptionType.MergeOverflowLogs);

                // Each HasFlag maps one queued task to its argument: a value of 1 passes (true,
                // false) and 3 passes (true, true).
                processor.ProcessLogs(
                    tasks.HasFlag(LogFileCleanupTasks.Compress),
                    tasks.HasFlag(LogFileCleanupTasks.Delete));
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs the three database cleanups synchronously on the caller's thread, in order,
        /// reporting steps 0 to 3 of 3. loggingContext is used directly here, so it must not be
        /// null. Cancellation is only checked between steps, so a running query is not interrupted,
        /// and once the message cleanup starts there is no further check.
        /// </summary>
        public void PerformPrimaryDatabaseCleanup(SystemLoggingContext loggingContext)
        {
            loggingContext.ReportProgress(0, 3, "Running tracking archive cleanup.", new object[0]);
            this.CleanTrackingArchive(loggingContext);
            if (loggingContext.IsCancelled)
                return;
            
            loggingContext.ReportProgress(1, 3, "Running reporting archive cleanup.", new object[0]);
            this.CleanReportingArchive(loggingContext);
            if (loggingContext.IsCancelled)
                return;

            loggingContext.ReportProgress(2, 3, "Running database message cache cleanup.", new object[0]);
            this.CleanMessageTable(loggingContext);

            loggingContext.ReportProgress(3, 3, "Primary database cleanup completed.", new object[0]);
        }

        /// <summary>
        /// Takes object so it fits a WaitCallback signature; a state that is not a
        /// SystemLoggingContext becomes null and the cleanup runs without reporting.
        /// </summary>
        private void CleanTrackingArchive(object state)
        {
            SystemLoggingContext loggingContext = state as SystemLoggingContext;
            // Claims the flag by swapping 0 for 1. If it was already 1, another call is in
            // progress, so an OperationCanceledException is recorded and the method returns before
            // the try, leaving the other call's flag untouched.
            if (Interlocked.CompareExchange(ref this.runningTrackingCleanupQuery, 1, 0) != 0)
            {
                loggingContext?.AddError(new OperationCanceledException("The tracking archive cleanup query was already running."));
                return;
            }

            try
            {
                OptionsSystem options       = ServerApplication.GetOptions();
                // Retention is in days and the timeout in seconds; e.g. 90 and 600 mean entries
                // older than 90 days with a 10-minute timeout.
                int           olderThanDays = (int)options.GetServerOption(WorkflowServerOptionType.TrackingArchiveTime);
                TimeSpan      timeout       = TimeSpan.FromSeconds((int)options.GetServerOption(WorkflowServerOptionType.TrackingArchiveTimeout));

                // Method 1 selects the chunked procedure; any other value falls back to the
                // single-pass one.
                if ((int)options.GetServerOption(WorkflowServerOptionType.TrackingArchiveCleanupMethod) == 1)
                {
                    int chunkSize = (int) options.GetServerOption(WorkflowServerOptionType.TrackingArchiveChunkSize);
                    // A zero or negative batch size is replaced by 500 rather than rejected.
                    if ( chunkSize < 1 )
                    {
                        WfLog.TraceDatabase("Tracking archive chunk size was less than 1: {0}, defaulted to 500.", chunkSize);
                        chunkSize = 500;
                    }

                    if (loggingContext != null && loggingContext.IsLoggingMessages)
                    {
                        // Local time is used only for the message text; the provider receives the
                        // day count, not this date.
                        DateTime deleteBefore = DateTime.Now.AddDays(-1 * olderThanDays);
                        String deleteTimeout = CWp.Convert.ConvertTimeSpanToShortString(timeout, 2, false);
                        loggingContext.WriteMessage("Running tracking archive cleanup (cleanup_tracking_log_chunk stored procedure). All instances older than {0} will be purged. Timeout: {1}, Batch Size: {2}", deleteBefore, deleteTimeout, chunkSize);
                    }

                    SearchTrackingDatabaseProvider.CleanupTrackingArchiveEx(olderThanDays, timeout, chunkSize, true);
                }
                else
                {
                    if (loggingContext != null && loggingContext.IsLoggingMessages)
                    {
                        DateTime deleteBefore = DateTime.Now.AddDays(-1 * olderThanDays);
                        String deleteTimeout = CWp.Convert.ConvertTimeSpanToShortString(timeout, 2, false);
                        loggingContext.WriteMessage("Running tracking archive cleanup (cleanup_tracking_log stored procedure). All instances older than {0} will be purged. Timeout: {1}", deleteBefore, deleteTimeout);
                    }

                    SearchTrackingDatabaseProvider.CleanupTrackingArchive(olderThanDays, timeout, true);
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                loggingContext?.AddError(ex);
            }
            finally
            {
                // This is reached only after the flag was claimed, so it returns the flag from 1
                // to 0 whether the cleanup succeeded or threw.
                Interlocked.Decrement(ref this.runningTrackingCleanupQuery);
            }
        }

        /// <summary>
        /// Calls the MessageTable cleanup on the datastore.
        /// </summary>
        /// <param name="state"></param>
        private void CleanMessageTable(object state)
        {
            // Uses the same guard pattern as the tracking cleanup, but with its own flag, so the
            // message cleanup is not blocked by a running archive cleanup.
            var loggingContext = state as SystemLoggingContext;

            if (Interlocked.CompareExchange(ref this.runningMessageCleanupQuery, 1, 0) != 0)
            {
                loggingContext?.AddError(new OperationCanceledException("The database message cache cleanup query was already running."));
                return;
            }

            try
            {
                // The message table cleanup has no timeout option of its own and reuses the
                // tracking archive timeout in seconds.
                TimeSpan cleanupTimeout = TimeSpan.FromSeconds((int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.TrackingArchiveTimeout));

                if (loggingContext != null && loggingContext.IsLoggingMessages)
                {
                    String timeout = CWp.Convert.ConvertTimeSpanToShortString(cleanupTimeout, 2, false);
                    loggingContext.WriteMessage("Running database message cache cleanup (cleanup_message_table stored procedure). Timeout: {0}", timeout);
                }
                SearchTrackingDatabaseProvider.CleanupMessageTable(cleanupTimeout, false);

                return;
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                loggingContext?.AddError(ex);
                return;
            }
            finally
            {
                Interlocked.Decrement(ref this.runningMessageCleanupQuery);
            }
        }

        /// <summary>
        /// Mirrors CleanTrackingArchive, but reads the reporting retention, timeout, method and
        /// chunk size options, and passes false as the final provider argument.
        /// </summary>
        private void CleanReportingArchive(object state)
        {
            SystemLoggingContext loggingContext = state as SystemLoggingContext;
            if (Interlocked.CompareExchange(ref this.runningReportingCleanupQuery, 1, 0) != 0)
            {
                loggingContext?.AddError(new OperationCanceledException("The reporting archive cleanup query was already running."));
                return;
            }

            try
            {
                OptionsSystem options       = ServerApplication.GetOptions();
                int           olderThanDays = (int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveTime);
                TimeSpan      timeout       = TimeSpan.FromSeconds((int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveTimeout));

                if ((int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveCleanupMethod) == 1)
                {
                    int chunkSize = (int)options.GetServerOption(WorkflowServerOptionType.ReportingArchiveChunkSize);
                    // As with tracking, a batch size below 1 becomes 500.
                    if (chunkSize < 1)
                    {
                        WfLog.TraceDatabase("Tracking archive chunk size was less than 1: {0}, defaulted to 500.", chunkSize);
                        chunkSize = 500;
                    }

                    if (loggingContext != null && loggingContext.IsLoggingMessages)
                    {
                        DateTime deleteBefore    = DateTime.Now.AddDays(-1 * olderThanDays);
                        String   deleteTimeout   = CWp.Convert.ConvertTimeSpanToShortString(timeout, 2, false);
                        loggingContext.WriteMessage("Running reporting archive cleanup (cleanup_reporting_log_chunk stored procedure). All instances older than {0} will be purged. Timeout: {1}, Batch Size: {2}", deleteBefore, deleteTimeout, chunkSize);
                    }

                    SearchTrackingDatabaseProvider.CleanupReportingArchiveEx(olderThanDays, timeout, chunkSize, false);
                }
                else
                {
                    if (loggingContext != null && loggingContext.IsLoggingMessages)
                    {
                        DateTime deleteBefore  = DateTime.Now.AddDays(-1 * olderThanDays);
                        String   deleteTimeout = CWp.Convert.ConvertTimeSpanToShortString(timeout, 2, false);
                        loggingContext.WriteMessage("Running reporting archive cleanup (cleanup_reporting_log stored procedure). All instances older than {0} will be purged. Timeout: {1}", deleteBefore, deleteTimeout);
                    }

                    SearchTrackingDatabaseProvider.CleanupReportingArchive(olderThanDays, timeout, false);
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                loggingContext?.AddError(ex);
            }
            finally
            {
                Interlocked.Decrement(ref this.runningReportingCleanupQuery);
            }
        }

        private class CleanupContext
        {
            public Exception Error { get; set; }

            public Action<string> MessageLog { get; set; }
        }

        /// <summary>
        /// Flag values are combined with | in OnAfterWorkLoop; None means there is nothing to
        /// queue.
        /// </summary>
        private enum LogFileCleanupTasks
        {
            None     = 0,
            Compress = 1,
            Delete   = 2,
        }
    }
}
