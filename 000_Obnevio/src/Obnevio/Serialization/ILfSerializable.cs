using System;
using System.Xml;

namespace Obnevio.Serialization
{
    /// <summary>
    /// An object that reads and writes itself as XML. WriteXml writes one element for the object;
    /// ReadXml expects the reader on that element and leaves it on the node after its end.
    /// </summary>
    public interface ILfSerializable
    {
        void ReadXml(XmlReader reader, Version version, IServiceProvider provider);

        void WriteXml(XmlWriter writer, IServiceProvider provider);
    }

    /// <summary>
    /// Marks an object whose serialized form stands for another object (named by a using alias only).
    /// </summary>
    public interface IObjectReference
    {
    }
}
