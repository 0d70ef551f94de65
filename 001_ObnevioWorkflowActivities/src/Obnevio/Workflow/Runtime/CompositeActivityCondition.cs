using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.BusinessProcess.Filters;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>Which entry a wait condition needs to be told about: the entry itself, its parent folder, or the folder it is in now.</summary>
    public enum FolderConditionHint
    {
        RequiresCurrentFolder,
        RequiresWaitEntryParentFolder,
        RequiresWaitEntry,
        /// <summary>The condition tells which one (<see cref="IDependentFolderCondition"/>).</summary>
        Adaptive
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class FolderConditionAttribute : Attribute
    {
        public FolderConditionAttribute(FolderConditionHint hint)
        {
            Hint = hint;
        }

        public FolderConditionHint Hint { get; private set; }
    }

    public interface IDependentFolderCondition
    {
        FolderConditionHint GetActualHint();
    }

    /// <summary>A condition a task evaluates; the service provider gives its <see cref="ConditionTraceContext"/>.</summary>
    public interface IActivityCondition
    {
        bool Evaluate(object context, IServiceProvider provider);
    }

    public interface ICompositeActivityCondition : IActivityCondition
    {
        IEnumerable<IActivityCondition> Conditions { get; }
    }

    /// <summary>
    /// An activity's condition as its task evaluates it: the entry filters (tokens already resolved) against the
    /// entry read from the repository with the profile; negated when the activity says so.
    /// </summary>
    public class CompositeActivityCondition : ICompositeActivityCondition, IObnevioWaitCondition
    {
        public const string XmlElementName = "CompositeActivityCondition";

        public CompositeConditionEx Condition { get; set; }

        /// <summary>The entry filters that the subscriber keeps waiting on (a wait condition stores the resolved ones).</summary>
        public static implicit operator CompositeConditionEx(CompositeActivityCondition condition)
        {
            return condition == null ? null : condition.Condition;
        }

        public bool IsNegated { get; set; }

        public ObnevioTaskEntry Entry { get; set; }

        public ObnevioTaskProfile Profile { get; set; }

        public object InitialState { get; set; }

        /// <summary>Its entry conditions are the filters of <see cref="Condition"/>, none an activity condition.</summary>
        public IEnumerable<IActivityCondition> Conditions
        {
            get { return new IActivityCondition[0]; }
        }

        public bool Evaluate(object context, IServiceProvider provider)
        {
            ConditionTraceContext trace = (provider != null ? provider.GetService(typeof(ConditionTraceContext)) as ConditionTraceContext : null) ?? new ConditionTraceContext();
            using (LFConnection connection = LFConnection.OpenConnection(Profile.Profile.ToConnectionInfo()))
            using (ILFEntry entry = connection.Repository.GetEntryById(Entry.Id))
                return Evaluate(entry, trace);
        }

        public bool Evaluate(LFConnection connection, object initialState, PropertyBag cache)
        {
            return Evaluate(CacheHelper.GetEntry(cache), CacheHelper.GetTraceContext(cache) ?? new ConditionTraceContext());
        }

        public bool ProcessWaitConditions(LFConnection connection, object initialState, PropertyBag state)
        {
            return false;
        }

        private bool Evaluate(ILFEntry entry, ConditionTraceContext trace)
        {
            EntryFilterData data = EntryConditionData.Describe(entry, new EntryFilterData { EntryFullPath = entry.FullPath });
            return (Condition == null || Condition.Evaluate(data, trace)) != IsNegated;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("IsNegated", XmlConvert.ToString(IsNegated));
            writer.WriteElementString("Condition", ConditionSerializer.SaveCondition(Condition));
            (Profile ?? new ObnevioTaskProfile()).WriteXml(writer, provider);
            (Entry ?? new ObnevioTaskEntry()).WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>Reads the element the reader is on and leaves the reader after it.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            IsNegated = XmlConvert.ToBoolean(reader.GetAttribute("IsNegated") ?? "false");
            reader.ReadStartElement(XmlElementName);
            Condition = ConditionSerializer.CreateCondition(reader.ReadElementContentAsString("Condition", string.Empty));
            reader.MoveToContent();
            Profile = new ObnevioTaskProfile();
            Profile.ReadXml(reader, version, provider);
            reader.MoveToContent();
            Entry = new ObnevioTaskEntry();
            Entry.ReadXml(reader, version, provider);
            reader.MoveToContent();
            reader.ReadEndElement();
        }
    }
}
