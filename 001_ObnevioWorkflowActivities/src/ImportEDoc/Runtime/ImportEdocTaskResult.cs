using System;
using System.Drawing.Design;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.ImportEDoc.Runtime
{
    /// <summary>
    /// This is the serializable class that contains the results of an importEdoc operation.
    /// </summary>
    [Serializable]
    public class ImportEdocTaskResult : ILfSerializable
    {
        /// <summary>
        /// The result carries no data; the element is written empty.
        /// </summary>
        public const string XmlElementName = "ImportEdocResult";
        #region ILfSerializable Members

        /// <summary>
        /// Reads the lf xml representation of this object into the properties of this object.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, System.IServiceProvider provider)
        {
            if (reader.Name == ImportEdocTaskResult.XmlElementName)
            {
                // Moves past the start element.
                reader.Read();
                // Check to see if we were able to read the file properly if the entire element was skipped.
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name == ImportEdocTaskResult.XmlElementName)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, ImportEdocTaskResult.XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the lf xml representation of this object into the writer as xml.
        /// </summary>
        /// <remarks>The WriteXml method should write out the current XML object, without regard for the parent XML element.
        /// To have the model properly saved within an xml file, the model should be written within the Innner and Ending part of the XmlElementName tags.</remarks>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            // Writes an empty element that ReadXml accepts.
            writer.WriteStartElement(ImportEdocTaskResult.XmlElementName);
            writer.WriteEndElement();
        }

        #endregion
    }
}
