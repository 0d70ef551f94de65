/*
 * Options object for EventSequenceActivity that currently carries no settings. Clone returns a
 * memberwise copy. In XML it is a single empty Options element: ReadXml consumes that element only
 * when the reader is positioned on it and otherwise leaves the reader alone, and WriteXml always
 * writes it.
 */
using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Escalation
{
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public sealed class EventSequenceOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Options";

        public EventSequenceOptions()
        {
        }

        public EventSequenceOptions Clone()
        {
            return (EventSequenceOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(
            XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == EventSequenceOptions.XmlElementName)
            {
                XmlUtility.ReadEmptyElement(reader, null);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(EventSequenceOptions.XmlElementName);
            writer.WriteEndElement();
        }


    } // class EventSequenceOptions
}
