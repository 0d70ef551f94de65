/*
 * Holds the delete path and the FullDelete flag, which defaults to true. Both round-trip as an
 * Options element that carries a FullDelete attribute and a single Path child.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Files
{
	/// <summary>
	/// This class is used to persist the activity's settings.
	/// </summary>
	[Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class DeleteWFFileOptions: ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlAttributeFullDelete = "FullDelete";
        public const string XmlElementPath = "Path";

        private string path;
        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        public bool FullDelete
        {
            get { return this.fullDelete; }
            set { this.fullDelete = value; }
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // On any other element nothing is consumed, so defaults or earlier values stay.
            if (reader.Name == DeleteWFFileOptions.XmlElementName)
            {
                this.fullDelete = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeFullDelete);
                // Read the base node
                reader.Read();

                // Reads the first child by position, not by name, so it relies on WriteXml having
                // written Path as the only child.
                path = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeFullDelete, fullDelete);

            writer.WriteElementString(XmlElementPath, path);

            writer.WriteEndElement();
        }

        public DeleteWFFileOptions Clone()
        {
            // Shallow copy. The fields are a string and a bool, so the copy shares nothing mutable
            // with the original.
            return (DeleteWFFileOptions)MemberwiseClone();
        }

        private bool fullDelete = true;
    }
}
