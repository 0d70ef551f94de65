using System;
using System.Collections.Generic;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// A <see cref="List{XmlNamespace}"/> that contains collections of XmlNamespaces
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class XmlNamespaceCollection : List<XmlNamespace>
    {
        /// <summary>
        /// Creates a new <see cref="XmlNamespaceCollection"/> instance
        /// </summary>
        public XmlNamespaceCollection()
            : base()
        {}

        /// <summary>
        /// Creates a new <see cref="XmlNamespaceCollection"/> instance from a range of <see cref="XmlNamespace"/> items.
        /// </summary>
        /// <param name="range"><see cref="XmlNamespace"/> items to be initially loaded into the collection.</param>
        public XmlNamespaceCollection(IEnumerable<XmlNamespace> range)
            : base(range)
        { }

        /// <summary>
        /// Creates a copy of the collection that holds copies of its namespaces.
        /// </summary>
        public XmlNamespaceCollection Clone()
        {
            return new XmlNamespaceCollection(ConvertAll(item => item.Clone()));
        }
    }
}
