using System;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// This class represents the options used when deleting all shortcuts of an entry.
    /// </summary>
    public sealed class DeleteAllShortcutsTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Member Variables
        /// <summary>
        /// Both fields start non-null so ReadXml can fill them in place.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        #endregion

        #region Public Members

        // Root element name for the serialized object.
        public const string XmlElementName = "DeleteEntryTaskOptions";

        /// <summary>
        /// Gets or sets the Repository profile used when deleting the shortcuts. 
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }

        /// <summary>
        /// Gets or sets the repository item for which you want to delete all shortcuts
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        #endregion

        #region IXmlSerializable Members

        public string ElementName
        {
            // Same root name the serializer checks in ReadXml; changing one without the other
            // stops round-tripping.
            get { return DeleteAllShortcutsTaskOptions.XmlElementName; }
        }

        /// <summary>
        /// Deserializes the attributes and elements from the current position of the <paramref name="reader"/>.
        /// </summary>
        /// <param name="reader">The XmlReader that contains the elements to read.</param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // When the reader is on another element nothing is consumed and both fields keep their
            // previous values.
            if ( reader.Name == DeleteAllShortcutsTaskOptions.XmlElementName )
            {
                // Moves past the start element so the profile reader starts on its own element.
                reader.Read();

                // Profile is read before the entry, matching the write order in WriteXml.
                this.Profile.ReadXml(reader, null, provider);

                this.Entry.ReadXml(reader, null, provider);

                // Read end element
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serializes the attributes and elements to the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The XmlWriter to which you want to write.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The write order profile then entry must match ReadXml.
            writer.WriteStartElement(DeleteAllShortcutsTaskOptions.XmlElementName);

            this.Profile.WriteXml(writer, provider);

            this.Entry.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        #region IObnevioTaskOptions Members

        /// <summary>
        /// Gets the type of the main task module responsible for performing the backend execution.
        /// </summary>
        /// <returns>The module type.</returns>
        public Type GetModule()
        {
            // The runtime creates this module type to run the options.
            return typeof(DeleteAllShortcutsTaskModule);
        }

        #endregion
    }
}
