using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Describes an action -- adding watermarks, stamping pages, mail merging etc.-- to be
    /// taken upon a document.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public abstract class ManipulationItem : ILfSerializable
    {
        /// <summary>
        /// Attribute name shared by ReadBaseAttributes and WriteBaseAttributes; renaming it stops
        /// older saved XML from restoring Order.
        /// </summary>
        public const String XmlAttributeOrder = "Order";

        private int order;

        /// <summary>
        /// Reads from the given <paramref name="reader"/>, deserializing this instance
        /// of ManipulationItem.
        /// </summary>
        /// <param name="reader">The reader to use when deserializing.</param>
        /// <param name="version">Newest version of activities assembly used to deserialize the component during runtime</param>
        /// <param name="provider">The service provider available for use during deserialization</param>
        public abstract void ReadXml(XmlReader reader, Version version, IServiceProvider provider);

        /// <summary>
        /// Writes out a polymorphic representation of this instance to the given <see cref="XmlWriter"/>
        /// <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The writer to write this instance out to</param>
        /// <param name="provider">The service provider available for use during serialization</param>
        public abstract void WriteXml(XmlWriter writer, IServiceProvider provider);

        /// <summary>
        /// Gets or sets an integer describing the order the manipulation of the parent 
        /// </summary>
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// Subclasses call this while the reader is still on their start element, before consuming
        /// it, because the attributes are read from the current node.
        /// </summary>
        protected virtual void ReadBaseAttributes(XmlReader reader, 
            Version version, IServiceProvider provider)
        {
            // A missing Order attribute falls back to int.MaxValue, so an item saved without one
            // sorts after every item that has an explicit order.
            Order = reader.GetAttributeAsInt32(XmlAttributeOrder, int.MaxValue);
        }

        /// <summary>
        /// Must be called right after WriteStartElement and before any child content, since
        /// attributes can only be written while the start tag is open.
        /// </summary>
        protected virtual void WriteBaseAttributes(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteAttributeString(XmlAttributeOrder, Order);
        }

    }
}
