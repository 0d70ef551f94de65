using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.DebugOnly
{
    /// <summary>
    /// Server task options that carry a profile and an entry and name DebugTaskModule as the module
    /// that runs them.
    /// </summary>
    public sealed class DebugTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// Both fields start as empty instances so ReadXml can fill them in place without a null
        /// check.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();

        #region ITaskOptionsSerializable Members

        /// <summary>
        /// XML Element
        /// </summary>
        public const string XmlElementName = "DebugTaskOptions";

        /// <summary>
        /// The Repository Profile
        /// </summary>
        public ObnevioTaskProfile Profile 
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// The Repository Entry
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        public string ElementName
        {
            get { return XmlElementName; }
        }

        /// <summary>
        /// Reads the Xml.  No version control because we don't support loading old tasks, and this is a server side task.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Any other element is skipped without being read, and the reader is left where it
            // was.
            if (reader.Name == XmlElementName)
            {
                // Moves past the start element to the first child.
                reader.Read();
                
                // Children must appear in the same order WriteXml writes them: profile, then
                // entry. The version passed on is null.
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);

                // Reads past the closing DebugTaskOptions tag.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the Xml.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(Obnevio.Workflow.Activities.DebugOnly.DebugTaskModule);
        }

        #endregion
    }
}
