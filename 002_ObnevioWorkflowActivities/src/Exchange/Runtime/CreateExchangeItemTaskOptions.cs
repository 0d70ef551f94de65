using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using System.Drawing.Design;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>
    /// TaskOptions class of CreateExchangeItem Activity.
    /// </summary>
    public class CreateExchangeItemTaskOptions : ITaskOptionsSerialize
    {
        #region constants
        public const string XmlElementName = "CreateExchangeItemTaskOptions";
        public const string XmlElementServerName = "ServerName";

        #endregion

        #region private fields
        private CreateExchangeItemOptions proxyOptions = new CreateExchangeItemOptions();
        private string serverName;
        private WebServiceProperties webService;

        #endregion

        #region public properties

        /// <summary>
        /// Returns the name of the element
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// The CreateExchangeItemOptions of the task.
        /// </summary>
        public CreateExchangeItemOptions ProxyOptions
        {
            get { return this.proxyOptions; }
            set
            {
                proxyOptions = value;
            }
        }

        /// <summary>
        /// The Server for account used to create exchange item.
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        /// <summary>
        /// Web Service information
        /// </summary>
        internal WebServiceProperties WebService
        {
            get { return webService; }
        }

        #endregion

        #region internal functions

        /// <summary>
        /// The web service is kept only in memory; WriteXml does not save it and ReadXml does not
        /// restore it, so it must be set again after loading.
        /// </summary>
        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Writes the xml.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Element order here (server name, then proxy options) is the order ReadXml expects;
            // reordering breaks reading of saved settings.
            writer.WriteElementString(XmlElementServerName, this.ServerName);
            this.ProxyOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the xml.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already sit on this element's start tag; any other element raises an
            // unexpected-element error instead of being skipped.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // ReadElementContentAsString reads the element by position, not by name, so
                // ServerName must be the first child, matching the order WriteXml uses; an empty
                // element yields an empty string.
                this.serverName = reader.ReadElementContentAsString();
                // The nested options are read into the existing instance, so ProxyOptions must not
                // be null here; the field starts with a new instance, but the setter accepts null.
                this.proxyOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        #endregion
    }
}
