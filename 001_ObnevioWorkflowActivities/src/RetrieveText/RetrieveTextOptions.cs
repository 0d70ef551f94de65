/*
 * Holds the two Retrieve Text settings, the page range and whether the text token is multi-valued,
 * and saves them as a single empty "Options" element with two attributes. ReadXml takes the
 * attributes back, and a missing flag counts as false. Any other element makes ReadXml throw an
 * unexpected-element error. Both Clone methods return a memberwise copy.
 */
namespace Obnevio.Workflow.Activities.RetrieveText
{
    using System;
    using System.Xml;

    using Obnevio.ComponentModel;
    using Obnevio.Serialization;

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class RetrieveTextOptions: ILfSerializable, ICloneable
    {
        #region XML Create Names
        /// <summary>
        /// The options are saved as attributes of one element, not as child elements.
        /// </summary>
        public const String XmlElementName = "Options";
        public const String XmlAttributePageRange = "PageRange";
        public const String XmlAttributeMultiValued = "MultiValued";
        #endregion

        /// <summary>
        /// Starts empty. ReadXml can replace it with null when the PageRange attribute is missing,
        /// because XmlReader.GetAttribute returns null in that case.
        /// </summary>
        private string pageRange = String.Empty;
        public bool CreateMultiValuedToken
        {
            get { return createMultivaluedToken; }
            set { createMultivaluedToken = value; }
        }
        private bool createMultivaluedToken;
        public string PageRange
        {
            get { return pageRange; }
            set { pageRange = value; }
        }

        #region IClonable Members

        /// <summary>
        /// A memberwise copy is enough because the class only holds a string and a bool.
        /// </summary>
        public RetrieveTextOptions Clone()
        {
            return (RetrieveTextOptions)this.MemberwiseClone();
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                PageRange = reader.GetAttribute(XmlAttributePageRange);
                // An options element with no MultiValued attribute reads as false.
                CreateMultiValuedToken = reader.GetAttributeAsBoolean(XmlAttributeMultiValued, false);
                reader.ReadEmptyElement();
                return;
            }
            reader.ThrowUnexpectedElementError(XmlElementName);
        }

        /// <summary>
        /// Writes only attributes inside the element, which matches ReadXml reading attributes and
        /// then consuming an empty element.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributePageRange, PageRange);
            writer.WriteAttributeString(XmlAttributeMultiValued, CreateMultiValuedToken);
            writer.WriteEndElement();
        }

        #endregion
    }
}
