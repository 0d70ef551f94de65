using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts.Runtime
{
    [Serializable]
    public class CleanupShortcutsTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Public Members

        // Root element name for the serialized object
        public const string XmlElementName = "CleanupShortcutsTaskOptions";

        // Shortcuts...
        public const string XmlElementShortcuts = "Shortcuts";
        public const string XmlElementId = "Id";


        #endregion

        #region Member Variables
        /// <summary>
        /// A set, so an id recorded twice is written and deleted only once.
        /// </summary>
        private HashSet<int> entryShortcutIds = new HashSet<int>();
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        #endregion

        #region Public Properties
        /// <summary>
        /// There is no setter; callers fill the existing set.
        /// </summary>
        public HashSet<int> EntryShortcutIds
        {
            get { return this.entryShortcutIds; }
        }

        /// <summary>
        /// Gets or sets the Repository profile used when deleting the shortcuts. 
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }


        #endregion


        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(CleanupShortcutsTaskModule);
        }

        #endregion

        #region IXmlSerializable Members

        #region IXmlSerializable Members

        public string ElementName
        {
            get { return CleanupShortcutsTaskOptions.XmlElementName; }
        }

        /// <summary>
        /// Serializes the attributes and elements to the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The XmlWriter to which you want to write.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The profile comes before the Shortcuts element, matching the read order.
            this.profile.WriteXml(writer, provider);

            //Write shortcut ids
            writer.WriteStartElement(CleanupShortcutsTaskOptions.XmlElementShortcuts);
            {
                // HashSet order is unspecified, so the written id order can vary between runs.
                foreach (Int32 id in this.entryShortcutIds)
                {
                    XmlUtility.WriteElementString(writer, CleanupShortcutsTaskOptions.XmlElementId, id);
                }
            }

            // End element
            writer.WriteEndElement();

            // End element
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the attributes and elements from the current position of the <paramref name="reader"/>.
        /// </summary>
        /// <param name="reader">The XmlReader that contains the elements to read.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == CleanupShortcutsTaskOptions.XmlElementName)
            {
                // The version is passed to the profile here, unlike the shortcut-deletion options,
                // which pass null.
                reader.ReadStartElement(CleanupShortcutsTaskOptions.XmlElementName);
                this.profile.ReadXml(reader, version, provider);

                //Read shortcut ids
                this.entryShortcutIds.Clear();

                if (reader.Name == XmlElementShortcuts)
                {
                    // Read before moving on, since after Read the reader no longer shows whether
                    // Shortcuts was empty.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Expects at least one Id in a non-empty Shortcuts element;
                        // ReadElementContentAsInt throws if the content is not an integer.
                        do
                        {
                            this.entryShortcutIds.Add(reader.ReadElementContentAsInt());
                        } while (reader.Name == XmlElementId);
                        // Closes Shortcuts; the next ReadEndElement closes the root.
                        reader.ReadEndElement();
                        
                    }
                }

                // Read end element
                reader.ReadEndElement();
            }
        }

        #endregion
        #endregion
    }
}
