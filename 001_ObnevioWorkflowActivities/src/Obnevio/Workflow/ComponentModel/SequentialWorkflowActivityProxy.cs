/*
 * Keeps the root of a sequential workflow in the designer together with its canvas metadata, the
 * cultures it carries and its declared parameters, and writes them ahead of the base activity
 * data. WriteProperties emits one wrapper element holding the display name, the culture list and a
 * CanvasMetadata element, then the parameter collection if there is one, then whatever the base
 * class writes. ReadProperties consumes the same pieces in that order, so the two methods must
 * change together. CanvasMetadataStore keeps every metadata value as invariant text and converts
 * it on read, and CanvasVersionHistory records one entry per save, the last being the current
 * version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The root of a sequential workflow in the designer. Besides its children it keeps the
    /// workflow's canvas metadata (server ids and versions, the editing history) and the cultures
    /// whose strings the workflow carries. In the workflow file its name comes first, inside an
    /// element of this class's name, so that the server finds name and description without
    /// loading the workflow.
    /// </summary>
    [ProxyFor(typeof(Obnevio.Workflow.Activities.SequentialWorkflow))]
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class SequentialWorkflowActivityProxy : CompositeActivityProxyEx, ISupportCanvasMetadata, IParameterizedWorkflow
    {
        /// <summary>
        /// ReadProperties matches elements by these exact strings. The Name element is written, but
        /// when read it falls through to Skip.
        /// </summary>
        private const string XmlElement = "SequentialWorkflowActivityProxy";
        private const string XmlName = "Name";
        private const string XmlCultures = "InstalledCultures";
        private const string XmlCulture = "Culture";
        private CanvasMetadataStore metadataStore = new CanvasMetadataStore();
        private readonly List<string> installedCultures = new List<string>();
        private ParameterCollection parameters;

        [Browsable(false)]
        public CanvasMetadataStore MetadataStore
        {
            get { return this.metadataStore; }
            set
            {
                CanvasMetadataStore old = this.metadataStore;
                // A null assignment becomes a fresh empty store, so MetadataStore never returns
                // null. The change notification carries both the old store and the new one.
                this.metadataStore = value ?? new CanvasMetadataStore();
                this.OnPropertyChanged("MetadataStore", old, this.metadataStore);
            }
        }

        /// <summary>The parameters the workflow declares; null for none.</summary>
        [Browsable(false)]
        public ParameterCollection Parameters
        {
            get { return this.parameters; }
            set
            {
                ParameterCollection old = this.parameters;
                // Null is kept as is: Publish then sets no user-defined parameters, and
                // WriteProperties writes no parameter element.
                this.parameters = value;
                this.OnPropertyChanged("Parameters", old, value);
            }
        }

        /// <summary>The cultures (names such as "fr-FR") whose translated strings the workflow uses besides English.</summary>
        [Browsable(false)]
        public IList<string> InstalledCultures
        {
            // Returns the live list, so callers add or remove cultures directly. WriteProperties
            // writes the culture block only when the list holds at least one entry.
            get { return this.installedCultures; }
        }

        public override IActivityProxyEx Clone()
        {
            // The metadata store is deep-copied, so changes to the copy's items or attributes stay
            // out of this workflow. The parameter collection is shared: both workflows hold the
            // same ParameterCollection instance.
            SequentialWorkflowActivityProxy copy = (SequentialWorkflowActivityProxy)base.Clone();
            copy.metadataStore = this.metadataStore.Clone();
            copy.installedCultures.AddRange(this.installedCultures);
            copy.parameters = this.parameters;
            return copy;
        }

        /// <summary>Publishes the workflow with its parameters as the runtime root's user-defined parameters.</summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // The base activity is published first. User parameters are set only when a collection
            // exists, with each parameter wrapped in a WorkflowUserParameter in collection order.
            base.Publish(publisher);
            if (this.parameters != null)
            {
                WorkflowUserParameters published = new WorkflowUserParameters();
                foreach (IWorkflowParameter parameter in this.parameters)
                    published.Add(new WorkflowUserParameter(parameter));
                publisher.SetDependencyProperty(this, Obnevio.Workflow.Activities.SequentialWorkflow.UserDefinedParametersProperty, published);
            }
        }

        /// <summary>Reads the name block, then the description and bindings.</summary>
        protected override void ReadProperties(XmlReader reader)
        {
            // MoveToContent skips whitespace and comments so the name check sees the next element.
            // A file without the wrapper block goes straight to the parameter read and the base
            // read.
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element && reader.Name == XmlElement)
            {
                // IsEmptyElement must be read before ReadStartElement. For an empty element,
                // ReadStartElement consumes the whole element and there is no end tag to read
                // later.
                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();
                while (!empty && reader.MoveToContent() == XmlNodeType.Element)
                {
                    // An empty culture list, like the Name element and any unknown child, falls
                    // through to Skip. Cultures read here are appended to those already in the
                    // list.
                    if (reader.Name == XmlCultures && !reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                        // Culture entries are read until the first element with another name, or
                        // until the end tag.
                        while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == XmlCulture)
                            this.installedCultures.Add(reader.ReadElementContentAsString());
                        reader.ReadEndElement();
                    }
                    else if (reader.Name == CanvasMetadataStore.XmlElement)
                        this.metadataStore.ReadXml(reader);
                    else
                        reader.Skip();
                }
                if (!empty)
                    reader.ReadEndElement();
            }
            // The parameter collection is optional and sits right after the wrapper block, as
            // WriteProperties puts it. Base data is read last because it is written last.
            if (reader.MoveToContent() == XmlNodeType.Element && ParameterCollection.IsXmlElement(reader))
                this.parameters = ParameterCollection.ReadXml(reader);
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElement);
            writer.WriteElementString(XmlName, this.DisplayName);
            // The culture block is left out when the list is empty. ReadProperties then finds no
            // block and leaves the list as it was.
            if (this.installedCultures.Count > 0)
            {
                writer.WriteStartElement(XmlCultures);
                foreach (string culture in this.installedCultures)
                    writer.WriteElementString(XmlCulture, culture);
                writer.WriteEndElement();
            }
            this.metadataStore.WriteXml(writer);
            writer.WriteEndElement();
            this.parameters?.WriteXml(writer);
            base.WriteProperties(writer);
        }
    }

    /// <summary>A workflow root that keeps canvas metadata.</summary>
    public interface ISupportCanvasMetadata
    {
        CanvasMetadataStore MetadataStore { get; set; }
    }

    /// <summary>The items of a workflow's canvas metadata.</summary>
    public enum CanvasMetadataItem
    {
        Version,
        DocumentVersion,
        DocumentVersionNumber,
        WorkingDocId,
        ServerGuid,
        ServerObjectId,
        ServerObjectName,
        ServerObjectVersion,
        ServerObjectLastModifiedUTC,
    }

    /// <summary>Switches that a workflow's canvas metadata may carry.</summary>
    [Flags]
    public enum CanvasAttributeFlag
    {
        None = 0,
        ValidateDesign = 1,
    }

    /// <summary>
    /// The canvas metadata of a workflow: named values (server ids, versions...), switches, and the
    /// history of who edited the workflow where. Values are kept as invariant text and read back
    /// in the type asked for.
    /// </summary>
    public class CanvasMetadataStore
    {
        internal const string XmlElement = "CanvasMetadata";
        /// <summary>
        /// Holds one invariant-culture text per item. SetMetadataItem with null removes the entry,
        /// so a missing key means the item is unset.
        /// </summary>
        private readonly Dictionary<CanvasMetadataItem, string> items = new Dictionary<CanvasMetadataItem, string>();

        public CanvasMetadataStore()
        {
            // History starts empty, so CurrentVersion reports the present machine, user and time
            // until a save or a read adds entries.
            this.VersionHistory = new CanvasVersionHistory();
        }

        public CanvasAttributeFlag Attributes { get; set; }

        public CanvasVersionHistory VersionHistory { get; private set; }

        public bool HasAttribute(CanvasAttributeFlag flag)
        {
            // True only when every bit of flag is set. HasAttribute(None) is always true; with
            // Attributes = None, HasAttribute(ValidateDesign) compares 0 with 1 and gives false.
            return (this.Attributes & flag) == flag;
        }

        /// <summary>The item's value, or defaultValue when the item is missing or is not of the type.</summary>
        public T GetMetadataItem<T>(CanvasMetadataItem item, T defaultValue)
        {
            string text;
            // A missing item returns defaultValue without any conversion.
            if (!this.items.TryGetValue(item, out text))
                return defaultValue;
            try
            {
                // DateTime is parsed with XmlConvert in round-trip mode, matching how
                // SetMetadataItem stored it, so its Kind is kept. Guid gets its own parse because
                // Guid is not IConvertible, so Convert.ChangeType cannot produce it.
                if (typeof(T) == typeof(DateTime))
                    return (T)(object)XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
                if (typeof(T) == typeof(Guid))
                    return (T)(object)new Guid(text);
                // Other types use invariant-culture conversion. An item stored from 3 as "3" comes
                // back from GetMetadataItem<int> as 3, while text such as "abc" raises
                // FormatException and yields defaultValue.
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        public void SetMetadataItem(CanvasMetadataItem item, object value)
        {
            // Null clears the item. A DateTime is stored in XmlConvert round-trip form; everything
            // else, Guid included, is stored as its invariant-culture string, which
            // GetMetadataItem parses back.
            if (value == null)
                this.items.Remove(item);
            else if (value is DateTime)
                this.items[item] = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            else
                this.items[item] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public CanvasMetadataStore Clone()
        {
            // Items and attributes are copied by value. The copy gets its own history list holding
            // the same CanvasVersion entries, and those entries cannot change after construction
            // because their setters are private.
            CanvasMetadataStore copy = new CanvasMetadataStore();
            foreach (KeyValuePair<CanvasMetadataItem, string> item in this.items)
                copy.items.Add(item.Key, item.Value);
            copy.Attributes = this.Attributes;
            copy.VersionHistory.Versions.AddRange(this.VersionHistory.Versions);
            return copy;
        }

        internal void ReadXml(XmlReader reader)
        {
            // Attributes is taken from the start tag before ReadStartElement moves past it. A
            // missing attribute means None, and a name such as "ValidateDesign" parses back from
            // what WriteXml wrote.
            this.Attributes = (CanvasAttributeFlag)Enum.Parse(typeof(CanvasAttributeFlag), reader.GetAttribute("Attributes") ?? "None");
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            while (!empty && reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.Name == "Item")
                {
                    // Item names are parsed as CanvasMetadataItem names, and an unknown name makes
                    // Enum.Parse throw ArgumentException. A repeated Item overwrites the earlier
                    // value.
                    CanvasMetadataItem item = (CanvasMetadataItem)Enum.Parse(typeof(CanvasMetadataItem), reader.GetAttribute("Name"));
                    this.items[item] = reader.ReadElementContentAsString();
                }
                else if (reader.Name == "Edit")
                {
                    // The attributes are read first, then Skip moves past the Edit element whether
                    // it is empty or has content. A missing Machine or User becomes an empty
                    // string, and entries are appended in file order, so the last one read becomes
                    // CurrentVersion.
                    this.VersionHistory.Versions.Add(new CanvasVersion(reader.GetAttribute("Machine"), reader.GetAttribute("User"), XmlConvert.ToDateTime(reader.GetAttribute("Time"), XmlDateTimeSerializationMode.RoundtripKind)));
                    reader.Skip();
                }
                else
                    reader.Skip();
            }
            if (!empty)
                reader.ReadEndElement();
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElement);
            // Flags are written by enum name, for example "None" or "ValidateDesign", which
            // ReadXml parses back.
            writer.WriteAttributeString("Attributes", this.Attributes.ToString());
            // Items are written in dictionary enumeration order; ReadXml does not depend on that
            // order.
            foreach (KeyValuePair<CanvasMetadataItem, string> item in this.items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("Name", item.Key.ToString());
                writer.WriteString(item.Value);
                writer.WriteEndElement();
            }
            foreach (CanvasVersion version in this.VersionHistory.Versions)
            {
                writer.WriteStartElement("Edit");
                writer.WriteAttributeString("Machine", version.EditorMachine);
                writer.WriteAttributeString("User", version.EditorUser);
                // Times use the round-trip format so that ReadXml restores the same DateTime kind.
                writer.WriteAttributeString("Time", XmlConvert.ToString(version.EditTime, XmlDateTimeSerializationMode.RoundtripKind));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>Who saved a workflow, where and when; the last entry is the current version.</summary>
    public class CanvasVersionHistory
    {
        private readonly List<CanvasVersion> versions = new List<CanvasVersion>();

        /// <summary>
        /// Internal, so code outside this assembly can add entries only through AddEdit.
        /// </summary>
        internal List<CanvasVersion> Versions
        {
            get { return this.versions; }
        }

        /// <summary>The latest edit; a workflow never saved counts as edited here, now.</summary>
        public CanvasVersion CurrentVersion
        {
            // With no entries, each read builds a new CanvasVersion for this machine, this user
            // and the current UTC time. It is not stored, so two reads can return different times.
            get { return this.versions.Count > 0 ? this.versions[this.versions.Count - 1] : CanvasVersion.Here(); }
        }

        /// <summary>Records a save made on this machine by the current user.</summary>
        public void AddEdit()
        {
            // The entry is stamped with DateTime.UtcNow, so EditTime is UTC for edits recorded
            // here.
            this.versions.Add(CanvasVersion.Here());
        }
    }

    public sealed class CanvasVersion
    {
        public CanvasVersion(string editorMachine, string editorUser, DateTime editTime)
        {
            // Null names become empty strings, so WriteXml always has text for the Machine and
            // User attributes.
            this.EditorMachine = editorMachine ?? string.Empty;
            this.EditorUser = editorUser ?? string.Empty;
            this.EditTime = editTime;
        }

        public string EditorMachine { get; private set; }

        public string EditorUser { get; private set; }

        public DateTime EditTime { get; private set; }

        internal static CanvasVersion Here()
        {
            return new CanvasVersion(Environment.MachineName, Environment.UserName, DateTime.UtcNow);
        }
    }
}
