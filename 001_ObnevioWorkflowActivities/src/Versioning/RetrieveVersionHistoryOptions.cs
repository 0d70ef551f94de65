/*
 * Holds the two settings for a version history retrieval: a version count that is kept as text,
 * and a column bit mask that is kept as an int. Both are stored as attributes of one empty XML
 * element. ActivitySummary turns the same two values into display text, with one line for the
 * count, then a header, then one bullet per selected column flag.
 * RetrieveVersionHistoryTaskOptions embeds an instance, and RetrieveVersionHistoryTaskModule reads
 * both properties when it runs.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.Activities.Versioning
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [FormatSummary("{0}", nameof(ActivitySummary))]
    public class RetrieveVersionHistoryOptions : ILfSerializable, IEquatable<RetrieveVersionHistoryOptions>, ICloneable
    {
        public const string XmlElementName = "RetrieveVersionHistoryOptions";

        private const string XmlNumberOfVersionsToGetAttributeName = "NumberOfVersionsToGet";
        private const string XmlDocumentColumnsToShowAttributeName = "ColumnsToShow";

        /// <summary>
        /// Kept as text because the task module parses it itself. Null or non-integer text means no
        /// limit. For example, "5" returns at most five versions, and "abc" returns every version.
        /// </summary>
        private string numberOfVersionsToGet;
        /// <summary>
        /// Cast to DocumentVersionColumns wherever it is used, and each set flag selects one column
        /// of the result.
        /// </summary>
        private int whichColumnsToShow;

        public int WhichColumnsToShow
        {
            get { return whichColumnsToShow; }
            set { whichColumnsToShow = value; }
        }

        public string NumberOfVersionsToGet
        {
            get { return numberOfVersionsToGet; }
            set { numberOfVersionsToGet = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // GetAttribute returns null when the attribute is absent. This matches WriteXml,
                // which omits the attribute for a null count, so null round-trips as null.
                this.numberOfVersionsToGet = reader.GetAttribute(XmlNumberOfVersionsToGetAttributeName);
                // A missing ColumnsToShow attribute falls back to 0 through the default argument.
                this.whichColumnsToShow = XmlUtility.GetAttributeAsInt32(reader, XmlDocumentColumnsToShowAttributeName, 0);
                // The element is written with attributes only, so it is consumed as an empty
                // element.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                // Any other element name raises an error instead of being skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, reader.Name);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlDocumentColumnsToShowAttributeName, this.WhichColumnsToShow);
            if (NumberOfVersionsToGet != null)
            {
                writer.WriteAttributeString(XmlNumberOfVersionsToGetAttributeName, NumberOfVersionsToGet);
            }
            writer.WriteEndElement();
        }
        public bool Equals(VersionControlOptions other)
        {
            return true;
        }

        public RetrieveVersionHistoryOptions Clone()
        {

            // A shallow copy is enough because the only fields are an immutable string and an int.
            return (RetrieveVersionHistoryOptions) this.MemberwiseClone();
        }

        Object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(RetrieveVersionHistoryOptions other)
        {
            // The == operator on strings compares by value, so two separately read but equal
            // counts match.
            return this.NumberOfVersionsToGet == other.NumberOfVersionsToGet && this.WhichColumnsToShow == other.WhichColumnsToShow;
        }

        public string ActivitySummary
        {
            get
            {
                var formatter = new StringBuilder();
                // Null, empty or whitespace text shows the "all versions" line. Otherwise the raw
                // text is placed into the "returning N" resource format.
                if (String.IsNullOrWhiteSpace(this.NumberOfVersionsToGet))
                {
                    formatter.AppendLine(Resources.RetrieveVersionHistory_ReturningAllVersions);
                }
                else
                {
                    formatter.AppendLine(string.Format(Resources.RetrieveVersionHistory_ReturningN, NumberOfVersionsToGet));
                }

                var dvc = (DocumentVersionColumns)this.whichColumnsToShow;
                formatter.Append(Summaries.RetrieveVersionHistory_ColumnsToShowHeader);
                if (dvc == DocumentVersionColumns.None)
                {
                    formatter.AppendLine(CommonWorkflowStrings.None);
                }
                else
                {
                    // Each non-None flag set in the mask adds one bullet, in the order
                    // Enum.GetValues returns the values. This is the same enumeration the task
                    // module uses to build its columns.
                    foreach (DocumentVersionColumns block in Enum.GetValues(typeof(DocumentVersionColumns)))
                    {
                        if (block != DocumentVersionColumns.None)
                        {
                            if (dvc.HasFlag(block))
                            {
                                formatter.AppendBulletLine(AttributeHelper.GetEnumDisplayName(block), true);
                            }
                        }
                    }
                }
                return formatter.ToString();
            }
        }
    }
}
