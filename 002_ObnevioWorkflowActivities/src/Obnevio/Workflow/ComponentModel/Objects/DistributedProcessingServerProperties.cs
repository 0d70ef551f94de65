using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// A distributed-processing server as the workflow server keeps it under its name (its external object of
    /// type DistributedProcessingServer): where it listens, read from and written to its DPSServer element.
    /// </summary>
    [Serializable]
    public class DistributedProcessingServerProperties : ILfSerializable
    {
        public const string XmlElementName = "DPSServer";

        public string Name { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("Host", Host);
            XmlUtility.WriteAttributeString(writer, "Port", Port);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            Name = reader.GetAttribute("Name");
            Host = reader.GetAttribute("Host");
            Port = XmlUtility.GetAttributeAsInt32(reader, "Port", 0);
            reader.Skip();
        }
    }
}
