/*
 * Holds the page boundaries reported by the text-retrieval task and round-trips them through XML.
 * The result is one element that wraps a child element per page. Each child carries Start and End
 * attributes as 64-bit positions. ReadXml on the result creates each page and hands the reader to
 * it, so the page reader must leave the reader on the next sibling or on the closing tag.
 */
using System;
using System.Collections.Generic;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.RetrieveText
{
    /// <summary>
    /// Task result for the RetrieveText task. Contains a list of RetrievePages which contain the track position for the page
    /// </summary>
    [Serializable]
    public class RetrieveTextTaskResult : ILfSerializable
    {
        public const string XmlElementName = "RetrieveTextTaskResult";

        /// <summary>
        /// ReadXml appends to this list without clearing it, so reading twice into one instance
        /// keeps the earlier pages.
        /// </summary>
        private List<RetrieveTextTaskResultPage> pages = new List<RetrieveTextTaskResultPage>();

        /// <summary>
        /// Gets the list of pages tracked by this RetrieveTextTaskResult
        /// </summary>
        public List<RetrieveTextTaskResultPage> Pages
        {
            get { return pages; }
        }

        #region Serialization Functions

        #region ILFSerialization Members

        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Captured before ReadStartElement, because after that call the reader no longer
                // sits on the start tag.
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement(XmlElementName);
                if (!isEmpty)
                {
                    // A do-while, so a non-empty element is read as holding at least one page. The
                    // loop ends when the reader reaches a node named like the result element, its
                    // closing tag. Any other child reaches the page's ReadXml and raises its
                    // unexpected-element error.
                    do
                    {
                        RetrieveTextTaskResultPage page = new RetrieveTextTaskResultPage();
                        page.ReadXml(reader, version, provider);
                        pages.Add(page);

                    } while (reader.Name != XmlElementName);
                }
                reader.ReadEndElement();
            }
            else
            {
                // The reader must sit on a result element; any other name raises the
                // unexpected-element error.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            foreach (RetrieveTextTaskResultPage page in pages)
            {
                page.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        #endregion

        #endregion
    }
    /// <summary>
    /// A RetrieveTextTaskResultPage represents the information tracked by the RetrieveText task: the track
    /// positions of the start and end of a page.
    /// </summary>
    [Serializable]
    public sealed class RetrieveTextTaskResultPage : ILfSerializable
    {
        public const string XmlElementName = "RetrieveTextTaskResultPage";
        public const string XmlAttributeStart = "Start";
        public const string XmlAttributeEnd = "End";

        /// <summary>
        /// Position of the page's start; set to -1 when the Start attribute is absent on read.
        /// </summary>
        public long StartPosition { get; set; }
        /// <summary>
        /// Position of the page's end; -1 when the End attribute is absent.
        /// </summary>
        public long EndPosition { get; set; }

        #region Serialization Functions

        #region ILFSerialization Members

        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.StartPosition = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeStart, -1);
                this.EndPosition = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeEnd, -1);
                // A page element carries only attributes and is consumed as an empty element.
                XmlUtility.ReadEmptyElement(reader, null);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Both positions are written as attributes of an otherwise empty element, the shape
            // ReadXml expects.
            XmlUtility.WriteAttributeString(writer, XmlAttributeStart, StartPosition);
            XmlUtility.WriteAttributeString(writer, XmlAttributeEnd, EndPosition);
            writer.WriteEndElement();
        }

        #endregion

        #endregion
    }
}
