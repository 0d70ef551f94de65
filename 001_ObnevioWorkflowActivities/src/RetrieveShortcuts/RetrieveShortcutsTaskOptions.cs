/*
 * Carries the settings that RetrieveShortcutsTaskActivity hands to RetrieveShortcutsTaskModule:
 * the profile, the entry whose shortcuts are read and the workflow file path for the listing.
 * WriteXml writes these in a fixed order inside one element, and ReadXml reads them back in that
 * same order. GetModule names the module type that reads the options when the task runs.
 */
namespace Obnevio.Workflow.Activities.RetrieveShortcuts
{
    using System;
    using System.Xml;
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Defines a class that details the options associated with a RetrieveShortcutsTaskActivity.
    /// </summary>
    public class RetrieveShortcutsTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {

        #region XML Create Names
        /// <summary>
        /// Stores the Xml element name to use for this class.
        /// </summary>
        public const string XmlElementName = "RetrieveShortcutsTaskOptions";
        #endregion

        /// <summary>
        /// Gets or sets the Obnevio repository profile.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Gets or sets the Obnevio repository entry.
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// Both fields start as new instances, so ReadXml can fill them without first checking for
        /// null.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private string workflowPath;

        /// <summary>
        /// Set by the activity to the full path of a workflow file named after the activity. The
        /// module writes its entry listing there.
        /// </summary>
        public string WorkflowPath
        {
            get { return workflowPath; }
            set { workflowPath = value; }
        }

        #region ITaskOptionsSerialize

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A different element is skipped silently and the reader is not moved, so the caller
            // sees no error.
            if (reader.Name != XmlElementName)
            {
                return;
            }
            // Moves inside the element. The nested reads that follow depend on the written order:
            // profile, entry, then path.
            reader.Read();
            Profile.ReadXml(reader, null, provider);
            Entry.ReadXml(reader, null, provider);
            // Reads the next element's text without checking its name. Any change to the order in
            // WriteXml must be made here as well.
            workflowPath = reader.ReadElementContentAsString();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            writer.WriteElementString("WorkflowPath", workflowPath);
            writer.WriteEndElement();
        }

        #endregion

        #region IObnevioTaskOptions Members
        /// <summary>
        /// Ties these options to RetrieveShortcutsTaskModule, whose OnExecute reads Entry and
        /// WorkflowPath.
        /// </summary>
        public Type GetModule()
        {
            return typeof(RetrieveShortcutsTaskModule);
        }

        #endregion

    }
}
