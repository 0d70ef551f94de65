/*
 * An empty result marker for the delete task that carries no data. WriteXml writes only an empty
 * DeleteSignaturesTaskResult element, and ReadXml accepts either the self-closing form or an
 * element with a separate end tag.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    [Serializable]
    public class DeleteSignaturesTaskResult : ITaskOptionsSerialize, ICloneable
    {
        public const string XmlElementName = "DeleteSignaturesTaskResult";

        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteEndElement();
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // This must be captured before ReadStartElement, which moves past the start tag;
                // an empty element has no end tag, so calling ReadEndElement on one would fail.
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement(XmlElementName);
                if (!isEmpty)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public DeleteSignaturesTaskResult Clone()
        {
            // The class has no fields, so a memberwise copy is already complete.
            return (DeleteSignaturesTaskResult)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
