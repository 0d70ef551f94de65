/*
 * Holds what a delete-item task saves and reloads as XML, and the result a create or update task
 * hands back. Both types write one wrapper element around their parts and read it back in the same
 * order, so WriteXml and ReadXml must change together. The web service is kept only in memory, set
 * through SetWebService.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>
    /// Saved options for deleting a mail-server item: its reference and the delete options. The web
    /// service settings are set at run time and are never written.
    /// </summary>
    public class DeleteExchangeItemTaskOptions : ITaskOptionsSerialize
    {
        public const string XmlElementName = "DeleteExchangeItemTaskOptions";

        /// <summary>
        /// Neither WriteXml nor ReadXml touches this field, so an instance filled by ReadXml has no
        /// web service until SetWebService is called.
        /// </summary>
        private WebServiceProperties webService;

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public ExchangeItemReference ExchangeItemReference { get; set; } = new ExchangeItemReference();

        public DeleteExchangeItemOptions ProxyOptions { get; set; } = new DeleteExchangeItemOptions();

        internal WebServiceProperties WebService
        {
            get { return webService; }
        }

        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // ProxyOptions is written before ExchangeItemReference and ReadXml reads them in that
            // order; swapping either side breaks reading saved options.
            writer.WriteStartElement(XmlElementName);
            ProxyOptions.WriteXml(writer, provider);
            ExchangeItemReference.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The name is checked before ReadStartElement, so a wrong element is reported through
            // ThrowUnexpectedElementError before anything is consumed.
            if (reader.Name != XmlElementName)
                reader.ThrowUnexpectedElementError(XmlElementName);
            reader.ReadStartElement(XmlElementName);
            ProxyOptions.ReadXml(reader, version, provider);
            ExchangeItemReference.ReadXml(reader, version, provider);
            reader.ReadEndElement();
        }
    }

    /// <summary>The result of creating or updating a mail-server item: the reference to the item.</summary>
    [Serializable]
    public class CreateExchangeItemTaskResult : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "CreateExchangeItemTaskResult";

        public ExchangeItemReference Reference { get; set; } = new ExchangeItemReference();

        public CreateExchangeItemTaskResult Clone()
        {
            // The new result gets Reference.Clone() rather than this result's own reference
            // object.
            return new CreateExchangeItemTaskResult { Reference = Reference.Clone() };
        }

        object ICloneable.Clone()
        {
            // ICloneable callers get the same result as the typed Clone.
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                reader.ThrowUnexpectedElementError(XmlElementName);
            // Reading mirrors WriteXml: the wrapper element, then the reference, then the end
            // element.
            reader.ReadStartElement(XmlElementName);
            Reference.ReadXml(reader, version, provider);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Reference.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
