/*
 * Evaluates a copied list of wait conditions against one entry, looked up by id, and reports
 * whether the work is finished or must be retried. Run wraps the entry in an ObnevioEntryEvent and
 * hands it to EvaluateConditions, passing itself so the overrides below can supply activity
 * details the event lacks. When the base lookups return nothing, the sequence number, user and SID
 * come from ParentActivity. The caller can set ParentActivity, or it is fetched lazily once rule
 * evaluation starts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Diagnostics;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Subscriber.Runtime.Evaluators
{
    internal class ParentConditionEvaluator : ConditionEvaluatorBase
    {
        private ConnectionProfile profile;
        private LFConnection connection;
        private int entryId;
        private List<WaitCondition> conditions;
        private SubscriberUsageTracker usageTracker;

        internal ParentConditionEvaluator(LFConnection connection, ConnectionProfile profile, SubscriberUsageTracker usageTracker, int entryId, IEnumerable<WaitCondition> conditions)
        {
            this.connection = connection;
            this.profile = profile;
            this.usageTracker = usageTracker;
            // Copies the conditions so later changes to the caller's collection do not affect this
            // evaluation.
            this.conditions = new List<WaitCondition>(conditions);
            this.entryId = entryId;
        }

        internal LFActivity ParentActivity { get; set; }

        public int ParentEntryId { get; set; }

        public bool EvaluatingRules { get; set; }

        protected override long GetActivitySequenceNumber(ObnevioEntryEvent entryEvent)
        {
            long sequenceNumber = base.GetActivitySequenceNumber(entryEvent);
            // Falls back only when the base value is zero or negative and a parent activity is
            // known.
            if (sequenceNumber <= 0 && this.ParentActivity != null)
            {
                sequenceNumber = this.ParentActivity.SequenceNumber;
            }
            return sequenceNumber;
        }

        protected override string GetActivityUser(ObnevioEntryEvent entryEvent)
        {
            // Run calls this before setting EvaluatingRules, so the first call returns the event's
            // own user name; later calls through the callback take the parent activity path.
            if (!this.EvaluatingRules)
                return entryEvent.UserName;

            string user = string.Empty;
            if (this.ParentActivity == null && this.EvaluatingRules)
            {
                // Reads the single activity at PrimarySequenceNumber and keeps it, so the stream
                // is queried at most once while ParentActivity stays set; with no activity the
                // user is an empty string.
                using (LFActivityStream stream = this.connection.Repository.GetActivities(this.PrimarySequenceNumber, this.PrimarySequenceNumber))
                {
                    this.ParentActivity = stream.Next;
                }
            }
            if (this.ParentActivity != null)
            {
                user = LFActivity.GetCachedUserName(this.ParentActivity);
            }
            return user;
        }

        protected override string GetActivityUserSID(ObnevioEntryEvent entryEvent)
        {
            string result = base.GetActivityUserSID(entryEvent);
            if (string.IsNullOrEmpty(result) && this.ParentActivity != null)
            {
                result = this.ParentActivity.SID;
            }
            return result;
        }

        protected override bool TraceLog(ObnevioEntryEvent entryEvent, bool isSatisfied)
        {
            // Trace output is kept for satisfied conditions, and also for unsatisfied ones on the
            // parent entry.
            return isSatisfied || (entryEvent != null && this.ParentEntryId == entryEvent.EntryId);
        }

        internal bool Run()
        {
            bool result = false;

            try
            {
                ILFEntry lfEntry = null;
                // A missing entry evaluates nothing, and Run still returns true, so the work is
                // not retried.
                if (connection.Repository.TryGetEntryById(this.entryId, out lfEntry))
                {
                    using (ObnevioEntryEvent entryEvent = new ObnevioEntryEvent(lfEntry, connection, profile, new PropertyBag()))
                    {
                        TraceContentType content = TraceContentType.None;
                        if (this.TraceConditions)
                            content = TraceContentType.ConditionRulesDetails;
                        // UserName is read while EvaluatingRules is still false; the flag is set
                        // before evaluation so callback lookups use the parent activity.
                        entryEvent.UserName = GetActivityUser(entryEvent);
                        entryEvent.UserNameCallback = GetActivityUser;
                        entryEvent.UserSid = GetActivityUserSID(entryEvent);

                        EvaluatingRules = true;
                        EvaluateConditions(conditions, entryEvent, this.usageTracker, content, false, this);
                    }
                }

                result = true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only LFSO errors can ask for a retry; other COM errors and all other exceptions
                // are logged and treated as finished.
                if (LFSOException.IsLFSOException(ex))
                {
                    LFSOException lfso = new LFSOException(ex);
                    result = !ShouldRetryLater(lfso);
                }
                else
                {
                    result = true;
                }

                WfLog.HandleException(ex);
            }
            catch (LFSOException ex)
            {
                WfLog.HandleException(ex);
                result = !ShouldRetryLater(ex);
            }
            catch (Exception ex)
            {
                result = true;
                WfLog.HandleException(ex);
            }

            return result;
        }
    }
}
