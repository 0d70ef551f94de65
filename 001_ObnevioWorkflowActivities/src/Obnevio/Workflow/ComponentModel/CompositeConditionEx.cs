using System;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The root of a starting rule's or an activity's entry condition: the composite of the
    /// business-process filters, evaluated against the entry of a repository event. Summarized by its clauses where
    /// the property that holds it names no summary (a routing step's options).
    /// </summary>
    [ConditionSummary]
    public class CompositeConditionEx : CompositeEntryCondition, IConditionEvaluator, ICloneable
    {
        /// <summary>The workflow's connection profile that the entry is read with (the activity's, given before publishing).</summary>
        public Guid ProfileId { get; set; }

        /// <summary>Adds the condition (or group) at the end.</summary>
        public void Add(ConditionEx condition)
        {
            EntryConditions.Add(condition);
        }

        /// <summary>How many conditions it holds, a group counting as one.</summary>
        public int Count
        {
            get { return EntryConditions.Count; }
        }

        /// <summary>
        /// Readies the conditions for editing with the activity's services: the entries they are bound to are
        /// resolved on the activity (IActivityProxyEx), those in groups too when recursive.
        /// </summary>
        public void Initialize(IServiceProvider services, bool recursive)
        {
            IActivityProxyEx proxy = services.GetService(typeof(IActivityProxyEx)) as IActivityProxyEx;
            foreach (Conditions.IEntryCondition condition in (recursive ? ActivityConditionUtil.Leaves(this) : EntryConditions).OfType<Conditions.IEntryCondition>())
            {
                if (proxy != null && condition.EntryInformation != null)
                    condition.EntryInformation.GetBoundActivity(proxy);
            }
        }

        /// <summary>Reads the conditions from the activity's "Condition" element of the workflow file.</summary>
        public void ReadXml(XmlReader reader)
        {
            CompositeConditionEx read = ConditionSerializer.CreateCondition(reader.ReadInnerXml());
            Conjunction = read.Conjunction;
            Negated = read.Negated;
            EntryConditions = read.EntryConditions;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Condition");
            writer.WriteRaw(ConditionSerializer.SaveCondition(this));
            writer.WriteEndElement();
        }

        public bool Evaluate(object context, ObnevioEntryEvent entryEvent, ConditionTraceContext trace)
        {
            EntryFilterData data = new EntryFilterData();
            data.User = entryEvent.UserName;
            data.EntryFullPath = entryEvent.FullPath;
            if (entryEvent.Entry != null)
                data = EntryConditionData.Describe(entryEvent.Entry, data);
            return Evaluate(data, trace);
        }

        /// <summary>Evaluates the filters against the entry's data, one trace line per filter.</summary>
        public bool Evaluate(EntryFilterData data, ConditionTraceContext trace)
        {
            foreach (EntryConditionBase condition in EntryConditions)
                trace.CurrentItem.Add(string.Format("{0} {1} '{2}': {3}", condition.ConditionType, condition.Operator, condition.Value, condition.EvaluteAgainst(data, true)));
            bool result = EvaluteAgainst(data, true);
            trace.CurrentItem.Text = string.Format("{0} {1}: {2}", Conjunction ? "All of" : "Any of", data.EntryFullPath, result);
            return result;
        }

        public object Clone()
        {
            return ConditionSerializer.CreateCondition(ConditionSerializer.SaveCondition(this));
        }
    }

    /// <summary>Reads and writes a <see cref="CompositeConditionEx"/> as its "Composite" element.</summary>
    public static class ConditionSerializer
    {
        public static CompositeConditionEx CreateCondition(string xml)
        {
            CompositeConditionEx condition = new CompositeConditionEx();
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                condition.LoadXml(document.DocumentElement, null);
            }
            return condition;
        }

        public static string SaveCondition(CompositeConditionEx condition)
        {
            XmlDocument document = new XmlDocument();
            XmlElement holder = document.CreateElement("Conditions");
            document.AppendChild(holder);
            if (condition != null)
                condition.SaveXml(holder, null);
            return holder.InnerXml;
        }
    }
}
