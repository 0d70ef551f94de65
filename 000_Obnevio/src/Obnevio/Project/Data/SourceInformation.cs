using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Project.Data
{
    /// <summary>
    /// How to reach a data source: the ADO.NET provider (its invariant name, e.g. Npgsql) and the
    /// connection string. Kept by the server as the data source's XML.
    /// </summary>
    [Serializable]
    public class SourceInformation : ILfSerializable
    {
        public const string XmlElementName = "SourceInformation";

        public string Provider { get; set; }

        public string ConnectionString { get; set; }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Provider", Provider);
            writer.WriteAttributeString("ConnectionString", ConnectionString);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            reader.VerifyElementName(XmlElementName);
            Provider = reader.GetAttribute("Provider");
            ConnectionString = reader.GetAttribute("ConnectionString");
            reader.Skip();
        }
    }
}
