using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>
    /// An object that a workflow keeps on its root activity and that its activities name by
    /// internal id (a connection profile, a web service, an attached file...).
    /// </summary>
    public interface IAttachedProperty
    {
        string InternalId { get; set; }

        string Name { get; set; }
    }

    /// <summary>
    /// An attached property that stands for an object of the workflow server (its id there and its
    /// kind), linked to the workflow when it is published.
    /// </summary>
    public interface ILinkedProperty : IAttachedProperty
    {
        int Id { get; set; }

        WorkflowExternalObjectType ObjectType { get; }
    }

    /// <summary>
    /// The attached properties of one kind that a workflow holds, kept on the root activity under
    /// the dependency property named <see cref="Name"/>.
    /// </summary>
    public interface IAttachedPropertyCollection : IEnumerable
    {
        string Name { get; }

        int Count { get; }

        IAttachedProperty GetProperty(string internalId);

        void Add(IAttachedProperty property);

        bool Remove(string internalId);
    }

    public interface IAttachedPropertyCollection<T> : IAttachedPropertyCollection, IEnumerable<T>
        where T : IAttachedProperty
    {
        new T GetProperty(string internalId);

        void Add(T property);

        /// <summary>The internal id of the item used where none is named: the first.</summary>
        string DefaultInternaId { get; }
    }

    /// <summary>
    /// What holds a workflow's attached property collections (its root activity), by collection name.
    /// </summary>
    public interface IAttachedPropertyContainer
    {
        IAttachedPropertyCollection GetAttachedPropertyContainer(string name);

        void SetAttachedPropertyContainer(string name, IAttachedPropertyCollection collection);
    }

    /// <summary>An activity that uses one attached property of T, named by its internal id.</summary>
    public interface IAttachedPropertyActivity<T>
        where T : IAttachedProperty
    {
        string AttachedPropertyId { get; set; }
    }

    /// <summary>An activity that uses further attached properties of T besides its own one.</summary>
    public interface IAdditionalAttachedProperty<T>
        where T : IAttachedProperty
    {
        string[] AdditionalAttachedPropertyIds { get; }
    }

    /// <summary>An activity that can point its uses of one attached property of T at another.</summary>
    public interface IReassignAttachedProperties<T>
        where T : IAttachedProperty
    {
        bool ReassignProperty(string oldPropertyId, string newPropertyId);
    }

    /// <summary>The kinds of attached property collections a workflow holds.</summary>
    public enum AttachedPropertyType
    {
        ConnectionProfile,
        WebService,
        Attachment,
        Certificate,
        TrusteeDirectory,
        Trustee,
        FolderMap,
        ProcessRole,
        DataSource,
        EmailServer,
        DistributedProcessingServer
    }

    /// <summary>
    /// Base of the linked attached properties: the server object's id (-1 while not stored), the
    /// internal id the activities use, and its name; written as one element with these as attributes.
    /// </summary>
    [Serializable]
    public abstract class LinkedPropertyBase : ILinkedProperty, ILfSerializable
    {
        protected LinkedPropertyBase()
        {
            this.InternalId = Guid.NewGuid().ToString();
            this.Id = -1;
        }

        public int Id { get; set; }

        public string InternalId { get; set; }

        public string Name { get; set; }

        public abstract WorkflowExternalObjectType ObjectType { get; }

        protected virtual string ElementName
        {
            get { return this.GetType().Name; }
        }

        public override string ToString()
        {
            return this.Name ?? string.Empty;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(this.ElementName);
            writer.WriteAttributeString("Id", XmlConvert.ToString(this.Id));
            writer.WriteAttributeString("InternalId", this.InternalId ?? string.Empty);
            writer.WriteAttributeString("Name", this.Name ?? string.Empty);
            this.WriteAttributes(writer);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != this.ElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, this.ElementName, true);
            this.Id = XmlUtility.GetAttributeAsInt32(reader, "Id", -1);
            this.InternalId = reader.GetAttribute("InternalId");
            this.Name = reader.GetAttribute("Name");
            this.ReadAttributes(reader);
            reader.Skip();
        }

        /// <summary>Writes the attributes a kind of property adds.</summary>
        protected virtual void WriteAttributes(XmlWriter writer)
        {
        }

        protected virtual void ReadAttributes(XmlReader reader)
        {
        }
    }

    /// <summary>
    /// The attached properties of T of a workflow, in the order they were added; written as the
    /// element <see cref="Name"/> holding one element per property.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(LfSerializableConverter))]
    public abstract class AttachedPropertyCollection<T> : IAttachedPropertyCollection<T>, ILfSerializable
        where T : IAttachedProperty, ILfSerializable, new()
    {
        private readonly List<T> items = new List<T>();

        public abstract string Name { get; }

        public int Count
        {
            get { return this.items.Count; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
        }

        public T GetProperty(string internalId)
        {
            return this.items.Find(item => string.Equals(item.InternalId, internalId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The property of that internal id; null for an empty id (no default is taken for it).</summary>
        public T GetPropertyNoDefaultForEmptyId(string internalId)
        {
            return string.IsNullOrEmpty(internalId) ? default(T) : this.GetProperty(internalId);
        }

        public T Find(string internalId)
        {
            return this.GetProperty(internalId);
        }

        IAttachedProperty IAttachedPropertyCollection.GetProperty(string internalId)
        {
            return this.GetProperty(internalId);
        }

        public string DefaultInternaId
        {
            get { return this.items.Count == 0 ? null : this.items[0].InternalId; }
        }

        public T GetPropertyByName(string name)
        {
            return this.items.Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(T property)
        {
            this.items.Add(property);
        }

        void IAttachedPropertyCollection.Add(IAttachedProperty property)
        {
            this.Add((T)property);
        }

        public bool Remove(string internalId)
        {
            return this.items.RemoveAll(item => string.Equals(item.InternalId, internalId, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public bool ContainsProperty(string internalId)
        {
            return this.GetProperty(internalId) != null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(this.Name);
            foreach (T item in this.items)
                item.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.items.Clear();
            if (reader.Name != this.Name)
                XmlUtility.ThrowUnexpectedElementError(reader, this.Name, true);
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                T item = new T();
                item.ReadXml(reader, version, provider);
                this.items.Add(item);
            }
            reader.ReadEndElement();
        }
    }

    /// <summary>
    /// Lets workflow markup carry an object that writes itself (an attached property collection,
    /// the business-process options) as its XML text.
    /// </summary>
    public class LfSerializableConverter : TypeConverter
    {
        private readonly Type type;

        public LfSerializableConverter(Type type)
        {
            this.type = type;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ILfSerializable serializable = value as ILfSerializable;
            if (destinationType != typeof(string) || serializable == null)
                return base.ConvertTo(context, culture, value, destinationType);
            using (StringWriter text = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    serializable.WriteXml(writer, null);
                return text.ToString();
            }
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // An empty text is no value, as the property holds before it is set.
            if (text.Length == 0)
                return null;
            ILfSerializable read = (ILfSerializable)Activator.CreateInstance(this.type);
            using (XmlReader reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                reader.MoveToContent();
                read.ReadXml(reader, null, null);
            }
            return read;
        }
    }
}
