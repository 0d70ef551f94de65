using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// Represents a collection of HTTP headers.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class HttpHeaderCollection : List<HttpHeader>, ILfSerializable, ICloneable, IEquatable<HttpHeaderCollection>
    {
        /// <summary>
        /// The name of the Xml element for this object.
        /// </summary>
        public const string XmlElementName = "HttpHeaderCollection";

        /// <summary>
        /// Creates a new instance of <see cref="HttpHeaderCollection"/>
        /// </summary>
        public HttpHeaderCollection()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="HttpHeaderCollection"/>
        /// </summary>
        /// <param name="array">An array of serialized <see cref="HttpHeader"/> objects.</param>
        public HttpHeaderCollection(string[] array)
            : base()
        {
            for (int i = 0; i < array.Length; i++)
            {
                HttpHeader header = new HttpHeader();

                // Each array entry holds one header's own XML, in the format that ToArray
                // produces.
                header.LoadXml(array[i], HttpHeader.XmlElementName);

                base.Add(header);
            }
        }

        #region ICloneable Members
        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public HttpHeaderCollection Clone()
        {
            // Each header is cloned, so editing a header in the copy does not change the original.
            HttpHeaderCollection newObject = new HttpHeaderCollection();

            foreach (HttpHeader entry in this)
            {
                newObject.Add(entry.Clone());
            }

            return newObject;
        }
        #endregion

        #region IEquatable<HttpHeaderCollection> Members

        public bool Equals(HttpHeaderCollection other)
        {
            // Order matters: the same headers in a different order compare as unequal. other must
            // not be null.
            if (other.Count != Count)
            {
                return false;
            }

            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Loads the object from an xml element.
        /// </summary>
        /// <param name="reader">The source Xml reader.</param>
        /// <param name="version">The version of the object.</param>
        /// <param name="provider">The service provider.</param>
        /// <exception cref="System.NullReferenceException">Thrown when the xml reader is null.</exception>
        /// <exception cref="XmlException">Thrown when there is something wrong reading from the xml.</exception>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(XmlElementName);

                    // A non-empty element is assumed to start with an HttpHeader child. Headers
                    // are added after any already in the collection.
                    do
                    {
                        HttpHeader header = new HttpHeader();

                        // HttpHeader.ReadXml consumes its element, which moves the reader on to
                        // the next sibling before the while condition is checked.
                        header.ReadXml(reader, version, provider);

                        Add(header);
                    }
                    while (reader.Name == HttpHeader.XmlElementName);

                    reader.ReadEndElement();
                }
                else
                {
                    XmlUtility.ReadEmptyElement(reader, null);
                }
            }
        }

        /// <summary>
        /// Converts the collection to a string Array.
        /// </summary>
        /// <returns>The serialized headers.</returns>
        public string[] ToArray()
        {
            // ToArray is the reverse of the string[] constructor: each header becomes its own XML
            // string.
            string[] array = new string[Count];
            int i = 0;

            foreach (HttpHeader header in this)
            {
                array[i] = (header as ILfSerializable).SaveXml();
                i++;
            }

            return array;
        }

        /// <summary>
        /// Saves the object to an xml element.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            foreach (HttpHeader entry in this)
            {
                entry.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }
        #endregion
    }
}
