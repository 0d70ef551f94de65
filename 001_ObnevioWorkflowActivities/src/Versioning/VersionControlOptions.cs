/*
 * Holds the check-in comment and a ";"-separated label string used when putting a document under
 * version control. Both are serialized as the Comment and Labels child elements of one element.
 * VersionControlTaskModule reads both values and splits the labels on ";". Equals compares both
 * strings by value, and Clone makes a shallow copy.
 */
using System;
using System.Windows.Forms.Design;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;


namespace Obnevio.Workflow.Activities.Versioning
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class VersionControlOptions : ILfSerializable, IEquatable<VersionControlOptions>, ICloneable
    {
        public const string XmlElementName = "VersionControlOptions";

        private const string XmlElementComment = "Comment";
        private const string XmlElementLabels = "Labels";

        private string comment;
        /// <summary>
        /// One string with labels separated by ";". Splitting happens only in the task module.
        /// </summary>
        private string labels;

        public VersionControlOptions()
        { }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public string Labels
        {
            get { return labels; }
            set { labels = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Moves past the outer start tag, so the reader sits on the first child.
                reader.ReadStartElement(XmlElementName);
                // ReadElementContentAsString reads whichever element is current without checking
                // its name. The two children are therefore matched by position: comment first,
                // then labels, as WriteXml writes them.
                this.comment = reader.ReadElementContentAsString();
                this.labels = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, reader.Name);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteElementString(XmlElementComment, this.comment);
            writer.WriteElementString(XmlElementLabels, this.labels);
            writer.WriteEndElement();
        }

        public bool Equals(VersionControlOptions other)
        {
            // The static string.Equals treats two nulls as equal, but null and "" as different.
            if (!string.Equals(this.comment, other.comment))
            {
                return false;
            }
            if (!string.Equals(this.labels, other.labels))
            {
                return false;
            }
            return true;
        }

        public VersionControlOptions Clone()
        {

            // A shallow copy is enough because both fields are immutable strings.
            return (VersionControlOptions)this.MemberwiseClone();
        }

        Object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
