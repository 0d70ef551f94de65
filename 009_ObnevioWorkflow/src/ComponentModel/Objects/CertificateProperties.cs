using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// A certificate the workflow server knows by name (its external object of type
    /// X509Certificate): the thumbprint of the certificate in the server's "Workflow Store", as the
    /// element &lt;Certificate&gt;&lt;Thumbprint/&gt;&lt;/Certificate&gt;.
    /// </summary>
    [Serializable]
    public class CertificateProperties : ILfSerializable
    {
        public string Thumbprint { get; set; }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement("Certificate");
            this.Thumbprint = reader.ReadElementContentAsStringWithCheck("Thumbprint", null);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("Certificate");
            writer.WriteElementString("Thumbprint", this.Thumbprint);
            writer.WriteEndElement();
        }
    }
}
