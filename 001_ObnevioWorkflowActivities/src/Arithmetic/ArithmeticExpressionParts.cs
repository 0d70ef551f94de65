/*
 * A list of ArithmeticExpressionPart objects that renders as the concatenated text of its parts.
 * It serializes as an ArithmeticParts element with one child per part, and each part reads and
 * writes its own XML.
 */
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// List of ArithmeticExpressionParts
    /// </summary>
    class ArithmeticExpressionParts : List<ArithmeticExpressionPart>, ILfSerializable
    {
        public const string XmlElementSubParts = "ArithmeticParts";

        /// <summary>
        /// Appends each part's text in list order; an empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            foreach (ArithmeticExpressionPart part in this)
            {
                result = result + part.ToString();
            }

            return result;
        }

        /// <summary>
        /// Reads only when the reader is positioned at ArithmeticParts; otherwise nothing is
        /// consumed. An empty element is simply stepped over. The loop relies on each part's
        /// ReadXml moving past its own element, and parts are appended to whatever the list already
        /// holds.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementSubParts))
            {
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(XmlElementSubParts);
                    while (reader.IsStartElement("ArithmeticPart"))
                    {
                        ArithmeticExpressionPart part = new ArithmeticExpressionPart();
                        part.ReadXml(reader, version, provider);
                        this.Add(part);
                    }
                    reader.ReadEndElement();
                }
                else reader.Read();
            }
        }

        /// <summary>
        /// The wrapper element is always written, even for an empty list, and ReadXml accepts that
        /// empty element.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementSubParts);
            foreach (ArithmeticExpressionPart part in this)
            {
                part.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }
    }
}
