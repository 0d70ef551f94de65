using Obnevio.Serialization;
using System;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
    /// <summary>
    /// Runtime settings for the delete step: the designer options, the target item reference and
    /// the server to delete from.
    /// </summary>
    public class DeleteSharePointListItemTaskOptions : ITaskOptionsSerialize
    {
        /// <summary>
        /// The name of the XML element.
        /// </summary>
        public const String XmlElementName = "DeleteSharePointListItemTaskOptions";

        private DeleteSharePointListItemOptions proxyOptions = new DeleteSharePointListItemOptions();
        private SharePointListItemReference listItemReference = new SharePointListItemReference();

        /// <summary>
        /// Not serialized. It stays null until SetWebService is called, so runtime code must set it
        /// before use.
        /// </summary>
        private WebServiceProperties webService;

        #region ITaskOptionsSerialize Members

        public string ElementName
        {
            get { return DeleteSharePointListItemTaskOptions.XmlElementName; }
        }

        #endregion ITaskOptionsSerialize Members

        /// <summary>
        /// Gets or sets the proxy options.
        /// </summary>
        public DeleteSharePointListItemOptions ProxyOptions
        {
            get { return this.proxyOptions; }
            set { this.proxyOptions = value; }
        }

        /// <summary>
        /// Gets or sets a reference to the list item to be deleted.
        /// </summary>
        public SharePointListItemReference ListItem
        {
            get { return this.listItemReference; }
            set { this.listItemReference = value; }
        }

        /// <summary>
        /// Gets the web service reference that holds the information related to the server to delete from.
        /// </summary>
        internal WebServiceProperties WebService
        {
            get { return webService; }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The child order is proxy options, then the list item reference. ReadXml depends on
            // that exact order.
            writer.WriteStartElement(DeleteSharePointListItemTaskOptions.XmlElementName);

            this.proxyOptions.WriteXml(writer, provider);
            this.listItemReference.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == DeleteSharePointListItemTaskOptions.XmlElementName)
            {
                // Steps inside the wrapper element so that each child reader starts on its own
                // element.
                reader.ReadStartElement(DeleteSharePointListItemTaskOptions.XmlElementName);

                this.proxyOptions.ReadXml(reader, version, provider);
                this.listItemReference.ReadXml(reader, version, provider);
                
                // Expects the closing tag right after the list item reference, so extra children
                // would throw here.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, DeleteSharePointListItemTaskOptions.XmlElementName);
            }
        }

        /// <summary>
        /// Sets the web service.
        /// </summary>
        /// <param name="webService">The web service.</param>
        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }
    }
}
