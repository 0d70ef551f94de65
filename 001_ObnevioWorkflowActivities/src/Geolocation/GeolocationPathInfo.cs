/*
 * Describes how to find an entry, either by its ID or by its path, with FindById choosing which
 * one is used. It reads and writes that choice as an EntryPath XML element. Only the chosen value
 * is written, as the SearchPath child, while ById and ResolveShortcut go into attributes. The read
 * and write steps are virtual so that derived classes can change the attributes or the elements.
 */
namespace Obnevio.Workflow.Activities.Geolocation
{
    using System;
    using System.Xml;
    using Obnevio.Serialization;

    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class GeolocationPathInfo : ICloneable, ILfSerializable
    {
        private string path = String.Empty;
        /// <summary>
        /// Holds "0" until an ID is set.
        /// </summary>
        private string entryID = 0.ToString();
        private bool findById = true;
        private bool resolveShortcut;
        private bool resolveShortcutWasSet = false;
        
        public const string XmlElementName = "EntryPath"; // NO LOC
        public const string XmlAttributeById = "ById"; // NO LOC
        public const string XmlAttributeResolveShortcut = "ResolveShortcut"; // NO LOC
        public const string XmlElementSearchPath = "SearchPath"; // NO LOC

        public GeolocationPathInfo()
        { }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        public string EntryID
        {
            get
            {
                return this.entryID;
            }
            set
            {
                this.entryID = value;
            }
        }

        public bool FindById
        {
            get
            {
                return this.findById;
            }
            set
            {
                this.findById = value;
            }
        }

        public bool ResolveShortcut
        {
            get
            {
                return this.resolveShortcut;
            }
            set
            {
                this.resolveShortcut = value;
            }
        }

        internal bool ResolveShortcutWasSet
        {
            get
            {
                return this.resolveShortcutWasSet;
            }
        }

        /// <summary>
        /// Attributes are written before elements because XmlWriter can add attributes only while
        /// the start tag is still open. The output has the shape &lt;EntryPath ById="..."
        /// ResolveShortcut="..."&gt;&lt;SearchPath&gt;...&lt;/SearchPath&gt;&lt;/EntryPath&gt;.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // NO LOC
            writer.WriteStartElement("EntryPath");
            this.WriteXmlAttributes(writer);
            this.WriteXmlElements(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Does nothing unless the reader is on an EntryPath element. Attributes are read first,
        /// while the reader is still on the start tag. They must come before the content because
        /// FindById decides which field receives it.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == "EntryPath")
            {
                this.ReadXmlAttributes(reader, version);
                reader.ReadStartElement("EntryPath");
                this.ReadXmlElements(reader, version);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// A missing ById attribute reads as false, so the search path then goes to Path rather
        /// than EntryID.
        /// </summary>
        protected virtual void ReadXmlAttributes(XmlReader reader, Version version)
        {
            // NO LOC
            findById = XmlUtility.GetAttributeAsBoolean(reader, "ById", false); // NO LOC
            resolveShortcut = XmlUtility.GetAttributeAsBoolean(reader, "ResolveShortcut"); // NO LOC
        }

        /// <summary>
        /// Reads the content of the element at the reader's position, whatever its name, and stores
        /// it in one field only. The other field keeps its earlier value.
        /// </summary>
        protected virtual void ReadXmlElements(XmlReader reader, Version version)
        {
            string searchpath = reader.ReadElementContentAsString();

            if (findById)
            {
                this.entryID = searchpath;
            }
            else
            {
                this.path = searchpath;
            }
        }
        
        protected virtual void WriteXmlAttributes(XmlWriter writer)
        {
            XmlUtility.WriteAttributeString(writer, XmlAttributeById, this.findById);
            XmlUtility.WriteAttributeString(writer, XmlAttributeResolveShortcut, this.resolveShortcut);
        }

        protected virtual void WriteXmlElements(XmlWriter writer)
        {
            string searchpath = findById ? entryID : path;
            writer.WriteElementString(XmlElementSearchPath, searchpath);
        }

        /// <summary>
        /// MemberwiseClone copies every field, and all of them are strings or bools, so the copy
        /// shares no mutable state with the original.
        /// </summary>
        public virtual GeolocationPathInfo Clone()
        {
            return (GeolocationPathInfo)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
