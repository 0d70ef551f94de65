namespace Obnevio.Workflow.Activities.MovePage
{
    using Obnevio.Serialization;
    using System;
    using System.Workflow.ComponentModel;
    using System.Xml;

    /// <summary>
    /// Results for task
    /// </summary>
    [Serializable]
    public class MovePageTaskResults : ILfSerializable
    {
        /// <summary>
        /// Name of xml attribute that holds the number of pages that were moved.
        /// </summary>
        public const string XmlAttributeMovedPagesCount = "MovedPagesCount";

        /// <summary>
        /// Name of xml element the contains the results.
        /// </summary>
        public const string XmlElementName = "MovePageTaskResults";        

        #region Public Properties

        /// <summary>
        /// Number of pages that were moved.
        /// </summary>
        public int MovedPagesCount
        {
            get { return movedPagesCount; }
            set { movedPagesCount = value; }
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
            // Unlike the rename result, a wrong element is reported through the utility rather
            // than skipped silently.
            if (reader.Name != XmlElementName)
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
                return;
            }

            // The count is held as an attribute on an empty element, for example
            // <MovePageTaskResults MovedPagesCount="3"/>.
            movedPagesCount = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeMovedPagesCount);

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
            // Written as an attribute so ReadXml can read it and consume an empty element.
            XmlUtility.WriteAttributeString(writer, XmlAttributeMovedPagesCount, movedPagesCount);            
            writer.WriteEndElement();
        }

        #endregion

        private int movedPagesCount;
    }
}
