using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Points to one item of a SharePoint list (or a file of a document library) on a named web
    /// service. It is produced by the create step and consumed by bound steps such as delete.
    /// </summary>
    [Serializable]
    public class SharePointListItemReference : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "SharePointListItemReference";

        public string ServerName { get; set; }

        /// <summary>The site address the list belongs to.</summary>
        public string Root { get; set; }

        public string List { get; set; }

        public string ListItemId { get; set; }

        public string Folder { get; set; }

        /// <summary>The address of the item's file, for an item of a document library.</summary>
        public string FullFolderPath { get; set; }

        public bool IsDocLibrary { get; set; }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                reader.ThrowUnexpectedElementError(XmlElementName, false);
            ServerName = reader.GetAttribute("ServerName");
            Root = reader.GetAttribute("Root");
            List = reader.GetAttribute("List");
            ListItemId = reader.GetAttribute("ListItemId");
            Folder = reader.GetAttribute("Folder");
            FullFolderPath = reader.GetAttribute("FullFolderPath");
            IsDocLibrary = reader.GetAttributeAsBoolean("IsDocLibrary", false);
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("ServerName", ServerName);
            writer.WriteAttributeString("Root", Root);
            writer.WriteAttributeString("List", List);
            writer.WriteAttributeString("ListItemId", ListItemId);
            writer.WriteAttributeString("Folder", Folder);
            writer.WriteAttributeString("FullFolderPath", FullFolderPath);
            XmlUtility.WriteAttributeString(writer, "IsDocLibrary", IsDocLibrary);
            writer.WriteEndElement();
        }

        public SharePointListItemReference Clone()
        {
            return (SharePointListItemReference)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
