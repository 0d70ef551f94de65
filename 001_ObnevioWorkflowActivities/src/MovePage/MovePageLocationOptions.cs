namespace Obnevio.Workflow.Activities.MovePage
{
    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using System;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Design;
    using System.Xml;

    /// <summary>
    /// Options for Location of Move Page target.
    /// </summary>
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    public class MovePageLocationOptions : ICloneable, ILfSerializable
    {
        /// <summary>
        /// The XmlElementName.
        /// </summary>
        public const string XmlElementName = "LocationOptions";

        /// <summary>
        /// The XmlAttributePageLocation.
        /// </summary>
        public const string XmlAttributePageLocation = "PageLocation";

        /// <summary>
        /// The XmlAttributeInsertionIndex.
        /// </summary>
        public const string XmlAttributeInsertionIndex = "Index";

        private MovePageLocation pageLocation = MovePageLocation.Append;
        /// <summary>
        /// Defaults to append with index "0"; the index is a string so it can hold tokens until run
        /// time.
        /// </summary>
        private string pageInsertIndex = (0).ToString();

        #region public properties
        /// <summary>
        /// The Page Location option (Prepend, Append or Insert)
        /// </summary>
        public MovePageLocation PageLocation
        {
            get { return pageLocation; }
            set { pageLocation = value; }
        }

        /// <summary>
        /// The Page Insert index 
        /// </summary>
        public string  PageInsertIndex
        {
            get { return pageInsertIndex; }
            set { pageInsertIndex = value; }
        }
        #endregion

        #region ICloneable Members
        
        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public MovePageLocationOptions Clone()
        {
            // A shallow copy is enough because the fields are an enum and an immutable string.
            return (MovePageLocationOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads xml and initializes the state of this object.
        /// </summary>
        /// <param name="reader">The xml reader instance.</param>
        /// <param name="version">The version of the serialized data.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Element name matching ignores case, unlike the other readers shown.
            if (!string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            pageLocation = XmlUtility.GetAttributeAsEnum<MovePageLocation>(reader, XmlAttributePageLocation);
            // A missing Index attribute gives null here.
            pageInsertIndex = reader.GetAttribute(XmlAttributeInsertionIndex);

            XmlUtility.ReadEmptyElement(reader);
        }

        /// <summary>
        /// Writes the xml represenation of of this object's state.
        /// </summary>
        /// <param name="writer">The xml writer instance.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);         
            XmlUtility.WriteAttributeString(writer, XmlAttributePageLocation, this.pageLocation);
            writer.WriteAttributeString(XmlAttributeInsertionIndex, this.pageInsertIndex);
            writer.WriteEndElement();
        }

        #endregion
    }
}
