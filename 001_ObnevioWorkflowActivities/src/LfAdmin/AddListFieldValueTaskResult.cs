using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    /// <summary>
    /// Provides runtime results of the AddListFieldValue sync task.
    /// </summary>
    [Serializable]
    public class AddListFieldValueTaskResult : ILfSerializable
    {
        public const string XmlElementName = "AddListFieldValueTaskResult";

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The result carries no data; reading only steps over the empty element when the
            // reader is on it.
            if(reader.Name == XmlElementName)
            {
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                // For a non-empty element, ReadEndElement expects the reader on the closing tag after Read.
                if(!isEmpty)
                    reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteEndElement();
        }
    }
}
