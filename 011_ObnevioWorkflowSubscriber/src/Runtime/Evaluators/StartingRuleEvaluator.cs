/*
 * Evaluates a repository activity against workflow starting rules and starts the workflows whose
 * conditions hold. Run walks the evaluation items and loads each item's activity, first from
 * ActivityData and otherwise from the activity stream by sequence number. It wraps that activity
 * in a shared ObnevioEntryEvent and passes it to EvaluateRules. EvaluateRules maps the activity to
 * one CreationTriggers value and tests each active rule whose trigger flags cover it through
 * EvaluateRule, then calls StartWorkflows for each satisfied rule to start it on the selected
 * entries. Rule results are collected as RuleLog records and, when tracing is on, sent by
 * TraceEvent, while the item's Processed flag and the usage tracker record the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Diagnostics;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Subscriber.Runtime.Commands;

namespace Obnevio.Workflow.Subscriber.Runtime.Evaluators
{
    /// <summary>
    /// One instance handles one work item; the caller sets ActivityData, RepositoryGuid and
    /// HasParentConditionStartingRule before calling Run, since Run reads them but nothing in this
    /// class assigns them.
    /// </summary>
    internal class StartingRuleEvaluator
    {
        /// <summary>
        /// Handed to ObnevioEntryEvent and used for the $Audit_SubRepoServer parameter;
        /// StartWorkflows checks it for null, so it may be absent.
        /// </summary>
        private ConnectionProfile profile;
        private LFConnection connection;
        /// <summary>
        /// Defaults to true, so rule logs are traced unless TraceConditions is set to false.
        /// </summary>
        private bool trace = true;

        /// <summary>
        /// Items that Run iterates; within this class only the constructor adds to it, so it holds
        /// the single work item.
        /// </summary>
        private List<EvaluationItem> allItems = new List<EvaluationItem>();
        /// <summary>
        /// Also read by StartWorkflows for its notify and evaluation timestamps.
        /// </summary>
        private EvaluationItem workItem;
        /// <summary>
        /// Rules are tested in list order, so the order decides which satisfied rule is first and
        /// therefore which start gets moreThanOneWorkflow false.
        /// </summary>
        private List<ConditionStartingRule> startingRules;
        private SubscriberUsageTracker usageTracker;
        /// <summary>
        /// When false, Run skips every item flagged ParentCondition.
        /// </summary>
        private bool hasParentConditionStartingRule;

        internal StartingRuleEvaluator(LFConnection connection, ConnectionProfile profile, EvaluationItem workItem, List<ConditionStartingRule> startingRules, SubscriberUsageTracker usageTracker)
        {
            this.connection = connection;
            this.profile = profile;
            this.workItem = workItem;
            this.allItems.Add(workItem);
            this.startingRules = startingRules;
            this.usageTracker = usageTracker;
        }

        public bool HasParentConditionStartingRule
        {
            get { return hasParentConditionStartingRule; }
            set { hasParentConditionStartingRule = value; }
        }

        /// <summary>
        /// Serialized activity that Run tries first; when it yields no activity, Run falls back to
        /// the activity stream using the item's sequence number.
        /// </summary>
        public LFActivityData ActivityData { get; set; }

        public bool TraceConditions
        {
            get { return trace; }
            set { trace = value; }
        }

        /// <summary>
        /// Passed unchanged to every trace command.
        /// </summary>
        public string RepositoryGuid { get; set; }

        /// <summary>
        /// Errors are caught per item so one failing item doesn't stop the rest, except error code
        /// 1043, which is rethrown and ends Run after the shared entry event is disposed.
        /// </summary>
        public void Run()
        {
            // Created on the first item and reused for later ones; the outer finally disposes it
            // on both normal and exceptional exits.
            ObnevioEntryEvent entryEvent = null;

            try
            {
                foreach (EvaluationItem item in allItems)
                {
                    //child conditions need to be evaluated only if there is a parent condition starting rule
                    if (item.ParentCondition && !hasParentConditionStartingRule)
                        continue;

                    Stopwatch activityStopwatch = Stopwatch.StartNew();

                    LFActivityStream activities = null;
                    LFActivity activity = null;
                    CreationTriggers trigger = CreationTriggers.None;

                    try
                    {
                        activity = connection.Repository.GetActivityFromData(this.ActivityData);

                        if (activity == null)
                        {
                            //Get the activity from activity index based on sequence number
                            activities = connection.Repository.GetActivities(item.SequenceNumber, item.SequenceNumber);

                            // Using the same sequence number as start and end asks for that one
                            // activity; if the stream is empty the item is skipped with Processed
                            // left as it was, though the finally block still records its sequence
                            // number.
                            if (activities.Eof == false)
                                activity = activities.Next;
                            else
                                continue;
                        }

                        //No need to initialize a new ObnevioEntryEvent every time
                        if (entryEvent == null)
                            entryEvent = new ObnevioEntryEvent(activity, this.connection, this.profile);
                        else
                            entryEvent.Activity = activity;

                        // Filled by EvaluateRules with one RuleLog per rule actually tested; a
                        // fresh list per item keeps each item's trace separate.
                        List<Obnevio.Workflow.ComponentModel.DataContracts.RuleLog> startingRuleLogs = new List<Obnevio.Workflow.ComponentModel.DataContracts.RuleLog>();

                        //Evaluate whether the event matches any of the starting rules
                        trigger = EvaluateRules(item, entryEvent, startingRuleLogs);

                        // Set only after EvaluateRules returns; rule-level failures are caught
                        // inside EvaluateRules, so an item still counts as processed when one of
                        // its rules throws.
                        item.Processed = true;

                        // TraceEvent swallows its own failures, so tracing never changes
                        // Processed.
                        if (this.TraceConditions)
                            TraceEvent(entryEvent, item, activity, trigger, startingRuleLogs, this.RepositoryGuid);
                    }
                    catch (COMException ce)
                    {
                        //if exception is due to invalid credentials, propagate to ProcessWorkItem catch
                        if (LFSOException.IsLFSOException(ce))
                        {
                            LFSOException ex = new LFSOException(ce);
                            // Code 1043 is rethrown as the original COMException, leaving
                            // Processed unchanged and passing through the inner and outer finally
                            // blocks.
                            if (ex.ErrorCode == 1043)
                                throw;

                            // Retryable errors set Processed to false so the item can be evaluated
                            // again, and any other LFSO error marks it done. Example: an
                            // OperationTimedOut code makes ShouldRetryLater return true, so
                            // Processed becomes false.
                            item.Processed = ShouldRetryLater(ex) == false;
                        }
                        else
                        {
                            // A COM error that is not recognized as LFSO is never retried.
                            item.Processed = true;
                        }
                        WfLog.HandleException(ce);
                    }
                    catch (LFSOException lfEx)
                    {
                        if (lfEx.ErrorCode == 1043)
                            throw;

                        WfLog.HandleException(lfEx);
                        item.Processed = ShouldRetryLater(lfEx) == false;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions that IsLFSOException recognizes get the same 1043 and
                        // retry handling as the typed catches above; everything else marks the
                        // item processed.
                        if (LFSOException.IsLFSOException(ex))
                        {
                            LFSOException lfEx = new LFSOException(ex);
                            if (lfEx.ErrorCode == 1043)
                                throw;

                            item.Processed = ShouldRetryLater(lfEx) == false;
                        }
                        else
                        {
                            item.Processed = true;
                        }
                        WfLog.HandleException(ex);
                    }
                    finally
                    {
                        activityStopwatch.Stop();
                        // Runs on success, on skip and on error alike, including the rethrown 1043
                        // case, so the tracker's last sequence advances even when the item will be
                        // retried.
                        usageTracker.TrackLastSequence(item.SequenceNumber);

                        // The activity is disposed here while entryEvent still refers to it; the
                        // next item reassigns entryEvent.Activity before the event is used again.
                        if (activity != null)
                            activity.Dispose();
                        if (activities != null)
                            activities.Dispose();
                    }
                }
            }
            finally
            {
                if (entryEvent != null)
                    entryEvent.Dispose();
            }
        }

        /// <summary>
        /// Sends two trace commands for an item: first the entry information with a reported
        /// activity type, then the rule logs serialized and compressed to bytes. Any exception is
        /// only traced, so tracing never fails the item.
        /// </summary>
        private static void TraceEvent(ObnevioEntryEvent entryEvent, EvaluationItem item, LFActivity activity, CreationTriggers trigger, List<Obnevio.Workflow.ComponentModel.DataContracts.RuleLog> rules, string repositoryGuid)
        {
            try
            {
                // The reported type starts as the activity's own type and is replaced to reflect
                // the trigger: an AddEntry trigger reports CreateEntry, and a MoveEntry activity
                // evaluated as ProcessCompleted reports ReleaseEntry.
                LFActivityType activityType = activity.Type;

                if ((trigger & CreationTriggers.AddEntry) == CreationTriggers.AddEntry)
                {
                    activityType = LFActivityType.CreateEntry;
                }
                if ((trigger & CreationTriggers.MoveEntry) == CreationTriggers.MoveEntry)
                {
                    // The cast holds because EvaluateRules returns MoveEntry only from its
                    // MoveEntry activity case.
                    LFMoveEntryActivity moveEntryActivity = (LFMoveEntryActivity)activity;

                    if (moveEntryActivity.EntryWasRenamed)
                        activityType = LFActivityType.ReleaseEntry;
                }
                else if (activityType == LFActivityType.MoveEntry
                    && trigger == CreationTriggers.ProcessCompleted)
                {
                    activityType = LFActivityType.ReleaseEntry;
                }

                EntryEventInformation entryEventInformation = new EntryEventInformation(entryEvent.EntryId, entryEvent.EntryName, entryEvent.Connection.Repository.DatabaseName, entryEvent.Connection.ServerName, entryEvent.SequenceNumber, activityType.ToString(), entryEvent.UserName);

                LogSubscriberTraceCommand traceLogger = new LogSubscriberTraceCommand(TraceContentType.Event, item.SequenceNumber, entryEventInformation, repositoryGuid);

                // The event record is issued before the rule record, and both are keyed by the
                // item's sequence number.
                traceLogger.BeginExecute(null);

                // Rule logs go out as a byte array taken from the compressed binary stream; an
                // empty list is still sent.
                using (MemoryStream ms = BinarySerialize.SerializeToCompressedMemoryStream(rules))
                {
                    byte[] bytes = ms.ToArray();

                    traceLogger = new LogSubscriberTraceCommand(TraceContentType.Rule, item.SequenceNumber, bytes, repositoryGuid);
                    bytes = null;
                    traceLogger.BeginExecute(null);
                }
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
            }
        }

        /// <summary>
        /// Decides whether an LFSO error leaves the item for a later retry. It returns true only
        /// for the listed codes, whose enum names cover connection, response, timeout, HTTP,
        /// session, SQL, database and space failures, and false for any other code.
        /// </summary>
        private static bool ShouldRetryLater(LFSOException error)
        {
            return error.ErrorCode == (int)LfsoErrorEnum.BadResponse
                                || error.ErrorCode == (int)LfsoErrorEnum.CouldNotConnect
                                || error.ErrorCode == (int)LfsoErrorEnum.NoResponse
                                || error.ErrorCode == (int)LfsoErrorEnum.OperationTimedOut
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_REQUEST_TIMEOUT
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_DBCONN
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_HTTP_ERROR
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_INVALID_HTTP_RESPONSE
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_NO_SPACE
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_BUSY
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_SQL_CONNECT
                                || error.ErrorCode == (int)CrErrorEnum.LFCR_E_DATABASE;
        }

        /// <summary>
        /// Maps the item's activity to one trigger, then tests each matching active rule and
        /// appends a RuleLog per tested rule to startingRules. Here that name is Run's log list,
        /// not the rule field, which is reached as this.startingRules. Returns the trigger so Run
        /// and TraceEvent can report it.
        /// </summary>
        private CreationTriggers EvaluateRules(EvaluationItem item, ObnevioEntryEvent entryEvent, List<Obnevio.Workflow.ComponentModel.DataContracts.RuleLog> startingRules)
        {
            CreationTriggers trigger = CreationTriggers.None;

            // Parent-condition items are always treated as ProcessCompleted, whatever the activity
            // type.
            if (item.ParentCondition)
            {
                trigger = CreationTriggers.ProcessCompleted;
            }
            else
            {
                switch (entryEvent.Activity.Type)
                {
                    // A release that includes a CreateEntry activity is a newly added entry and
                    // counts as AddEntry; any other release counts as ProcessCompleted.
                    case LFActivityType.ReleaseEntry:
                        LFReleaseEntryActivity releaseEntryActivity = (LFReleaseEntryActivity)entryEvent.Activity;
                        if (releaseEntryActivity.HasActivity(LFActivityType.CreateEntry))
                        {
                            trigger = CreationTriggers.AddEntry;
                        }
                        else
                        {
                            trigger = CreationTriggers.ProcessCompleted;
                        }
                        releaseEntryActivity = null;
                        break;
                    case LFActivityType.MoveEntry:
                        LFMoveEntryActivity moveEntryActivity = (LFMoveEntryActivity)entryEvent.Activity;
                        //a move and rename activity is recorded as follows
                        //begin transaction
                        //lock
                        //export content
                        //move entry
                        //finalize object
                        //release lock
                        //commit transaction

                        //the only way of determining whether the move entry triggered the rule, or the rename entry operation is to use the entry information
                        //contained in the entry when the operation occurs
                        trigger = moveEntryActivity.EntryWasRenamed ? CreationTriggers.ProcessCompleted : CreationTriggers.MoveEntry;
                        moveEntryActivity = null;
                        break;
                    case LFActivityType.ExportContent:
                        trigger = CreationTriggers.MetadataOverridden;
                        break;
                    case LFActivityType.DeleteEntry:
                        trigger = CreationTriggers.DeleteEntry;
                        break;
                    case LFActivityType.CopyEntry:
                        trigger = CreationTriggers.CopyEntry;
                        break;
                    case LFActivityType.SoftCheckin:
                        trigger = CreationTriggers.SoftCheckinEntry;
                        break;
                    case LFActivityType.CreateEntry:
                        trigger = CreationTriggers.AddEntry;
                        break;
                    // Any other activity type returns None at once, so no rule is tested and no
                    // RuleLog is added.
                    default:
                        return CreationTriggers.None;
                }
            }

            if (trigger != CreationTriggers.None)
            {
                // False until the first satisfied rule starts its workflows, then true for every
                // later satisfied rule of this item.
                bool moreThanOneWorkflow = false;
                int rulesEvaluated = 0;
                int workflowsStarted = 0;
                // One stopwatch is reused: it is started for each rule and reset after that rule's
                // log is written, so each EvaluationTime covers that rule's evaluation plus any
                // workflow starts.
                Stopwatch watch = new Stopwatch();
                foreach (ConditionStartingRule currentStartingRule in this.startingRules)
                {
                    // Inactive rules, and rules whose CreationTrigger lacks any bit of trigger,
                    // are skipped without a log entry. Example: trigger MoveEntry with a rule
                    // trigger of AddEntry | MoveEntry gives MoveEntry after the AND and passes; a
                    // rule trigger of AddEntry alone gives None and is skipped.
                    if (currentStartingRule.IsActive == false)
                        continue;

                    //Check to see if the rule response to the event, which is determined by the trigger
                    if ((trigger & ((WorkflowStartingRuleInfo)currentStartingRule.BackingObject).CreationTrigger) != trigger)
                        continue;

                    Obnevio.Workflow.ComponentModel.DataContracts.RuleLog log = new Obnevio.Workflow.ComponentModel.DataContracts.RuleLog();
                    // Starts empty, so a rule that throws before producing trace text still gets a
                    // log holding only the bracketed error message.
                    string evaluationLogs = string.Empty;
                    try
                    {
                        watch.Start();
                        DateTime start = DateTime.UtcNow;

                        log.WorkflowName = currentStartingRule.WorkflowName;
                        log.WorkflowId = currentStartingRule.WorkflowId;
                        log.RuleName = currentStartingRule.Name;

                        // Exceptions propagate to the catch below, which logs them for this rule
                        // and lets the loop continue with the next rule.
                        bool satisfied = EvaluateRule(currentStartingRule, entryEvent, out evaluationLogs);

                        rulesEvaluated += 1;
                        if (satisfied)
                            workflowsStarted += 1;

                        log.IsSatisfied = satisfied;

                        //if the condition result is true, then start a workflow with notification trigger and entry variable information
                        if (satisfied)
                        {
                            // StartWorkflows runs before moreThanOneWorkflow is set, so the first
                            // satisfied rule passes false.
                            StartWorkflows(entryEvent, trigger, moreThanOneWorkflow, currentStartingRule);
                            moreThanOneWorkflow = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["RuleName"] = currentStartingRule.Name;
                        ex.Data["WorkflowName"] = currentStartingRule.WorkflowName;

                        // Condition XML is attached to the exception data only when shorter than
                        // 400 characters, which keeps large conditions out of the log.
                        if (currentStartingRule.ConditionXml != null && currentStartingRule.ConditionXml.Length < 400)
                        {
                            ex.Data["Conditions"] = currentStartingRule.ConditionXml;
                        }
                        WfLog.HandleException(ex);
                        // The message is appended in brackets after any trace text already
                        // returned; a message Timeout becomes "[Timeout]".
                        evaluationLogs += string.Format("[{0}]", ex.Message);
                    }

                    log.EvaluationLog = evaluationLogs;
                    log.EvaluationTime = watch.Elapsed;
                    // Every tested rule gets exactly one log, whether it was satisfied, not
                    // satisfied or threw.
                    startingRules.Add(log);
                    watch.Reset();
                }
            }

            return trigger;
        }

        /// <summary>
        /// Starts the rule's workflow on the entries its target flags select, sharing one Initiator
        /// and one options object that carries $Perf_ timing and $Audit_ parameters. The entry
        /// itself can be a target for any trigger. Other triggers can add the parent folder, a
        /// deleted entry's parent for DeleteEntry, source and destination folders for MoveEntry and
        /// CopyEntry, and the copied entry's source for CopyEntry.
        /// </summary>
        private void StartWorkflows(ObnevioEntryEvent entryEvent, CreationTriggers notificationTrigger, bool moreThanOneWorkflow, ConditionStartingRule rule)
        {
            WorkflowCreationOptions options = new WorkflowCreationOptions(moreThanOneWorkflow);
            Initiator initiator = new Initiator(entryEvent.UserName, entryEvent.Activity.SID);

            // HashSet.Add returns false for an ID already present, so one call never starts the
            // rule twice on the same entry; for example, if a source and destination folder had
            // the same ID only the destination start would happen. The delete branch does not
            // consult this set.
            HashSet<int> startingEntryWorkflowTriggered = new HashSet<int>();   //id's of entries for which workflow start was triggered

            if (this.workItem != null)
            {
                // Each timing value is added only when present and written in the round-trip "o"
                // format, which keeps the UTC designator.
                if (this.workItem.NotifyTimeUTC != null)
                {
                    options.AdditionalParameters["$Perf_NotifyTime"] = this.workItem.NotifyTimeUTC.Value.ToString("o");
                }
                if (this.workItem.EvalTimeUTC != null)
                {
                    options.AdditionalParameters["$Perf_EvalTime"] = this.workItem.EvalTimeUTC.Value.ToString("o");
                }
            }

            // The modification time is read only when the real entry is already loaded on the
            // event.
            if (entryEvent.IsRealEntryLoaded)
            {
                options.AdditionalParameters["$Perf_EntryModTime"] = entryEvent.Entry.ModifiedTimeUTC.ToString("o");
            }

            options.AdditionalParameters["$Perf_QueueTime"] = DateTime.UtcNow.ToString("o");

            options.AdditionalParameters["$Audit_SubASN"] = entryEvent.SequenceNumber;

            if (this.profile != null)
            {
                // Formatted as repository@server, so repository R on server S gives "R@S".
                options.AdditionalParameters["$Audit_SubRepoServer"] = string.Format("{0}@{1}", this.profile.Repository, this.profile.Server);
            }
            // Thread.Name is null for a thread that was never named.
            options.AdditionalParameters["$Audit_SubThread"] = Thread.CurrentThread.Name;

            // The entry itself is the default target: it is sent when TriggerOnEntry is set or
            // when none of the three folder and source flags is set, for every trigger type.
            if (rule.TriggerOnEntry || (rule.TriggerOnDestinationFolder == false && rule.TriggerOnCopiedEntrySource == false && rule.TriggerOnSourceFolder == false)) //send the entry
            {
                // new Guid throws on a malformed GUID string, and that exception reaches the
                // per-rule catch in EvaluateRules.
                StartingEntry startingEntry = new StartingEntry(entryEvent.EntryId, entryEvent.FullPath, new Guid(entryEvent.EntryGuid), connection.DatabaseName
                    , this.connection.ServerName);
                rule.TriggerStartingRule(startingEntry, initiator, options);
                WfLog.Trace("Started workflow: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                startingEntryWorkflowTriggered.Add(startingEntry.Id);
            }

            // For triggers other than delete, copy and move, the parent folder comes from the
            // loaded entry, and the method returns here.
            if (notificationTrigger != CreationTriggers.DeleteEntry && notificationTrigger != CreationTriggers.CopyEntry && notificationTrigger != CreationTriggers.MoveEntry)
            {
                if (rule.TriggerOnSourceFolder || rule.TriggerOnDestinationFolder) //send the parent folder
                {
                    ILFEntry parentFolder = entryEvent.Entry.ParentFolder;
                    // Skipped when there is no parent or when the parent's ID was already started
                    // in this call.
                    if (parentFolder != null && startingEntryWorkflowTriggered.Add(parentFolder.ID))
                    {
                        string folderFullPath = parentFolder.FullPath;
                        // A trailing backslash is trimmed except on the root: "\Docs\" becomes
                        // "\Docs", while "\" stays as it is.
                        if (folderFullPath.EndsWith("\\") && folderFullPath.Length != 1)
                        {
                            folderFullPath = folderFullPath.Substring(0, folderFullPath.Length - 1);
                        }
                        StartingEntry startingEntry = new StartingEntry(parentFolder.ID, folderFullPath, new Guid(parentFolder.EntryGUID), connection.DatabaseName, this.connection.ServerName);

                        rule.TriggerStartingRule(startingEntry, initiator, options);
                        WfLog.Trace("Started workflow: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                    }
                }
                return;
            }

            // The parent of a deleted entry comes from the path, ID and GUID recorded on the
            // delete activity rather than from a loaded entry.
            if (notificationTrigger == CreationTriggers.DeleteEntry)
            {
                if (rule.TriggerOnSourceFolder || rule.TriggerOnDestinationFolder) //send the parent folder
                {
                    LFDeleteEntryActivity deleteEntryActivity = (LFDeleteEntryActivity)entryEvent.Activity;

                    string parentPath = deleteEntryActivity.ParentPath;
                    if (parentPath.EndsWith("\\") && parentPath.Length != 1)
                    {
                        parentPath = parentPath.Substring(0, parentPath.Length - 1);
                    }

                    int parentId = deleteEntryActivity.ParentId;
                    Guid parentGuid = new Guid(deleteEntryActivity.ParentGuid);

                    ILFEntry parentFolder;
                    // A zero ID or empty GUID triggers a lookup by path; if the lookup finds
                    // nothing or throws, which is only traced, the start still goes ahead with the
                    // values from the activity.
                    if (parentId == 0 || parentGuid == Guid.Empty)
                    {
                        try
                        {
                            if (entryEvent.Connection.Repository.TryGetEntryByPath(parentPath, out parentFolder))
                            {
                                parentId = parentFolder.ID;
                                parentGuid = new Guid(parentFolder.EntryGUID);
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.Data["Path"] = parentPath;
                            WfLog.Trace(ex);
                        }
                    }

                    // This branch makes no duplicate check before starting.
                    StartingEntry startingEntry = new StartingEntry(parentId, parentPath, parentGuid, connection.DatabaseName, this.connection.ServerName);

                    rule.TriggerStartingRule(startingEntry, initiator, options);
                    WfLog.Trace("Started workflow: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                }
            }
            else if (notificationTrigger == CreationTriggers.MoveEntry)
            {
                // Each folder target has its own try block, so failing to resolve the destination
                // folder still lets the source folder start, and the error data records the move's
                // paths.
                LFMoveEntryActivity moveEntryActivity = (LFMoveEntryActivity)entryEvent.Activity;
                if (rule.TriggerOnDestinationFolder) //send the destination folder
                {
                    try
                    {
                        ILFEntry destFolder = moveEntryActivity.GetDestinationFolder();
                        if (startingEntryWorkflowTriggered.Add(destFolder.ID))
                        {
                            StartingEntry startingEntry = new StartingEntry(destFolder.ID, destFolder.FullPath, new Guid(destFolder.EntryGUID), connection.DatabaseName, this.connection.ServerName);

                            rule.TriggerStartingRule(startingEntry, initiator, options);
                            WfLog.Trace("Started workflow on destination folder: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["SequenceNumber"] = moveEntryActivity.SequenceNumber;
                        ex.Data["ActivityType"] = moveEntryActivity.Type.ToString();
                        ex.Data["EntryId"] = moveEntryActivity.EntryID;
                        ex.Data["SourceEntryPath"] = moveEntryActivity.SourceEntryPath;
                        ex.Data["DestinationEntryPath"] = moveEntryActivity.DestEntryPath;
                        ex.Data["DestinationParentPath"] = moveEntryActivity.DestinationParentPath;
                        WfLog.HandleException(ex);
                    }
                }
                if (rule.TriggerOnSourceFolder) //send the source folder
                {
                    try
                    {
                        ILFEntry sourceFolder = moveEntryActivity.GetSourceFolder();
                        if (startingEntryWorkflowTriggered.Add(sourceFolder.ID))
                        {
                            StartingEntry startingEntry = new StartingEntry(sourceFolder.ID, sourceFolder.FullPath, new Guid(sourceFolder.EntryGUID), connection.DatabaseName, this.connection.ServerName);

                            // The source-folder start builds fresh WorkflowCreationOptions from
                            // moreThanOneWorkflow alone, so it carries none of the $Perf_ and
                            // $Audit_ parameters set above.
                            rule.TriggerStartingRule(startingEntry, initiator, new WorkflowCreationOptions(moreThanOneWorkflow));
                            WfLog.Trace("Started workflow on source folder: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["SequenceNumber"] = moveEntryActivity.SequenceNumber;
                        ex.Data["ActivityType"] = moveEntryActivity.Type.ToString();
                        ex.Data["EntryId"] = moveEntryActivity.EntryID;
                        ex.Data["SourceEntryPath"] = moveEntryActivity.SourceEntryPath;
                        ex.Data["DestinationEntryPath"] = moveEntryActivity.DestEntryPath;
                        ex.Data["SourcePath"] = moveEntryActivity.SourceParentPath;
                        WfLog.HandleException(ex);
                    }
                }
            }
            else if (notificationTrigger == CreationTriggers.CopyEntry)
            {
                // Copies follow the move pattern for the two folders and add a third target, the
                // copied entry's source.
                LFCopyEntryActivity copyEntryActivity = (LFCopyEntryActivity)entryEvent.Activity;
                if (rule.TriggerOnDestinationFolder) //send the destination folder
                {
                    try
                    {
                        ILFEntry destFolder = copyEntryActivity.GetDestinationFolder();

                        if (startingEntryWorkflowTriggered.Add(destFolder.ID))
                        {
                            StartingEntry startingEntry = new StartingEntry(destFolder.ID, destFolder.FullPath, new Guid(destFolder.EntryGUID), connection.DatabaseName, this.connection.ServerName);

                            rule.TriggerStartingRule(startingEntry, initiator, options);
                            WfLog.Trace("Started workflow on destination folder: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["SequenceNumber"] = copyEntryActivity.SequenceNumber;
                        ex.Data["ActivityType"] = copyEntryActivity.Type.ToString();
                        ex.Data["SourceEntryId"] = copyEntryActivity.SourceEntryID;
                        ex.Data["SourceEntryPath"] = copyEntryActivity.SourceEntryPath;
                        ex.Data["DestinationEntryId"] = copyEntryActivity.DestEntryID;
                        ex.Data["DestinationEntryPath"] = copyEntryActivity.DestEntryPath;
                        ex.Data["DestinationParentPath"] = copyEntryActivity.DestinationParentPath;
                        WfLog.HandleException(ex);
                    }
                }
                if (rule.TriggerOnSourceFolder) //send the source folder
                {
                    try
                    {
                        ILFEntry sourceFolder = copyEntryActivity.GetSourceFolder();
                        if (startingEntryWorkflowTriggered.Add(sourceFolder.ID))
                        {
                            StartingEntry startingEntry = new StartingEntry(sourceFolder.ID, sourceFolder.FullPath, new Guid(sourceFolder.EntryGUID), connection.DatabaseName, this.connection.ServerName);

                            rule.TriggerStartingRule(startingEntry, initiator, new WorkflowCreationOptions(moreThanOneWorkflow));
                            WfLog.Trace("Started workflow on source folder: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["SequenceNumber"] = copyEntryActivity.SequenceNumber;
                        ex.Data["ActivityType"] = copyEntryActivity.Type.ToString();
                        ex.Data["SourceEntryId"] = copyEntryActivity.SourceEntryID;
                        ex.Data["SourceEntryPath"] = copyEntryActivity.SourceEntryPath;
                        ex.Data["DestinationEntryId"] = copyEntryActivity.DestEntryID;
                        ex.Data["DestinationEntryPath"] = copyEntryActivity.DestEntryPath;
                        ex.Data["SourcePath"] = copyEntryActivity.SourceParentPath;
                        WfLog.HandleException(ex);
                    }
                }
                // This target has no try block, so a failure here propagates to EvaluateRules and
                // is logged as the rule's error.
                if (rule.TriggerOnCopiedEntrySource)
                {
                    if (startingEntryWorkflowTriggered.Add(copyEntryActivity.SourceEntryID))
                    {
                        StartingEntry startingEntry = new StartingEntry(copyEntryActivity.SourceEntryID, copyEntryActivity.SourceEntryPath, new Guid(copyEntryActivity.SourceEntryGUID), connection.DatabaseName, this.connection.ServerName);
                        rule.TriggerStartingRule(startingEntry, initiator, new WorkflowCreationOptions(moreThanOneWorkflow));
                        WfLog.Trace("Started workflow on source entry: {0} on entry {1}", rule.WorkflowName, startingEntry.Id);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Parses the rule's condition XML and evaluates it against the entry event with a fresh
        /// ConditionTraceContext, returning the result and, through the out parameter, the text
        /// from GenerateTraceLog(0) on the context's current item.
        /// </summary>
        private bool EvaluateRule(ConditionStartingRule startingRule, ObnevioEntryEvent entryEvent, out string evaluationLog)
        {
            Stopwatch watch = Stopwatch.StartNew();
            bool result = false;
            evaluationLog = string.Empty;

            try
            {
                CompositeConditionEx conditions = ConditionSerializer.CreateCondition(startingRule.ConditionXml);

                IConditionEvaluator evaluator = conditions;
                // If the parsed condition is null, the rule counts as not satisfied and the log
                // stays empty.
                if (evaluator != null)
                {
                    ConditionTraceContext context = new ConditionTraceContext();

                    result = evaluator.Evaluate(null, entryEvent, context);

                    evaluationLog = context.CurrentItem.GenerateTraceLog(0);
                }
            }
            finally
            {
                // Reports to the usage tracker even when parsing or evaluation throws, recording
                // false in that case.
                watch.Stop();
                this.usageTracker.TrackEvaluated(result);
            }

            return result;
        }

        /// <summary>
        /// Appends an event log to an XML file shared by each block of 1000 sequence numbers, first
        /// creating the file with an empty Events root when it doesn't exist.
        /// </summary>
        private void RecordTraceLog(ObnevioEntryEvent entryEvent, EntryEventLog log)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.CheckCharacters = false;

            // Integer division rounds down to the block: sequence 12345 gives 12345 / 1000 * 1000
            // + 1 = 12001 and a second value of 13000, so the file is StartingRule12001_13000.xml.
            long firstSequence = entryEvent.SequenceNumber / 1000 * 1000 + 1;
            long secondSequence = firstSequence + 999;

            // The Logs\Trace folder under the executing path must already exist, because nothing
            // here creates it and DirectoryInfo.GetFiles throws when it is missing.
            string folderPath = String.Format(@"{0}Logs\Trace\", Project.BaseProject.ExecutingPath);
            string filePath = String.Format("{0}StartingRule{1}_{2}.xml", folderPath, firstSequence, secondSequence);
            if (!File.Exists(filePath))
            {
                DirectoryInfo di = new DirectoryInfo(folderPath);
                FileInfo[] fileArray = di.GetFiles();

                using (Stream stream = File.Create(filePath))
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("Events");
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                }
            }

            // The whole file is loaded and saved again for each appended event.
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);

            XmlNode node = log.ConvertToNode(doc);

            XmlElement element = node as XmlElement;
            // FirstChild is the XML declaration written by WriteStartDocument, so its next sibling
            // is the Events element that receives the node.
            doc.FirstChild.NextSibling.AppendChild(element);

            doc.Save(filePath);
        }
    }
}
