/*
 * Holds the namespace prefix/value pairs to declare when navigating the XML, plus a flag for
 * clearing default namespaces. Both are serialized as one element: the flag is an attribute and
 * the entries are child elements. Clone deep-copies the collection, SummaryValue builds display
 * text, and Equals compares the flag and then the entries in order. ReadXml expects the reader to
 * be positioned on this element and raises an expected-element error otherwise.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// Provides configuration options for creating XML namespace declarations within XML documents
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [ComponentModel.FormatSummary("{0}", nameof(SummaryValue))]
    public class XmlNamespaceOptions : Obnevio.Serialization.ILfSerializable, ICloneable, IEquatable<XmlNamespaceOptions>
    {
		/// <summary>
		/// XmlElementName for serialization to xml markup
		/// </summary>
		public const string XmlElementName = "XmlNamespaceOptions";
        private const string XmlClearDefaultAttributeName = "XmlClearDefault";

        /// <summary>
        /// Defaults to false, the same value ReadXml uses when the attribute is absent, so a fresh
        /// instance and a file without the attribute agree.
        /// </summary>
        private bool clearDefaultNamespaces = false;
        private XmlNamespaceCollection namespaces = new XmlNamespaceCollection();

        /// <summary>
        /// The XML namespaces to be declared for navigating the XML document
        /// </summary>
        public XmlNamespaceCollection Namespaces
        {
            get { return namespaces; }
            set { namespaces = value; }
        }

        public XmlNamespaceOptions Clone()
        {
            // MemberwiseClone copies the flag, then the collection is replaced by one of cloned
            // entries, so editing the clone's namespaces leaves this instance untouched.
            XmlNamespaceOptions clone = this.MemberwiseClone() as XmlNamespaceOptions;
            clone.Namespaces = this.Namespaces.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Gets a brief description summarizing this option
        /// </summary>
        public string SummaryValue
        {
            get
            {
                // Example: flag set and no namespaces gives two lines, the clearing text then the
                // none-declared text; with namespaces, the label is followed by one bullet
                // "prefix: value" per entry.
                StringBuilder summary = new StringBuilder();
                if (this.ClearDefaultNamespaces)
                {
                    summary.AppendLine(Summaries.ReadXml_ClearingNamespacesSummary);
                }

                if (this.Namespaces.Count == 0)
                {
                    summary.AppendLine(Summaries.ReadXml_NoXmlNamespacesDeclared);
                }
                else
                {
                    summary.Append(Summaries.ReadXml_NamespacesLabel);
                    foreach (XmlNamespace ns in this.Namespaces)
                    {
                        SummaryExtensions.AppendBulletLine(summary, String.Format("{0}: {1}", ns.NamespacePrefix, ns.NamespaceValue), false);
                    }
                }

                return summary.ToString();
            }
        }

        /// <summary>
        /// Gets or sets whether this task will clear undeclared XML namespaces after each reload
        /// </summary>
        public bool ClearDefaultNamespaces
        {
            get { return clearDefaultNamespaces; }
            set { clearDefaultNamespaces = value; }
        }

        //
        // Obnevio.Serialization.ILfSerializable methods
        //
        #region ILfSerializable Members
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // Reset first so a reused instance never keeps entries from an earlier read.
            this.namespaces = new XmlNamespaceCollection();
            if (reader.Name == XmlElementName)
            {
                // The attribute and IsEmptyElement must be read before Read(), which moves the
                // reader off this start element.
                this.clearDefaultNamespaces = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlClearDefaultAttributeName, false);
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();  // XmlNamespaceOptions

                if (!isEmpty)
                {
                    // A non-empty element is read as at least one Namespace entry; the loop stops
                    // at the first node not named Namespace or at end of input, and ReadEndElement
                    // then consumes this element's end tag.
                    do
                    {
                        XmlNamespace ns = new XmlNamespace();
                        ns.ReadXml(reader, version, provider);
                        this.namespaces.Add(ns);
                    } while (reader.Name == "Namespace" && reader.NodeType != System.Xml.XmlNodeType.None);
                    reader.ReadEndElement();    // XmlNamespaceOptions
                }
            }
            else
            {
                Serialization.XmlUtility.ThrowExpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // XmlWriter requires attributes before any child element, so the flag is written ahead
            // of the namespace entries.
            Serialization.XmlUtility.WriteAttributeString(writer, XmlClearDefaultAttributeName, this.clearDefaultNamespaces);
            foreach (XmlNamespace ns in this.namespaces)
            {
                ns.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<XmlNamespaceOptions> Members

        /// <summary>
        /// Order-sensitive: collections [a, b] and [b, a] are unequal even though they declare the
        /// same namespaces.
        /// </summary>
        public bool Equals(XmlNamespaceOptions other)
        {
            if (other.ClearDefaultNamespaces != this.ClearDefaultNamespaces)
            {
                return false;
            }

            if (this.Namespaces.Count != other.Namespaces.Count)
            {
                return false;
            }

            for (int i = 0; i < other.Namespaces.Count; i++)
            {
                if (!this.Namespaces[i].Equals(other.Namespaces[i]))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
