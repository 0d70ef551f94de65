using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;
using System;
using System.Xml;
using Newtonsoft.Json;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    /// <summary>
    /// Task Options for the RetrieveFormFields Task
    /// </summary>
    public class RetrieveFormFieldsTaskOptions : ITaskOptionsSerialize
    {
        /// <summary>
        /// Xml element name
        /// </summary>
        public const string XmlElementName = "RetrieveFormFieldsTaskOptions";

        /// <summary>
        /// Xml element for servername
        /// </summary>
        public const string XmlElementServerName = "ServerName";

        /// <summary>
        /// Xml element for Directory
        /// </summary>
        public const string XmlAttributeFileDirectory = "FileDirectory";

        /// <summary>
        /// Creates a new instance of RetrieveFormFieldsTaskOptions.
        /// </summary>
        public RetrieveFormFieldsTaskOptions()
        {

        }
        public String ElementName { get { return XmlElementName; } }

        /// <summary>
        /// Object containing ProxyOptions
        /// </summary>
        public RetrieveFormFieldValueOptions ProxyOptions { get { return proxyOptions; } set { proxyOptions = value; } }

        /// <summary>
        /// String that contains the ServerName
        /// </summary>
        public String ServerName { get { return serverName; } set { serverName = value; } }

        /// <summary>
        /// String that contains the file location of where the result will be saved
        /// </summary>
        public String FileDirectory { get { return fileDirectory; } set { fileDirectory = value; } }

        internal WebServiceProperties WebService { get { return webService; } }

        private WebServiceProperties webService;
        private RetrieveFormFieldValueOptions proxyOptions = new RetrieveFormFieldValueOptions();

        private String serverName;

        private String fileDirectory;
        #region ITaskOptionsSerialize Members
        /// <summary>
        /// Write To Xml
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        /// <param name="provider">Service Provider</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Element layout is the FileDirectory attribute, then ServerName, then the proxy
            // options. ReadXml consumes them in this same order, so reordering here breaks
            // reading.
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeFileDirectory, fileDirectory);
            writer.WriteElementString(XmlElementServerName, this.ServerName);
            proxyOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read From Xml
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="version">Version</param>
        /// <param name="provider">Service Provider</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The attribute has to be read before ReadStartElement moves the reader past the
                // start tag. It is null when the attribute is absent.
                fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
                reader.ReadStartElement(XmlElementName);
                // This assumes ServerName is the first child element. Any element written ahead of
                // it would be read as the server name.
                serverName = reader.ReadElementContentAsString();
                proxyOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
                return;
            }

            // Reached only when the reader is not on this element. Nothing is consumed before the
            // error is raised.
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }
        #endregion
        /// <summary>
        /// WebService is not part of WriteXml or ReadXml, so it has to be set again after options
        /// are read.
        /// </summary>
        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }
    }
}
