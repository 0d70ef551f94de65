/*
 * Update options whose associated entries are binding proxies, with deep cloning, equality and XML
 * persistence. ReadXml and WriteXml follow the same sequence: attributes on the
 * UpdateBusinessProcessOptions start tag, then the journal message, status and process name
 * elements from the base hooks, then an optional Entries element. Any new field must therefore go
 * in the same place on both sides.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using System.Xml;


namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [CombinedPropertiesSummary("AssociateEntriesMethod", "AssociatedEntries", "WarnOnAssociateEntriesEmpty")]
    [PrimitiveSerializable]
    [Serializable]
    public class UpdateEntityProxyOptions : UpdateEntityOptionsBase, ICloneable, IEquatable<UpdateEntityProxyOptions>, ILfSerializable
    {
        #region Fields

        /// <summary>
        /// The XML element name for this object.
        /// </summary>
        public const string XmlElementName = "UpdateBusinessProcessOptions";

        /// <summary>
        /// The associated entries property name.
        /// </summary>
        public const string AssociatedEntriesPropertyName = "AssociatedEntries";

        private ActivityBindingProxyCollection associatedEntries;

        #endregion

        #region Constructors

        public UpdateEntityProxyOptions()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null items in the list are summarized with EntryInformationSummaryAttribute, which is
        /// given false as its argument.
        /// </summary>
        [ListSummary(NullValueSummaryAttributeType = typeof(EntryInformationSummaryAttribute),
             NullValueSummaryAttributeArgs = new object[] { false }, UseBullets = true)]
        public ActivityBindingProxyCollection AssociatedEntries
        {
            get { return this.associatedEntries; }
            set { this.associatedEntries = value; }
        }

        #endregion

        #region Methods

        public UpdateEntityProxyOptions Clone()
        {
            // BaseClone shares the collection reference, so a new collection replaces it; each
            // proxy is cloned and null items stay null.
            UpdateEntityProxyOptions copy = (UpdateEntityProxyOptions) this.BaseClone();
            if (this.associatedEntries != null)
            {
                copy.associatedEntries = new ActivityBindingProxyCollection();
                foreach (ActivityBindingProxy proxy in this.associatedEntries)
                {
                    if (proxy != null)
                    {
                        copy.associatedEntries.Add(proxy.Clone());
                    }
                    else
                    {
                        copy.associatedEntries.Add(null);
                    }
                }
            }
            return copy;

        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Equal when the base fields match and both entry collections match item by item, in
        /// order.
        /// </summary>
        bool IEquatable<UpdateEntityProxyOptions>.Equals(UpdateEntityProxyOptions other)
        {
            if (this.BaseEquals(other) &&
               AreBindingCollectionsEqual(this.associatedEntries, other.associatedEntries))
                return true;
            else
                return false;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes must be read before ReadStartElement moves the reader past the start
                // tag.
                BaseReadXmlAttributes(reader, version, provider);
                reader.ReadStartElement(XmlElementName);
                BaseReadXmlElements(reader, version, provider);

                // A missing Entries element leaves the collection null, matching a null collection
                // on write.
                associatedEntries =
                    ReadAssociatedEntries(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                // Any other element name is passed to XmlUtility.ThrowUnexpectedElementError and
                // is not read.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            BaseWriteXmlAttributes(writer, provider);

            BaseWriteXml(writer, provider);

            // Entries are written last, after the base elements, which is where ReadXml looks for
            // them.
            WriteAssociatedEntries(writer, provider, associatedEntries);

            writer.WriteEndElement();
        }

        #endregion

        #region Internal Methods
        
        /// <summary>
        /// Returns an empty string whatever options are passed, as do the two methods below.
        /// </summary>
        internal static String GetStatusSummary(UpdateEntityProxyOptions options)
        {
            return String.Empty;
        }

        internal static String GetEntriesSummary(UpdateEntityProxyOptions options)
        {
            return String.Empty;
        }

        internal static String GetInstructionSummary(UpdateEntityProxyOptions options)
        {
            return String.Empty;
        }

        #endregion
    }
}
