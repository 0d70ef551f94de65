/*
 * Holds which Find Entry messages to log as one flags value, which by default logs both a found
 * entry and an entry that was not found. It serializes as a PerformanceOptions element with no
 * content, with the flags in its Messages attribute.
 */
namespace Obnevio.Workflow.Activities.FindEntry;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using System;
using System.Xml;

/// <summary>
/// Contains performance options for the Find Entry activity.
/// </summary>
[Serializable]
[PrimitiveSerializable]
public class FindEntryPerformanceOptions : ICloneable, IEquatable<FindEntryPerformanceOptions>, ILfSerializable
{
    public const string XmlElementName = "PerformanceOptions";

    public const string XmlAttributeMessages = "Messages";

    private FindEntryMessagesToLog messagesToLog = FindEntryMessagesToLog.LogEntryNotFound | FindEntryMessagesToLog.LogFoundEntry;

    public FindEntryPerformanceOptions()
    {
    }

    public FindEntryMessagesToLog MessagesToLog
    {
        get
        {
            return this.messagesToLog;
        }
        set
        {
            this.messagesToLog = value!;
        }
    }

    public void ReadXml(XmlReader reader, Version? version, IServiceProvider provider)
    {
        if (reader.Name == XmlElementName)
        {
            // The attribute is read first, before ReadEmptyElement consumes the element and moves
            // past it.
            this.messagesToLog = reader.GetAttributeAsEnum<FindEntryMessagesToLog>(XmlAttributeMessages);
            reader.ReadEmptyElement();
        }
        else
        {
            reader.ThrowUnexpectedElementError(XmlElementName);
        }
    }

    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
        writer.WriteStartElement(XmlElementName);
        writer.WriteAttributeString(XmlAttributeMessages, this.messagesToLog);
        writer.WriteEndElement();
    }

    public FindEntryPerformanceOptions Clone()
    {
        // A memberwise copy is complete because the only state is the enum value.
        return (FindEntryPerformanceOptions)this.MemberwiseClone();
    }

    object ICloneable.Clone()
    {
        return this.Clone();
    }

    public bool Equals(FindEntryPerformanceOptions other)
    {
        // Compares the whole flags value, so options that differ in any one flag are not equal.
        return (this.messagesToLog == other.messagesToLog);
    }
}
