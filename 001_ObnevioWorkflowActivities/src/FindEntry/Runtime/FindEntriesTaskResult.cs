/*
 * Carries the outcome of a find-entries task, a count and an output file path, and serializes them
 * as a Count element followed by a File element inside FindEntriesTaskResult.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    [Serializable]
	public class FindEntriesTaskResult : ILfSerializable
	{
        /// <summary>
        /// The xml element name for the task result
        /// </summary>
        public const string XmlElementName = "FindEntriesTaskResult";

        private int count;

        private string outputFile;

        public int Count
		{
			get 
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

        public string OutputFile
        {
            get
            {
                return this.outputFile;
            }
            set
            {
                this.outputFile = value;
            }
        }

        /// <summary>
        /// Reads the two children by position without checking their names, so their order must
        /// match WriteXml. A null OutputFile comes back as an empty string. Nothing is read unless
        /// the reader is on the result element.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                count = reader.ReadElementContentAsInt();
                outputFile = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteElementString(writer, "Count", count);
            writer.WriteElementString("File", outputFile);

            writer.WriteEndElement();
        }
    }
}
