using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;

namespace Obnevio.Workflow.Conditions.Proxies.BusinessProcess
{
    /// <summary>
    /// Moves a business process's starting filters (its entry filters and metadata filters) to and from the condition
    /// editor's <see cref="CompositeConditionEx"/>: both are the same composite of entry conditions, kept in its
    /// "Composite" element.
    /// </summary>
    public static class BusinessProcessConditionConverter
    {
        /// <summary>A stored filter of a kind the converter does not know (saved as Unknown).</summary>
        public class UnknownConditionException : Exception
        {
            public UnknownConditionException(string message)
                : base(message)
            {
            }
        }

        public static CompositeConditionEx EntryFiltersToConditionEx(EntryFilters filters)
        {
            return Copy(filters, new CompositeConditionEx());
        }

        /// <summary>The metadata filters for the editor (their fields are those of the process's repository, which the connection reads).</summary>
        public static CompositeConditionEx MetadataFiltersToConditionEx(MetadataFilters filters, LFConnection connection)
        {
            return Copy(filters, new CompositeConditionEx());
        }

        public static EntryFilters EntryFiltersFromConditionEx(CompositeConditionEx condition)
        {
            return Copy(condition, new EntryFilters());
        }

        public static MetadataFilters MetadataFiltersToConditionEx(CompositeConditionEx condition)
        {
            return Copy(condition, new MetadataFilters());
        }

        private static T Copy<T>(CompositeEntryCondition source, T target) where T : CompositeEntryCondition
        {
            if (source == null)
                return target;
            CheckKnown(source);
            XmlDocument document = new XmlDocument();
            XmlElement holder = document.CreateElement("Conditions");
            document.AppendChild(holder);
            source.SaveXml(holder, null, null);
            target.Conjunction = source.Conjunction;
            target.Negated = source.Negated;
            if (holder.FirstChild is XmlElement)
                target.LoadXml((XmlElement)holder.FirstChild, null);
            return target;
        }

        private static void CheckKnown(CompositeEntryCondition composite)
        {
            foreach (EntryConditionBase condition in composite.EntryConditions)
            {
                if (condition is CompositeEntryCondition)
                    CheckKnown((CompositeEntryCondition)condition);
                else if (condition.ConditionType == EntryConditionType.Unknown)
                    throw new UnknownConditionException(string.Format("The business process's filters hold a condition ({0}) that the editor does not know.", condition.GetType().Name));
            }
        }
    }

    /// <summary>The conditions a business process's entry filters can hold: those on the entry and its user that run as an entry filter.</summary>
    public class BusinessProcessConditionFactory : IConditionExFactory
    {
        public virtual IEnumerable<Type> ConditionTypes
        {
            get
            {
                return EntryConditionFactory.CommonConditionTypes(false).Concat(new[] { typeof(UserNameConditionProxy) }).Distinct()
                    .Where(type => IsOffered(((ConditionEx)Activator.CreateInstance(type)).ConditionType)).ToList();
            }
        }

        protected virtual bool IsOffered(EntryConditionType kind)
        {
            return kind != EntryConditionType.Unknown && kind != EntryConditionType.Tag && kind != EntryConditionType.Field && kind != EntryConditionType.Composite;
        }

        public ConditionEx CreateBlankCondition()
        {
            return this.CreateCondition(this.ConditionTypes.First(), null);
        }

        public CompositeConditionEx CreateCompositeCondition()
        {
            return new CompositeConditionEx();
        }

        public ConditionEx CreateCondition(Type conditionType, ConditionEx blankCondition)
        {
            return EntryConditionFactory.CreateCondition(conditionType, blankCondition, null, false, null);
        }

        public CompositeConditionEx CreateRootCondition()
        {
            return new CompositeConditionEx();
        }
    }

    /// <summary>The conditions a business process's metadata filters can hold: those on the entry's fields and tags.</summary>
    public class BusinessProcessMetadataConditionFactory : BusinessProcessConditionFactory
    {
        protected override bool IsOffered(EntryConditionType kind)
        {
            return kind == EntryConditionType.Tag || kind == EntryConditionType.Field;
        }
    }
}
