using System;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    /// <summary>
    /// This is the option of the ReadJsonTask.  
    /// It stores the parameters necessary for the tasks to run successfully.
    /// </summary>
    public sealed class ReadJsonTaskOptions : ITaskOptionsSerialize, IJsonTaskOptions
    {
        /// <summary>
        /// Name of the wrapping element; ReadXml rejects any other element.
        /// </summary>
        public const string XmlElementName = "ReadJsonTaskOptions";

        private ReadJsonOptions readJsonOptions = new ReadJsonOptions();

        #region IEntryTaskOptions Members

        /// <summary>
        /// Gets or sets read json options.
        /// </summary>
        /// <value>The read JSON options.</value>
        public ReadJsonOptions ReadJsonOptions
        {
            get { return readJsonOptions; }
            set { readJsonOptions = value; }
        }

        /// <summary>
        /// Gets the JSON action type.
        /// </summary>
        public JsonActionType JsonAction
        {
            // This options type always stands for the read action.
            get { return JsonActionType.ReadJson; }
        }

        /// <summary>
        /// Gets the XML element name that this object serializes into.
        /// </summary>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        /// <summary>
        /// Writes activity options to xml.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            ReadJsonOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads activity options from the Xml.
        /// </summary>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps into the wrapper element, reads the inner options, then consumes the
                // matching end tag. Reading leaves the reader just past this element.
                reader.Read();
                // A null version is passed to the inner reader, not the version supplied by the
                // caller.
                ReadJsonOptions.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }
        #endregion
    }
}
