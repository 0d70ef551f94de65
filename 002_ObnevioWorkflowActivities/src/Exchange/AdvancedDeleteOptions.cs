/*
 * Holds one delete setting, the delete method, and moves it to and from a single XML element whose
 * one attribute carries the enum value. ReadXml acts only when the reader is already on that
 * element, so the caller must position the reader first. Clone returns a shallow copy, which fully
 * copies this object because its only field is an enum.
 */
using System;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Bundles the advanced delete options for <see cref="DeleteExchangeItemActivity"/> in a single object.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class AdvancedDeleteOptions : ICloneable, ILfSerializable
    {
        private const string XmlAttributeDeleteMethod = "DeleteMethod";
        private const string XmlElement = "AdvancedDeleteOptions";
        // persisted properties
        private DeleteMethod deleteMethod;
        
        public DeleteMethod DeleteMethod
        {
            get { return deleteMethod; }
            set { deleteMethod = value; }
        }
        #region ILfSerializable Members

        public void ReadXml(System.Xml.XmlReader reader, Version version, System.IServiceProvider provider)
        {
            // On any other element nothing is read and deleteMethod keeps its current value.
            if (reader.Name == XmlElement)
            {
                // A missing attribute yields SoftDelete rather than an error.
                deleteMethod = XmlUtility.GetAttributeAsEnum<DeleteMethod>(reader, XmlAttributeDeleteMethod,
                    DeleteMethod.SoftDelete);
                XmlUtility.ReadEmptyElement(reader);
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElement);
            XmlUtility.WriteAttributeString(writer, XmlAttributeDeleteMethod, deleteMethod);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        public AdvancedDeleteOptions Clone()
        {
            return (AdvancedDeleteOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion
    }
}
