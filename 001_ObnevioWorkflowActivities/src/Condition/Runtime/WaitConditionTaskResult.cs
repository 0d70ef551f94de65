namespace Obnevio.Workflow.Activities.Condition.Runtime;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using System;
using System.Xml;

/// <summary>
/// The task result used when a workflow instance waits.
/// </summary>
[Serializable]
public class WaitConditionTaskResult: ITaskOptionsSerialize
{
    /// <summary>
    /// The XML element name.
    /// </summary>
    public const string XmlElementName = "WaitConditionTaskResult";

    private CompositeActivityCondition actualWaitCondition;
    private bool initiallySatisfied;
    private bool neverBeSatisfied;
    private string neverBeSatisfiedReason;
    private int parentEntryId;
    private bool createReferencedEntryEvent;
    private int referencedEntryId;
    private int entryId;
    private string repository;
    private string traceLog;
    private bool isExplicitFolderCondition;

    /// <summary>
    /// The element name that is returned by this interface.
    /// </summary>
    public String ElementName
    {
        get { return WaitConditionTaskResult.XmlElementName; }
    }

    /// <summary>
    /// The condition that was used. This may not be the same as the condition used by the task options.
    /// Evaluated activities will be replaced with the results of the evaluation. 
    /// </summary>
    public CompositeActivityCondition ActualWaitCondition
    {
        get
        {
            return this.actualWaitCondition;
        }
        set
        {
            this.actualWaitCondition = value;
        }
    }

    /// <summary>
    /// Was the condition satisfied initially, if PerformInitialEvaluation was true
    /// </summary>
    public bool InitiallySatisfied
    {
        get
        {
            return this.initiallySatisfied;
        }
        set
        {
            this.initiallySatisfied = value;
        }
    }

    /// <summary>
    /// Was the condition satisfied initially, if PerformInitialEvaluation was true
    /// </summary>
    public bool InitialSatisfied
    {
        // Alias of InitiallySatisfied that reads and writes the same field, so setting either one
        // changes both.
        get
        {
            return this.initiallySatisfied;
        }
        set
        {
            this.initiallySatisfied = value;
        }
    }

    /// <summary>
    /// Determined that the condition can never be satisfied
    /// </summary>
    public bool NeverBeSatisfied
    {
        get
        {
            return this.neverBeSatisfied;
        }
        set
        {
            this.neverBeSatisfied = value;
        }
    }

    /// <summary>
    /// When the task was determined to not be able to be satisfied, why was it determined that it could not be satisfied.
    /// </summary>
    public string NeverBeSatisfiedReason
    {
        get
        {
            return this.neverBeSatisfiedReason;
        }
        set
        {
            this.neverBeSatisfiedReason = value;
        }
    }

     /// <summary>
    /// Determine whether the folder condition is a explicit or implicit condition 
    /// </summary>
    public bool ExplicitFolderCondition
     {
        get
        {
            return this.isExplicitFolderCondition;
        }
        set
        {
            this.isExplicitFolderCondition = value;
        }
     }

    /// <summary>
    /// In the event the satisfied event was a folder event, the entry id of the parent folder
    /// </summary>
    public int ParentEntryId
    {
        get
        {
            return this.parentEntryId;
        }
        set
        {
            this.parentEntryId = value;
        }
    }

    /// <summary>
    /// In the event the satisfied event was a folder event, the entry id of the child entry who triggered the parent folder event
    /// </summary>
    public int ReferencedEntryId
    {
        get
        {
            return this.referencedEntryId;
        }
        set
        {
            this.referencedEntryId = value;
        }
    }

    /// <summary>
    /// The repository of the entry that satisfied the condition.
    /// </summary>
    public string Repository
    {
        get
        {
            return this.repository;
        }
        set
        {
            this.repository = value;
        }
    }

    /// <summary>
    /// Does the satisfied event create a referenced entry load event.
    /// </summary>
    public bool CreateReferencedEntryEvent
    {
        get
        {
            return this.createReferencedEntryEvent;
        }
        set
        {
            this.createReferencedEntryEvent = value;
        }
    }

    /// <summary>
    /// When the condition is satisfied, what is the entry that satified the condition.
    /// </summary>
    public int EntryId
    {
        get
        {
            return this.entryId;
        }
        set
        {
            this.entryId = value;
        }
    }

    /// <summary>
    /// If logging was specified for the task, messages will be logged in this property.
    /// </summary>
    public string TraceLog
    {
        get
        {
            return this.traceLog;
        }
        set
        {
            this.traceLog = value;
        }
    }

    /// <summary>
    /// Executes when the task is serialized. Writes the data.
    /// </summary>
    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(WaitConditionTaskResult.XmlElementName);

        // ReadXml reads elements strictly in this order, so any reordering or insertion here must
        // be mirrored there.
        this.actualWaitCondition.WriteXml(writer, provider);

        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "InitiallySatisfied", this.initiallySatisfied);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "NeverBeSatisfied", this.neverBeSatisfied);
        // A null string is written as an empty element and is read back as an empty string, not
        // null. This applies to the reason, the repository and the trace log.
        writer.WriteElementString("NeverBeSatisfiedReason", this.neverBeSatisfiedReason);
        writer.WriteElementString("Repository", this.repository);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "EntryId", this.entryId);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "ParentEntryId", this.parentEntryId);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "CreateReferencedEntryEvent", this.createReferencedEntryEvent);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "ReferencedEntryId", this.referencedEntryId);
        writer.WriteElementString("TraceLog", this.traceLog);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "ExplicitFolderCondition", this.isExplicitFolderCondition);

        writer.WriteEndElement();
    }

    /// <summary>
    /// Executes when the task is de-serialized.
    /// </summary>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        // If the reader is not on this element, nothing is read and every field keeps its current
        // value, including a null ActualWaitCondition.
        if (reader.Name == WaitConditionTaskResult.XmlElementName)
        {
            reader.Read();

            this.actualWaitCondition = new CompositeActivityCondition();
            this.actualWaitCondition.ReadXml(reader, null, provider);
            // From here on, each value is taken by position, not by element name.
            this.initiallySatisfied = reader.ReadElementContentAsBoolean();
            this.neverBeSatisfied = reader.ReadElementContentAsBoolean();
            this.neverBeSatisfiedReason = reader.ReadElementContentAsString();
            this.repository = reader.ReadElementContentAsString();
            this.entryId = reader.ReadElementContentAsInt();
            this.parentEntryId = reader.ReadElementContentAsInt();
            this.createReferencedEntryEvent = reader.ReadElementContentAsBoolean();
            this.referencedEntryId = reader.ReadElementContentAsInt();
            this.traceLog = reader.ReadElementContentAsString();
            // ExplicitFolderCondition is optional so that XML without it still loads. In that case
            // the field keeps its current value, which is false on a new instance.
            if (reader.Name == "ExplicitFolderCondition")
            {
                this.isExplicitFolderCondition = Obnevio.Serialization.XmlUtility.ReadElementContentAsBoolean(reader, false);
            }

            // Consumes the closing WaitConditionTaskResult tag.
            reader.ReadEndElement();
        }
    }
} 
