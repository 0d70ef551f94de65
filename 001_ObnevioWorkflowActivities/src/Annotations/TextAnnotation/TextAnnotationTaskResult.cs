/*
 * Outcome of a text annotation task, as filled in by TextAnnotationTaskModule: whether any pattern
 * matched, the total match count, and the numbers of the pages that received annotations. It
 * serializes to a TextAnnotationTaskResult element containing Match_Found, Num_Matches, and an
 * Annotated_Pages list of Annotated_Page elements. Page numbers are kept as strings.
 */
using System;
using System.Collections.Generic;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    [Serializable]
    public sealed class TextAnnotationTaskResult : ILfSerializable
    {
        public const string XmlElementName = "TextAnnotationTaskResult";
        private const string XmlElementMatchFound = "Match_Found";
        private const string XmlElementNumMatches = "Num_Matches";
        private const string XmlElementAnnotatedPages = "Annotated_Pages";
        private const string XmlElementAnnotatedPage = "Annotated_Page";

        private bool matchFound;
        private long numMatches;
        private List<string> annotatedPages = new List<string>();

        public bool MatchFound
        {
            get { return matchFound; }
            set { matchFound = value; }
        }

        public long NumMatches
        {
            get { return numMatches; }
            set { numMatches = value; }
        }

        public List<string> AnnotatedPages
        {
            get { return annotatedPages; }
            set { annotatedPages = value; }
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Expects the reader on the result's start element. Each child is read only when it
            // comes next in the written order; a missing child leaves its field at the default
            // (false, 0, or an empty list) and the next check goes ahead.
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                if (reader.Name == XmlElementMatchFound)
                {
                    this.MatchFound = reader.ReadElementContentAsBoolean();
                }
                if (reader.Name == XmlElementNumMatches)
                {
                    this.NumMatches = reader.ReadElementContentAsLong();
                }
                if (reader.Name == XmlElementAnnotatedPages)
                {
                    this.AnnotatedPages = XmlUtility.ReadStringList(reader, XmlElementAnnotatedPages, version, provider, false);
                }

                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteElementString(writer, XmlElementMatchFound, this.MatchFound);
            XmlUtility.WriteElementString(writer, XmlElementNumMatches, this.NumMatches);
            // The Annotated_Pages element is always written, and is empty when no page matched.
            writer.WriteStartElement(XmlElementAnnotatedPages);
            foreach(var item in AnnotatedPages)
            {
                writer.WriteElementString(XmlElementAnnotatedPage, item);
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
