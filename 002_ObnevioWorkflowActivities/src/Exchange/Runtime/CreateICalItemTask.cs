/*
 * Holds the serializable data for creating iCalendar items and updating Exchange items. A result
 * type carries the file bookmark that was produced. A create-options type carries a file
 * directory, proxy options and an attachment list, and an update-options type carries proxy
 * options and an item reference. Each type writes one wrapper element and reads it back, and
 * ReadXml must consume the child content in exactly the order that WriteXml emits it. The update
 * options also hold web-service properties that are set at runtime and never written to XML.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>
    /// Wraps the file bookmark produced by the create task, so it can be cloned and round-tripped
    /// through XML.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class CreateICalItemTaskResult : ILfSerializable, ICloneable
    {
        // Fields
        private FileBookmark fileBookmark = new FileBookmark();
        /// <summary>
        /// The same name is used when writing and when checking the reader's position, so renaming
        /// it breaks reading of previously written XML.
        /// </summary>
        public const string XmlElementName = "CreateICalendarTaskResult";

        // Methods
        public CreateICalItemTaskResult() { }
        /// <summary>
        /// Stores the given reference as it is, so a null argument replaces the default empty
        /// bookmark.
        /// </summary>
        public CreateICalItemTaskResult(FileBookmark fileBookmark)
        {
            this.fileBookmark = fileBookmark;
        }

        // Properties
        public FileBookmark FileBookmark
        {
            get
            {
                return fileBookmark;
            }
            set
            {
                fileBookmark = value;
            }
        }

        // ICloneable members
        public CreateICalItemTaskResult Clone()
        {
            // Shallow copy member data
            CreateICalItemTaskResult clone = (CreateICalItemTaskResult)this.MemberwiseClone();

            // Deep copy member data
            if (this.fileBookmark != null)
            {
                // Gives the clone its own bookmark through FileBookmark.Clone, instead of sharing
                // the reference that MemberwiseClone copied.
                clone.fileBookmark = fileBookmark.Clone();
            }

            return clone;
        }

        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so both paths produce the
        /// same copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        // ILfSerializable members
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be positioned on this element. Anything else is reported as
            // an unexpected element and nothing is read.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                ((WorkflowFileData)this.fileBookmark).ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName);
            }
        }

        /// <summary>
        /// The bookmark is written through its WorkflowFileData view inside the wrapper, and
        /// ReadXml reads it back the same way.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            ((WorkflowFileData)this.fileBookmark).WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    /// <summary>
    /// These options are serialized with the directory as an attribute, followed by the proxy
    /// options and the attachment list as child content.
    /// </summary>
    public class CreateICalItemTaskOptions : ITaskOptionsSerialize
    {
        // Fields
        private CreateExchangeItemOptions proxyOptions = new CreateExchangeItemOptions();
        private string fileDirectory;
        /// <summary>
        /// Starts empty. ReadXml replaces the whole list with the one it reads, rather than adding
        /// to it.
        /// </summary>
        private List<FileBookmark> attachmentList = new List<FileBookmark>();

        public const string XmlElementName = "CreateICalItemTaskOptions";
        public const string XmlAttributeFileDirectory = "FileDirectory";
        public const string XmlElementAttachmentList = "AttachmentList";

        // Properties        
        public List<FileBookmark> AttachmentList
        {
            get
            {
                return attachmentList;
            }
            set
            {
                attachmentList = value;
            }
        }

        // ITaskOptionsSerialize Members
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        public CreateExchangeItemOptions ProxyOptions
        {
            get
            {
                return proxyOptions;
            }
            set
            {
                proxyOptions = value;
            }
        }

        public string FileDirectory
        {
            get
            {
                return fileDirectory;
            }
            set
            {
                fileDirectory = value;
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The attribute has to be written before any child content, because XmlWriter does not
            // accept attributes once child nodes have been started.
            writer.WriteAttributeString(XmlAttributeFileDirectory, fileDirectory);

            this.proxyOptions.WriteXml(writer, provider);

            XmlUtility.WriteList(writer, attachmentList, XmlElementAttachmentList, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The attribute is read before ReadStartElement, because that call moves the
                // reader past the start tag and its attributes.
                fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
                reader.ReadStartElement(XmlElementName);
                this.proxyOptions.ReadXml(reader, version, provider);

                // The attachment list is read last, matching its position in WriteXml, with
                // throwException passed as false.
                attachmentList = XmlUtility.ReadList<FileBookmark>(reader, XmlElementAttachmentList, version, provider, false /* throwException */);

                reader.ReadEndElement();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName);
            }
        }
    }

    /// <summary>
    /// Options for updating an existing Exchange item. Only the proxy options and the item
    /// reference are serialized.
    /// </summary>
    public class UpdateExchangeItemTaskOptions : ITaskOptionsSerialize
    {   
        // Fields
        private CreateExchangeItemOptions proxyOptions = new CreateExchangeItemOptions();
        private ExchangeItemReference exchangeItemReference = new ExchangeItemReference();
        /// <summary>
        /// Not part of the XML. It is only filled through SetWebService, so it stays null after
        /// ReadXml until that method is called.
        /// </summary>
        private WebServiceProperties webService;

        public const string XmlElementName = "UpdateExchangeItemTaskOptions";

        // ITaskOptionsSerialize Members
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        public CreateExchangeItemOptions ProxyOptions
        {
            get
            {
                return proxyOptions;
            }
            set
            {
                proxyOptions = value;
            }
        }

        public ExchangeItemReference ExchangeItemReference
        {
            get
            {
                return exchangeItemReference;
            }
            set
            {
                exchangeItemReference = value;
            }
        }

        internal WebServiceProperties WebService
        {
            get
            {
                return webService;
            }
        }

        /// <summary>
        /// The proxy options are written before the item reference, and ReadXml reads them back in
        /// that same order.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            this.proxyOptions.WriteXml(writer, provider);
            this.exchangeItemReference.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                this.proxyOptions.ReadXml(reader, version, provider);
                this.exchangeItemReference.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                reader.ThrowUnexpectedElementError(XmlElementName);
            }
        }

        /// <summary>
        /// This is the only way to set the web service, since the property above has a getter only.
        /// </summary>
        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }
    }
}
