using System;
using System.Collections.Generic;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// Data model that contains the results of reading an xml document and parsing it into variable values
    /// </summary>
    [Serializable]
    public sealed class ReadXmlTaskResult : TaskResult, Obnevio.Serialization.ILfSerializable
    {
        /// <summary>
        /// Holds one XmlParsingResults per parsing option, in the same order as
        /// ReadXmlOptions.ParsingOptionsList.
        /// </summary>
        private List<XmlParsingResults> parsingResults = new List<XmlParsingResults>();

        /// <summary>
        /// Element name to use when this class is serialized into xml
        /// </summary>
		public const string XmlElementName = "ReadXmlTaskResult";

        /// <summary>
        /// The values extracted from the xml document for each <see cref="XmlParsingOptions"/>
        /// in the <see cref="ReadXmlOptions.ParsingOptionsList"/>.
        /// </summary>
        public List<XmlParsingResults> ParsingResults
        {
            get { return parsingResults; }
            set { parsingResults = value; }
        }


        //
        //  Serialization.ILfSerializable
        //
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Earlier results are dropped before reading, so an empty element leaves this result
            // with no entries.
            this.parsingResults = new List<XmlParsingResults>();

            if (reader.Name == XmlElementName)
            {
                if (reader.IsEmptyElement)
                {
                    // For an empty element, a single Read moves past the whole element; no end tag
                    // follows.
                    reader.Read(); // ReadXmlTaskResults
                    return;
                }

                reader.Read();// ReadXmlTaskResults
                // Reads ParsingResults children until another element or the end tag is reached;
                // each nested ReadXml must leave the reader after its own element for this loop to
                // go on.
                while (reader.Name == "ParsingResults")
                {
                    XmlParsingResults xpr = new Xml.XmlParsingResults();
                    xpr.ReadXml(reader, version, provider);
                    this.parsingResults.Add(xpr);
                }
                reader.ReadEndElement();    // ReadXmlTaskResults
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            foreach (XmlParsingResults parsingResults in this.parsingResults)
            {
                parsingResults.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }
    }
}
