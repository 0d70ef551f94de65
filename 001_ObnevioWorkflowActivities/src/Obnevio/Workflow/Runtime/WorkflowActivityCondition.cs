/*
 * Holds an activity's wait condition and the helpers its evaluation uses. The subscriber first
 * puts the entry event, and optionally a trace context, into a PropertyBag under CacheHelper's
 * fixed keys; Evaluate then reads them back from that bag, so the values must be stored before it
 * is called. Runtime serialization keeps ProfileId, the negation flag and the condition text. The
 * XML form carries only the flag and the text. CloneForTaskEvaluation turns the stored condition
 * into a CompositeActivityCondition: its tokens are resolved and it carries the entry and profile
 * it needs to be evaluated apart from the workflow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.BusinessProcess.Filters;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>A condition the subscriber keeps waiting on until a change of its entry satisfies it.</summary>
    public interface IObnevioWaitCondition
    {
        object InitialState { get; set; }

        /// <summary>
        /// The implementations shown read their input from the cache through CacheHelper: this
        /// file's class reads the entry event, CompositeActivityCondition reads the entry.
        /// </summary>
        bool Evaluate(LFConnection connection, object initialState, PropertyBag cache);

        /// <summary>Sets up what the condition waits on in its initial state; false when it has nothing to wait on beyond evaluation.</summary>
        bool ProcessWaitConditions(LFConnection connection, object initialState, PropertyBag state);
    }

    public interface IConditionEvaluator
    {
        bool Evaluate(object context, ObnevioEntryEvent entryEvent, ConditionTraceContext trace);
    }

    /// <summary>
    /// The wait condition of an activity as stored with the subscriber ("WaitCondition" element):
    /// evaluated against the entry event whose property cache it is given.
    /// </summary>
    [Serializable]
    public class WorkflowActivityCondition : IObnevioWaitCondition, ILfSerializable, System.Runtime.Serialization.ISerializable
    {
        /// <summary>The condition of a conditional activity (branch, loop, wait).</summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.RegisterAttached("Condition", typeof(WorkflowActivityCondition), typeof(WorkflowActivityCondition));

        /// <summary>
        /// A null condition makes the raw result false, so Evaluate returns IsNegated.
        /// </summary>
        public CompositeConditionEx Condition { get; set; }

        /// <summary>
        /// Leaves Condition null and IsNegated false until the setters or ReadXml fill them.
        /// </summary>
        public WorkflowActivityCondition()
        {
        }

        /// <summary>Read back as the instance's persistence saved it: the condition in its saved form.</summary>
        protected WorkflowActivityCondition(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These keys must match the ones GetObjectData writes; the condition travels as the
            // text ConditionSerializer produces.
            IsNegated = info.GetBoolean("IsNegated");
            ProfileId = (Guid)info.GetValue("ProfileId", typeof(Guid));
            Condition = ConditionSerializer.CreateCondition(info.GetString("Condition"));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("IsNegated", IsNegated);
            info.AddValue("ProfileId", ProfileId);
            info.AddValue("Condition", ConditionSerializer.SaveCondition(Condition));
        }

        /// <summary>The workflow's connection profile the condition's entry is read with.</summary>
        public Guid ProfileId { get; set; }

        public bool IsNegated { get; set; }

        public object InitialState { get; set; }

        public bool Evaluate(LFConnection connection, object initialState, PropertyBag cache)
        {
            // Null unless SetEntryEvent stored an event in this same bag beforehand.
            ObnevioEntryEvent entryEvent = CacheHelper.GetEntryEvent(cache);
            // Without a supplied context the trace lines go into a throwaway context and are lost.
            ConditionTraceContext trace = CacheHelper.GetTraceContext(cache) ?? new ConditionTraceContext();
            // A missing condition or entry event gives false before negation. With IsNegated true
            // and no event, result is false and the method returns true.
            bool result = Condition != null && entryEvent != null && Condition.Evaluate(initialState, entryEvent, trace);
            return result != IsNegated;
        }

        public bool ProcessWaitConditions(LFConnection connection, object initialState, PropertyBag state)
        {
            // Nothing to register beyond the evaluation itself.
            return false;
        }

        /// <summary>
        /// The condition as a task evaluates it without the workflow: the tokens in its values resolved, with the
        /// activity's entry (else the workflow's starting entry) and the profile to read it with.
        /// </summary>
        public CompositeActivityCondition CloneForTaskEvaluation(ActivityExecutionContext context, IConditionBindResolver resolver)
        {
            Activity activity = context.Activity;
            // The clone is the copy that gets its tokens resolved, so the stored condition keeps
            // its unresolved values for later clones.
            CompositeConditionEx condition = Condition != null ? (CompositeConditionEx)Condition.Clone() : new CompositeConditionEx();
            ResolveTokens(condition, ActivityUtils.GetTokenService(context), activity);
            // Falls back to the entry on the workflow's root activity when the activity has none
            // of its own.
            EntryInformation82 entry = (EntryInformation82)activity.GetValue(EntryInformation82.EntryInformationProperty)
                ?? (EntryInformation82)ActivityUtils.GetRootActivity(activity).GetValue(EntryInformation82.EntryInformationProperty);
            return new CompositeActivityCondition
            {
                Condition = condition,
                IsNegated = IsNegated,
                Entry = ActivityUtils.ConvertEntryInformationToTaskEntry(entry),
                Profile = new ObnevioTaskProfile { ProfileId = ProfileId, Profile = context.GetConnectionProfile(ProfileId) }
            };
        }

        /// <summary>
        /// Walks nested composites to any depth and replaces each string value with its resolved
        /// text. Non-string values are left as they are, and so is every value when no token
        /// service is available.
        /// </summary>
        private static void ResolveTokens(CompositeEntryCondition composite, ITokenService tokenService, Activity activity)
        {
            foreach (EntryConditionBase condition in composite.EntryConditions)
            {
                // The composite check comes first, so a nested group is descended into rather than
                // having its value resolved.
                if (condition is CompositeEntryCondition)
                    ResolveTokens((CompositeEntryCondition)condition, tokenService, activity);
                else if (condition.Value is string && tokenService != null)
                    condition.Value = tokenService.ResolveTokens(activity, (string)condition.Value);
            }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Expects the IsNegated element and then the Condition element, in the order WriteXml
            // writes them; a different order or name makes the reader throw.
            IsNegated = XmlConvert.ToBoolean(reader.ReadElementContentAsString("IsNegated", string.Empty));
            Condition = ConditionSerializer.CreateCondition(reader.ReadElementContentAsString("Condition", string.Empty));
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Must stay in the order ReadXml reads. ProfileId is not written here.
            writer.WriteElementString("IsNegated", XmlConvert.ToString(IsNegated));
            writer.WriteElementString("Condition", ConditionSerializer.SaveCondition(Condition));
        }
    }

    /// <summary>What an evaluation keeps in the entry event's property cache.</summary>
    public static class CacheHelper
    {
        /// <summary>
        /// Each key holds one value per bag, and a later Set overwrites the earlier one.
        /// </summary>
        private const string EntryKey = "$Entry";
        private const string TraceContextKey = "$ConditionTraceContext";
        private const string FolderEventKey = "$FolderEvent";
        private const string EntryEventKey = "$EntryEvent";

        public static void SetTraceContext(ConditionTraceContext context, PropertyBag cache)
        {
            cache[TraceContextKey] = context;
        }

        public static ConditionTraceContext GetTraceContext(PropertyBag cache)
        {
            object context;
            // The cast throws if something other than a ConditionTraceContext was stored under
            // this key.
            return cache.TryGetValue(TraceContextKey, out context) ? (ConditionTraceContext)context : null;
        }

        public static void SetFolderEventFlag(PropertyBag cache, bool isFolderEvent)
        {
            cache[FolderEventKey] = isFolderEvent;
        }

        /// <summary>The entry a wait condition's task evaluates.</summary>
        public static void SetEntry(ILFEntry entry, PropertyBag cache)
        {
            cache[EntryKey] = entry;
        }

        public static ILFEntry GetEntry(PropertyBag cache)
        {
            object entry;
            return cache.TryGetValue(EntryKey, out entry) ? (ILFEntry)entry : null;
        }

        public static void SetEntryEvent(ObnevioEntryEvent entryEvent, PropertyBag cache)
        {
            cache[EntryEventKey] = entryEvent;
        }

        public static ObnevioEntryEvent GetEntryEvent(PropertyBag cache)
        {
            object entryEvent;
            return cache.TryGetValue(EntryEventKey, out entryEvent) ? (ObnevioEntryEvent)entryEvent : null;
        }
    }

    /// <summary>Collects what an evaluation did, one line per condition, for the trace logs.</summary>
    public class ConditionTraceContext
    {
        /// <summary>
        /// Created once and never replaced, so every evaluation that adds through CurrentItem adds
        /// under the same root.
        /// </summary>
        private readonly ConditionTraceItem root = new ConditionTraceItem();

        public ConditionTraceItem CurrentItem
        {
            get { return root; }
        }
    }

    public class ConditionTraceItem
    {
        private readonly List<ConditionTraceItem> items = new List<ConditionTraceItem>();

        public string Text { get; set; }

        /// <summary>
        /// Returns the new child so the caller can add nested lines beneath it.
        /// </summary>
        public ConditionTraceItem Add(string text)
        {
            ConditionTraceItem item = new ConditionTraceItem { Text = text };
            items.Add(item);
            return item;
        }

        /// <summary>
        /// An item with no text adds no indent level. With a textless root holding "A", which holds
        /// "B", GenerateTraceLog(0) gives "A" at column 0 and "B" after two spaces.
        /// </summary>
        public string GenerateTraceLog(int indent)
        {
            StringBuilder log = new StringBuilder();
            if (Text != null)
                log.Append(' ', indent * 2).AppendLine(Text);
            foreach (ConditionTraceItem item in items)
                log.Append(item.GenerateTraceLog(Text != null ? indent + 1 : indent));
            return log.ToString();
        }
    }
}
