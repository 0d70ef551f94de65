/*
 * Carries the identity of one repository entry (id, guid text, path, repository and server) in
 * task options and results, converts it to and from EntryInformation82, and saves it as one XML
 * element. The path is written as the element's text and everything else as attributes. ReadXml
 * reads only when the reader is already on this element.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A repository entry as a task's options and results carry it: its id, guid, path and the
    /// repository and server it is in.
    /// </summary>
    [Serializable]
    public class ObnevioTaskEntry : ILfSerializable
    {
        public const string XmlElementName = "ObnevioTaskEntry";

        public ObnevioTaskEntry()
        {
        }

        public ObnevioTaskEntry(EntryInformation82 entry)
        {
            this.Id = entry.Id;
            // The Guid is stored as text in its default hyphenated form and parsed again only in
            // ToEntryInformation.
            this.EntryGuid = entry.Guid.ToString();
            this.FullPath = entry.FullPath;
            this.Repository = entry.Repository;
            this.Server = entry.Server;
        }

        public int Id { get; set; }

        public string EntryGuid { get; set; }

        public string FullPath { get; set; }

        public string Repository { get; set; }

        public string Server { get; set; }

        public ObnevioTaskEntry Clone()
        {
            // Every member is an int or an immutable string, so this shallow copy does not share
            // anything that either copy can change.
            return (ObnevioTaskEntry)this.MemberwiseClone();
        }

        public EntryInformation82 ToEntryInformation()
        {
            Guid guid;
            // The TryParse result is ignored, so a null or malformed EntryGuid gives the default
            // Guid rather than an exception.
            Guid.TryParse(this.EntryGuid, out guid);
            return new EntryInformation82(this.FullPath, this.Id, this.Repository, this.Server, guid);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Id", this.Id.ToString());
            writer.WriteAttributeString("Guid", this.EntryGuid ?? string.Empty);
            writer.WriteAttributeString("Repository", this.Repository ?? string.Empty);
            writer.WriteAttributeString("Server", this.Server ?? string.Empty);
            // The path is written as element text, so ReadXml has to read every attribute before
            // it reads this content.
            writer.WriteString(this.FullPath ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>Reads the element the reader is on, if it is this one, and moves past it.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is on another element, it is left where it is and this object keeps
            // its current values.
            if (reader.Name != XmlElementName)
                return;
            this.Id = XmlUtility.GetAttributeAsInt32(reader, "Id", 0);
            this.EntryGuid = reader.GetAttribute("Guid");
            this.Repository = reader.GetAttribute("Repository");
            this.Server = reader.GetAttribute("Server");
            // ReadElementContentAsString returns the text and moves the reader past the end tag,
            // which is why the attribute reads above must come first; it throws if the element
            // contains child elements.
            this.FullPath = reader.ReadElementContentAsString();
        }
    }
}
