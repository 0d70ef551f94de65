/*
 * Holds the settings of one trustee lookup and round-trips them through XML. The flag word selects
 * the executor's behavior, while the strings and folder map supply the search input, output file
 * and folder sources. WriteXml emits the child elements in a fixed order, and ReadXml reads them
 * back by position in that same order, so the two must change together.
 */
using System;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    public class LookupTrusteeTaskOptions : ITaskOptionsSerialize
    {
        public const string XmlElementName = "LookupTrusteeTaskOptions";

        private LookupTrusteeOptionFlags optionFlags;
        private string providerName;
        private string searchValue;
        private string propertyHint;
        private string workflowFile;
        private string subscriptionId;
        private string customFolder;
        private string repositoryHint;
        private TrusteeFolderMap folderMap;

        public string CustomFolder
        {
            get { return this.customFolder; }
            set { this.customFolder = value; }
        }

        public string WorkflowFile
        {
            get { return this.workflowFile; }
            set { this.workflowFile = value; }
        }

        public string SubscriptionId
        {
            get { return this.subscriptionId; }
            set { this.subscriptionId = value; }
        }

        public LookupTrusteeOptionFlags Flags
        {
            get { return this.optionFlags; }
            set { this.optionFlags = value; }
        }

        public string ProviderName
        {
            get { return this.providerName; }
            set { this.providerName = value; }
        }

        public string SearchValue
        {
            get { return this.searchValue; }
            set { this.searchValue = value; }
        }

        public string PropertyHint
        {
            get { return this.propertyHint; }
            set { this.propertyHint = value; }
        }

        public string RepositoryHint
        {
            get { return this.repositoryHint; }
            set { this.repositoryHint = value; }
        }

        public TrusteeFolderMap FolderMap
        {
            get { return this.folderMap; }
            set { this.folderMap = value; }
        }

        /// <summary>
        /// Returns true if flag is enabled.
        /// </summary>
        public bool HasOption(LookupTrusteeOptionFlags flag)
        {
            // True only when every bit of flag is set, so for a combined flag a single set bit is
            // not enough. A zero flag always returns true.
            return (this.optionFlags & flag) == flag;
        }

        public void SetOption(LookupTrusteeOptionFlags optionFlag, bool isSet)
        {
            // Sets or clears only the given bits and leaves all other bits as they were.
            if (isSet) // turn on bit
                this.optionFlags |= optionFlag;
            else            // turn off bit
                this.optionFlags = optionFlags & ~optionFlag;

        }

        #region ITaskOptionsSerialize Members

        public string ElementName
        {
            get { return LookupTrusteeTaskOptions.XmlElementName; }
        }

        public void ReadXml(
            XmlReader reader, 
            Version version, 
            IServiceProvider provider)
        {
            // If the reader is not on this element, nothing is consumed and the fields keep their
            // values.
            if (reader.Name == LookupTrusteeTaskOptions.XmlElementName)
            {
                reader.Read();

                // Element names are not checked. Values are taken by position in the order
                // WriteXml writes them, from Options through File.
                optionFlags = reader.ReadElementContentAsEnum<LookupTrusteeOptionFlags>();
                providerName = reader.ReadElementContentAsString();
                searchValue = reader.ReadElementContentAsString();
                propertyHint = reader.ReadElementContentAsString();
                subscriptionId = reader.ReadElementContentAsString();
                customFolder = reader.ReadElementContentAsString();
                repositoryHint = reader.ReadElementContentAsString();
                this.workflowFile = reader.ReadElementContentAsString();

                // An empty Map element leaves folderMap as it was. A non-empty one is read into a
                // new map, and its end tag is consumed before the outer end tag.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    folderMap = new TrusteeFolderMap();
                    folderMap.ReadXml(reader, null, provider);
                    reader.ReadEndElement();
                }

                reader.ReadEndElement();
            }
        }

        public void WriteXml(
            XmlWriter writer, 
            IServiceProvider provider)
        {
            writer.WriteStartElement(LookupTrusteeTaskOptions.XmlElementName);

            writer.WriteElementString("Options", optionFlags);

            writer.WriteElementString("Provider", providerName);
            writer.WriteElementString("SearchValue", searchValue);
            writer.WriteElementString("Hint", propertyHint);
            writer.WriteElementString("Subscription", subscriptionId);
            writer.WriteElementString("CustomFolder", customFolder);
            writer.WriteElementString("RepositoryHint", repositoryHint);
            writer.WriteElementString("File", this.workflowFile);

            // Map is written even without a folder map, so ReadXml always finds an element in this
            // position; with no content it is an empty element.
            writer.WriteStartElement("Map");
            if (folderMap != null)
                folderMap.WriteXml(writer, provider);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion
    }
}
