using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow;
using System;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>Contains all the data that will get passed to the process level in order to set up automatic replies on the Exchange server.</summary>
    public class CreateAutoReplyTaskOptions : ITaskOptionsSerialize
    {
        /// <summary>
        /// The field starts non-null. The getter still guards against a later null assignment by
        /// returning a fresh empty instance, which it does not store.
        /// </summary>
        CreateAutoReplyOptions proxyOptions = new CreateAutoReplyOptions();
        const string XmlElementName = "CreateExchangeItemTaskOptions";
        const string XmlElementServerName = "ServerName";
        private string serverName;
        private WebServiceProperties webService;

        /// <see cref="ITaskOptionsSerialize.ElementName"/>
        public string ElementName { get { return XmlElementName; } }

        /// <see cref="ITaskOptionsSerialize.ReadXml">
        /// <param name="reader">The XMl reader to read from.</param>
        /// <param name="version">The Workflow version that serialized the token.</param>
        /// </see>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Ensure that we are reading the right element
            if (reader.Name != XmlElementName)
                reader.ThrowUnexpectedElementError(XmlElementName);

            // The read order must mirror WriteXml: the server name element, then the options
            // element, then the closing tag.
            reader.ReadStartElement(XmlElementName);
            // This reads the content of the next element whatever its name, so position matters
            // here, not the element name.
            ServerName = reader.ReadElementContentAsString();
            ProxyOptions.ReadXml(reader, version, provider);
            reader.ReadEndElement();
        }

        /// <see cref="ILfSerializable.WriteXml">
        /// <param name="writer">The XML writer to serialize the options into.</param>
        /// </see>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString(XmlElementServerName, ServerName);
            // ProxyOptions writes its own element, nested inside this one.
            ProxyOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>Gets or set the automatic reply data.</summary>
        public CreateAutoReplyOptions ProxyOptions { get { return proxyOptions ?? new CreateAutoReplyOptions(); } set { proxyOptions = value; } }

        /// <summary>The name of the Web Service external object in the workflow tree view.</summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        /// <summary>
        /// WriteXml never writes the web service, so after ReadXml this property is null unless
        /// SetWebService is called again.
        /// </summary>
        internal WebServiceProperties WebService { get { return webService; } }

        internal void SetWebService(WebServiceProperties webServ)
        {
            webService = webServ;
        }
    }
}
