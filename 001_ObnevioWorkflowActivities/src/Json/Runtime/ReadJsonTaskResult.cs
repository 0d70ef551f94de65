/*
 * Holds one JsonParsingResults per parsing option and serializes them as children of a
 * ReadJsonTaskResult element. ReadXml rebuilds the list from scratch, reading consecutive
 * ParsingResults elements, and moves the reader past the element. WriteXml emits the results in
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    /// <summary>
    /// Contains the result of a ReadJsonTask after execution.
    /// </summary>
    [Serializable]
    public sealed class ReadJsonTaskResult : TaskResult, ILfSerializable
    {
        public const string JsonElementName = "ReadJsonTaskResult";

        private List<JsonParsingResults> parsingResults = new List<JsonParsingResults>();

        /// <summary>
        /// Gets or sets parsing json results.
        /// </summary>
        /// <value>The parsing results.</value>
        public List<JsonParsingResults> ParsingResults
        {
            get { return parsingResults; }
            set { parsingResults = value; }
        }

        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // The list is reset first, so a mismatched element name leaves an empty list and the
            // reader where it was.
            this.parsingResults = new List<JsonParsingResults>();
            if (reader.Name == JsonElementName)
            {
                if (reader.IsEmptyElement)
                {
                    // An empty element has no end tag, so a single Read moves past it.
                    reader.Read();                    
                }
                else
                {
                    reader.Read();
                    // The loop ends only when each JsonParsingResults.ReadXml advances the reader.
                    // It stops at the first node not named ParsingResults, which is expected to be
                    // the end tag consumed below.
                    while (reader.Name == "ParsingResults")
                    {
                        JsonParsingResults newResult = new JsonParsingResults();
                        newResult.ReadXml(reader, version, provider);
                        parsingResults.Add(newResult);
                    }
                    reader.ReadEndElement();
                }
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(JsonElementName);
            // ReadXml reads back only children named ParsingResults, in this same order.
            foreach(JsonParsingResults parsingResult in parsingResults)
            {
                parsingResult.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }
    }
}
