using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>One row of a folder map: the folder of a user (or of a group's members).</summary>
    [Serializable]
    public class TrusteeFolderMapItem
    {
        public string UserQualifiedName { get; set; }

        public string Folder { get; set; }
    }

    /// <summary>
    /// A named map of trustees to folders; written as &lt;TrusteeFolderMap Name=""&gt; holding one
    /// &lt;Trustee Name="" Folder=""/&gt; per item, the attributes of the legacy folder map.
    /// </summary>
    [Serializable]
    public class TrusteeFolderMap : ILfSerializable
    {
        private const string XmlElementName = "TrusteeFolderMap";
        private const string XmlItemName = "Trustee";

        private readonly List<TrusteeFolderMapItem> items = new List<TrusteeFolderMapItem>();

        public string Name { get; set; }

        public List<TrusteeFolderMapItem> Items
        {
            get { return items; }
        }

        /// <summary>The folder mapped to the user of this qualified name, or null.</summary>
        public string FindUserFolder(string userQualifiedName)
        {
            TrusteeFolderMapItem item = items.Find(i => string.Equals(i.UserQualifiedName, userQualifiedName, StringComparison.OrdinalIgnoreCase));
            return item == null ? null : item.Folder;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            Name = reader.GetAttribute("Name");
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement(XmlElementName);
            if (empty)
                return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                items.Add(new TrusteeFolderMapItem { UserQualifiedName = reader.GetAttribute("Name"), Folder = reader.GetAttribute("Folder") });
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Name", Name ?? string.Empty);
            foreach (TrusteeFolderMapItem item in items)
            {
                writer.WriteStartElement(XmlItemName);
                writer.WriteAttributeString("Name", item.UserQualifiedName ?? string.Empty);
                writer.WriteAttributeString("Folder", item.Folder ?? string.Empty);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    public partial class WorkflowFolderMap
    {
        private TrusteeFolderMap map;

        /// <summary>Carries the map in the workflow itself (a legacy map not yet stored on the server).</summary>
        public void SetMap(TrusteeFolderMap map)
        {
            this.map = map;
        }

        public TrusteeFolderMap GetMap()
        {
            return GetMap(null, null);
        }

        /// <summary>
        /// The map carried in the workflow, else the folder map the workflow server keeps under this
        /// name (through the server's options when none are given); null when there is none.
        /// </summary>
        public TrusteeFolderMap GetMap(OptionsSystem options, IServiceProvider provider)
        {
            if (map != null)
                return map;
            options = options ?? ServerApplication.GetOptions();
            string xml = options == null ? null : options.GetExternalObjectXml(this.Name, WorkflowExternalObjectType.FolderMap, true);
            if (string.IsNullOrEmpty(xml))
                return null;
            TrusteeFolderMap read = new TrusteeFolderMap();
            using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml)))
                read.ReadXml(reader, null, provider);
            return read;
        }
    }
}
