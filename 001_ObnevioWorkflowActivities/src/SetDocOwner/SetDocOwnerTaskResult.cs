using System;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    /// <summary>
    /// The result of changing the owner of an entry.
    /// </summary>
    [Serializable]
    public class SetDocOwnerTaskResult : ILfSerializable
    {
        #region ILFSerializable Members

        public const string XmlElementName = "SetDocOwnerTaskResult";

        private string newUserName = null;
        /// <summary>
        /// The new entry owner name.
        /// </summary>
        public string NewUserName
        {
            get { return this.newUserName; }
            set { this.newUserName = value; }
        }

        private string oldUserName = null;
        /// <summary>
        /// The original entry owner name.
        /// </summary>
        public string OldUserName
        {
            get { return this.oldUserName; }
            set { this.oldUserName = value; }
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                // Reads elements by position rather than by name, so the order must match
                // WriteXml: new name, then old name.
                this.NewUserName = reader.ReadElementContentAsString();
                this.OldUserName = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null name writes an empty element, so it reads back as an empty string, not null.
            writer.WriteElementString("NewUserName", this.NewUserName);
            writer.WriteElementString("OldUserName", this.OldUserName);
            writer.WriteEndElement();
        }

        #endregion
    }
}
