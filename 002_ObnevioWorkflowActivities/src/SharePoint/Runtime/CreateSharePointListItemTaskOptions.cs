using System;

using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
	/// <summary>
	/// The object passed to the execution engine when the <see cref="Obnevio.Workflow.Activities.SharePoint.CreateSharePointListItemActivity"/> executes.
	/// </summary>
	public class CreateSharePointListItemTaskOptions: ITaskOptionsSerialize
	{
		/// <summary>
		/// The name of the XML element when serialized to XML.
		/// </summary>
		public const string XmlElementName = "CreateSharePointListItemTaskOptions";
        /// <summary>
        /// The XML element name of <see cref="ServerName"/>.
        /// </summary>
        public const string XmlElementServerName = "ServerName";


        /// <summary>
        /// Gets the element name in serialization.
        /// </summary>
        /// <value>The name of the element.</value>
		public string ElementName
		{
			get { return XmlElementName; }
		}

        /// <summary>
        /// Starts as an empty options object so ReadXml can fill it in place without a null check.
        /// </summary>
        private CreateSharePointListItemOptions proxyOptions = new CreateSharePointListItemOptions();
		/// <summary>
		/// The options for creating the SharePoint list item.
		/// </summary>
        public CreateSharePointListItemOptions ProxyOptions
		{
			get { return proxyOptions; }
			set { proxyOptions = value; }
		}

		private string serverName;
		/// <summary>
		/// The Workflow external object name of the selected SharePoint server.
		/// </summary>
		public string ServerName
		{
			get { return serverName; }
			set { serverName = value; }
		}

		private ComponentModel.Objects.WebServiceProperties webService;
		/// <summary>
		/// The web service is not serialized; it only exists when set by the activity just before
		/// the task is handed to the task service.
		/// </summary>
		internal ComponentModel.Objects.WebServiceProperties WebService
		{
			get { return webService; }
		}

		/// <summary>
		/// Deserializes the task options from a XmlReader.
		/// </summary>
		/// <param name="reader">The XmlReader object.</param>
		/// <param name="version">The component version.</param>
		/// <param name="provider">Service object.</param>
		public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
		{
			// The element order read here must match WriteXml: server name first, then the proxy
			// options, then the closing tag. Any other element name at the reader's position
			// raises an error rather than being skipped.
			if (reader.Name == XmlElementName)
			{
				reader.ReadStartElement(XmlElementName);
				// The server name element is read by position, not by name, so the element name
				// written in WriteXml is never checked on the way back in.
				serverName = reader.ReadElementContentAsString(); //Server
                proxyOptions.ReadXml(reader, version, provider); // CreateSharePointListItemOptions
				reader.ReadEndElement(); // CreateSharePointListItemTaskOptions

				return;
			}
			XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
		}

		/// <summary>
		/// Serializes the activity to an XmlWriter.
		/// </summary>
		/// <param name="writer">The XmlWriter object.</param>
		/// <param name="provider">Service object.</param>
		public void WriteXml(XmlWriter writer, IServiceProvider provider)
		{
			writer.WriteStartElement(XmlElementName); // CreateSharePointListItemTaskOptions
			writer.WriteElementString(XmlElementServerName, ServerName); // ServerName
            proxyOptions.WriteXml(writer, provider); // CreateSharePointListItemOptions
			writer.WriteEndElement(); // CreateSharePointListItemTaskOptions
		}

		internal void SetWebService(ComponentModel.Objects.WebServiceProperties webService)
		{
			this.webService = webService;
		}
	}
}
