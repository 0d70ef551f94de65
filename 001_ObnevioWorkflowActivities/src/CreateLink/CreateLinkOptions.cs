using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.CreateLink
{
    [Serializable()]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class CreateLinkOptions : ILfSerializable
    {
        /// <summary>
        /// The name of the Options element.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// Replaced wholesale by the constructor overload or the setter, so it can become null;
        /// ReadXml, WriteXml and Clone then fail.
        /// </summary>
        private CreateLinkInformation createLinkInfo=new CreateLinkInformation();

        /// <summary>
        /// Constructs a new instance of <see cref="CreateLinkOptions"/>.
        /// </summary>
        public CreateLinkOptions()
        {

        }

        /// <summary>
        /// Constructs a new instance of <see cref="CreateLinkOptions"/>.
        /// </summary>
        public CreateLinkOptions(CreateLinkInformation createLinkInfo)
        {
            this.createLinkInfo = createLinkInfo;
        }

        /// <summary>
        /// The create link information.
        /// </summary>
        public CreateLinkInformation CreateLinkInfo
        {
            get { return createLinkInfo; }
            set { createLinkInfo = value; }
        }

        /// <summary>
        /// Does nothing unless the reader is on an Options element. Read steps into the content so
        /// the nested Link element is read next; the Options end tag is then consumed.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                createLinkInfo.ReadXml(reader,version,provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            createLinkInfo.WriteXml(writer,provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a copy of this instance of the <see cref="Obnevio.Workflow.Activities.CreateLink.CreateLinkOptions"/> class.
        /// </summary>
        public CreateLinkOptions Clone()
        {
            CreateLinkOptions options = new CreateLinkOptions();
            // Deep copy, so edits to the copy's link never reach this instance.
            options.CreateLinkInfo = this.createLinkInfo.Clone();
            return options;
        }

    }
}
