/*
 * The result of the get-signatures task, carrying only the path of the listing file that the
 * module writes. The path is stored as a FileName attribute on an otherwise empty
 * GetDocumentSignatureTaskResult element, and ReadXml reads it back the same way.
 */
using System;
using Obnevio.Workflow.Activities.Signatures.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    [Serializable]
    public class GetDocumentSignatureTaskResult : ITaskOptionsSerialize
    {
        public const string XmlElementName = "GetDocumentSignatureTaskResult";
        public const string XmlAttributeFileName = "FileName";

        private string fileName;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }


        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The attribute must be read before ReadEmptyElement moves past the element. A
                // missing attribute leaves fileName null.
                fileName = reader.GetAttribute(XmlAttributeFileName);
                XmlUtility.ReadEmptyElement(reader, null);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The path goes into an attribute rather than child text, matching ReadXml, which
            // expects an empty element.
            writer.WriteAttributeString(XmlAttributeFileName, fileName);
            writer.WriteEndElement();
        }
    }
}
