namespace Obnevio.Workflow.Activities.Condition.Runtime;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using System;
using System.Xml;

/// <summary>
/// The task options used when a workflow instance waits.
/// </summary>
public class WaitConditionTaskOptions : Obnevio.Workflow.ComponentModel.ITaskOptionsSerialize
{
    /// <summary>
    /// The XML element name.
    /// </summary>
    public const string XmlElementName = "WaitConditionTaskOptions";

    private CompositeActivityCondition waitCondition;
    private ObnevioTaskEntry waitEntry;
    private ObnevioTaskProfile waitProfile;
    private bool performInitialEvaluate;

    /// <summary>
    /// The element name that is returned by this interface.
    /// </summary>
    public String ElementName
    {
        get { return WaitConditionTaskOptions.XmlElementName; }
    }

    /// <summary>
    /// The condition that will cause the task to complete.
    /// </summary>
    public CompositeActivityCondition WaitCondition
    {
        get
        {
            return this.waitCondition;
        }
        set
        {
            this.waitCondition = value;
        }
    }

    /// <summary>
    /// The entry information.
    /// </summary>
    public ObnevioTaskEntry WaitEntry
    {
        get
        {
            return this.waitEntry;
        }
        set
        {
            this.waitEntry = value;
        }
    }

    /// <summary>
    /// The profile information.
    /// </summary>
    public ObnevioTaskProfile WaitProfile
    {
        get
        {
            return this.waitProfile;
        }
        set
        {
            this.waitProfile = value;
        }
    }

    /// <summary>
    /// Does the task evaluate the condition when the task is created.
    /// </summary>
    public bool PerformInitialEvaluation
    {
        get
        {
            return this.performInitialEvaluate;
        }
        set
        {
            this.performInitialEvaluate = value;
        }
    }

    /// <summary>
    /// Executes when the task is serialized.  Writes the data.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
    {
        // Child order here (profile, entry, condition, flag) must match the order ReadXml consumes
        // them, because the reader reads by position and checks no names.
        writer.WriteStartElement(WaitConditionTaskOptions.XmlElementName);

        this.waitProfile.WriteXml(writer, provider);
        this.waitEntry.WriteXml(writer, provider);
        this.waitCondition.WriteXml(writer, provider);
        Obnevio.Serialization.XmlUtility.WriteElementString(writer, "PerformInitialEvaluation", this.performInitialEvaluate);

        writer.WriteEndElement();
    }

    /// <summary>
    /// Executes when the task is de-serialized.
    /// </summary>
    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
        // Initialize de-serialized output objects.
        this.waitProfile = new ObnevioTaskProfile();
        // The three objects are created before the element-name check, so the properties are
        // non-null even when the reader is not on this element and nothing is read.
        this.waitEntry = new ObnevioTaskEntry();
        this.waitCondition = new CompositeActivityCondition();

        // If the reader is on some other element, nothing is consumed and the flag keeps its
        // previous value.
        if (reader.Name == WaitConditionTaskOptions.XmlElementName)
        {
            // Moves past the start tag to the first child, the profile element.
            reader.Read();

            this.waitProfile.ReadXml(reader, null, provider);
            this.waitEntry.ReadXml(reader, null, provider);
            this.waitCondition.ReadXml(reader, null, provider);
            // Reads the next element as the flag whatever its name, so it must directly follow the
            // condition element.
            this.performInitialEvaluate = reader.ReadElementContentAsBoolean();

            // Consumes the closing WaitConditionTaskOptions tag, which leaves the reader on the
            // next sibling for the caller.
            reader.ReadEndElement();
        }
    }
}
