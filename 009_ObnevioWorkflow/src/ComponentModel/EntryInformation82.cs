using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A repository entry as a workflow passes it between activities: its id, path, guid and the
    /// repository and server it is in. The root activity holds the starting entry in
    /// <see cref="EntryInformationProperty"/>; activities that publish entries use the numbered
    /// slots (<see cref="GetEntryPropertyName"/>).
    /// </summary>
    [Serializable]
    public class EntryInformation82
    {
        public const string XmlElementName = "EntryInformation";
        public const string PropertyNameFormat = "EntryInformation{0}";
        private const int SlotCount = 8;

        /// <summary>An entry read from a row of an entry listing, keeping the row with its other columns.</summary>
        [Serializable]
        public class ExtendedEntryInformation82 : EntryInformation82
        {
            public ExtendedEntryInformation82(Data.WorkflowDataRow row)
            {
                this.Row = row;
            }

            public Data.WorkflowDataRow Row { get; private set; }
        }

        public static readonly DependencyProperty EntryInformationProperty = DependencyProperty.RegisterAttached("EntryInformation", typeof(EntryInformation82), typeof(EntryInformation82));

        public static readonly DependencyProperty TargetEntryProperty = DependencyProperty.RegisterAttached("TargetEntry", typeof(EntryInformation82), typeof(EntryInformation82));

        private static readonly DependencyProperty[] slots = RegisterSlots();

        public EntryInformation82()
        {
            this.FullPath = string.Empty;
            this.Repository = string.Empty;
            this.Server = string.Empty;
        }

        public EntryInformation82(string fullPath, int id, string repository, string server, Guid guid)
        {
            this.FullPath = fullPath;
            this.Id = id;
            this.Repository = repository;
            this.Server = server;
            this.Guid = guid;
        }

        public int Id { get; set; }

        public string FullPath { get; set; }

        public string Repository { get; set; }

        public string Server { get; set; }

        public Guid Guid { get; set; }

        /// <summary>The entry's name: the last part of its path.</summary>
        public string Name
        {
            get { return GetName(this.FullPath); }
        }

        /// <summary>The path of the folder the entry is in.</summary>
        public string Path
        {
            get { return GetPath(this.FullPath); }
        }

        private static DependencyProperty[] RegisterSlots()
        {
            DependencyProperty[] properties = new DependencyProperty[SlotCount];
            for (int i = 0; i < SlotCount; i++)
                properties[i] = DependencyProperty.RegisterAttached(GetEntryPropertyName(i), typeof(EntryInformation82), typeof(EntryInformation82));
            return properties;
        }

        public static DependencyProperty GetEntryProperty(int index)
        {
            GetEntryPropertyName(index);
            return slots[index];
        }

        /// <summary>The name of the numbered entry slot; 0 to 7.</summary>
        public static string GetEntryPropertyName(int index)
        {
            if (index < 0 || index >= SlotCount)
                throw WER.NewArgumentOutOfRangeException("index", index);
            return string.Format(PropertyNameFormat, index);
        }

        /// <summary>Whether the name is that of a property registered for entries.</summary>
        public static bool IsEntryProperty(string property)
        {
            return DependencyProperty.FromName(property, typeof(EntryInformation82)) != null;
        }

        /// <summary>The part of a repository path before its last backslash; "" when there is none.</summary>
        public static string GetPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return string.Empty;
            int index = fullPath.TrimEnd('\\').LastIndexOf('\\');
            return index <= 0 ? (fullPath.StartsWith("\\") ? "\\" : string.Empty) : fullPath.Substring(0, index);
        }

        /// <summary>The part of a repository path after its last backslash.</summary>
        public static string GetName(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return string.Empty;
            string trimmed = fullPath.TrimEnd('\\');
            return trimmed.Substring(trimmed.LastIndexOf('\\') + 1);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Id", this.Id.ToString());
            writer.WriteAttributeString("Guid", this.Guid.ToString());
            writer.WriteAttributeString("Repository", this.Repository ?? string.Empty);
            writer.WriteAttributeString("Server", this.Server ?? string.Empty);
            writer.WriteString(this.FullPath ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the element the reader is on and moves past it.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            this.Id = XmlUtility.GetAttributeAsInt32(reader, "Id", 0);
            string guid = reader.GetAttribute("Guid");
            this.Guid = string.IsNullOrEmpty(guid) ? Guid.Empty : new Guid(guid);
            this.Repository = reader.GetAttribute("Repository") ?? string.Empty;
            this.Server = reader.GetAttribute("Server") ?? string.Empty;
            this.FullPath = reader.ReadElementContentAsString();
        }

        /// <summary>An entry as the tracking search hands it on: the object serializer's "EntryInformation" element.</summary>
        public static EntryInformation82 DeserializeFromXml(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return ObjectSerializer.Instance.Deserialize<EntryInformation82>(reader, XmlElementName);
            }
        }
    }

    /// <summary>
    /// Entries that an activity publishes as one value.
    /// </summary>
    [Serializable]
    public class EntryInformationCollection : List<EntryInformation82>
    {
        public const string PropertyNameFormat = "EntryInformationCollection{0}";
        private const int SlotCount = 8;

        private static readonly DependencyProperty[] slots = RegisterSlots();

        public EntryInformationCollection()
        {
        }

        public EntryInformationCollection(IEnumerable<EntryInformation82> entries)
            : base(entries)
        {
        }

        private static DependencyProperty[] RegisterSlots()
        {
            DependencyProperty[] properties = new DependencyProperty[SlotCount];
            for (int i = 0; i < SlotCount; i++)
                properties[i] = DependencyProperty.RegisterAttached(GetEntryPropertyName(i), typeof(EntryInformationCollection), typeof(EntryInformationCollection));
            return properties;
        }

        public static DependencyProperty GetEntryProperty(int index)
        {
            GetEntryPropertyName(index);
            return slots[index];
        }

        public static string GetEntryPropertyName(int index)
        {
            if (index < 0 || index >= SlotCount)
                throw WER.NewArgumentOutOfRangeException("index", index);
            return string.Format(PropertyNameFormat, index);
        }
    }
}
