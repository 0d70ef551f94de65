/*
 * Represents a task result that carries no data: WriteXml emits an empty
 * StartFormsProcessTaskResults element, and ReadXml accepts only that element name and consumes it
 * through XmlUtility.ReadEmptyElement.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    [Serializable]
    public class StartFormsProcessTaskResults : ILfSerializable
    {
        public const string XmlElementName = "StartFormsProcessTaskResults";

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                XmlUtility.ReadEmptyElement(reader, XmlElementName);
                return;
            }

            // Any other element name falls through to the unexpected-element helper.
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteEndElement();
        }
    }
}
