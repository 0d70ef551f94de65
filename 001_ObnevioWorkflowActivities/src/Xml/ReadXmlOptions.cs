using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// Represents the data model for the <see cref="ReadXmlActivityProxy"/> that stores the parsing information for 
    /// reading and parsing data from an XML document.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [System.ComponentModel.Design.Serialization.DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public sealed class ReadXmlOptions : Obnevio.Serialization.ILfSerializable, ICloneable
    {
		/// <summary>
		/// Element and attribute names of the saved markup; saved workflows depend on them staying
		/// the same.
		/// </summary>
		private const string XmlElementName = "ReadXmlOptions";
		private const string XmlInputXmlElementName = "InputXml";
		private const string XmlInputXmlIsFileAttributeName = "InputXmlIsFileToken";

		private string inputXml;

        private bool inputXmlIsFileToken;
        private List<XmlParsingOptions> parsingOptionsList = new List<XmlParsingOptions>();
        private XmlNamespaceOptions namespaceOptions = new XmlNamespaceOptions();



        /// <summary>
        /// Element name to use when this class is serialized into XML
        /// </summary>
        public string ElementName
        {
            get { return ReadXmlOptions.XmlElementName; }
        }


        /// <summary>
        /// Gets or sets the an XML document represented as a string that may
        /// contain tokens
        /// </summary>
        public string InputXml
        {
            get { return inputXml; }
            set { inputXml = value; }
        }

        /// <summary>
        /// Gets or sets whether the InputXml property returns the XML document or
        /// the path to a file containing the XML document
        /// </summary>
        public bool InputXmlIsFileToken
        {
            get { return inputXmlIsFileToken; }
            set { inputXmlIsFileToken = value; }
        }

        /// <summary>
        /// Gets or sets the list of <see cref="XmlParsingOptions"/> used to parse the <see cref="InputXml"/> parameter for tokens.
        /// </summary>
        public List<XmlParsingOptions> ParsingOptionsList
        {
            get { return parsingOptionsList; }
            set { parsingOptionsList = value; }
        }


        /// <summary>
        /// Gets or sets the <see cref="XmlNamespaceOptions"/> this XML parsing option uses when parsing XML for empty namespaces.
        /// </summary>
        public XmlNamespaceOptions NamespaceOptions
        {
            get { return namespaceOptions; }
            set { namespaceOptions = value; }
        }


        /// <summary>
        /// Performs a shallow copy of the current instance.
        /// </summary>
        /// <returns>
        /// A shallow copy of this instance.
        /// </returns>
        public ReadXmlOptions Clone()
        {
            // Gives the copy a new list of cloned parsing options, so editing an option on the
            // copy leaves this instance unchanged. Other fields keep the references that
            // MemberwiseClone copied.
            ReadXmlOptions clone = (ReadXmlOptions)this.MemberwiseClone();
            clone.ParsingOptionsList = new List<XmlParsingOptions>();
            this.ParsingOptionsList.ForEach((poo) =>
            {
                clone.parsingOptionsList.Add(poo.Clone());
            });

            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }




        //
        //  Serialization.ILfSerializable Members
        //
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Both collections are replaced before anything is read, so an empty or unrecognised
            // element leaves this instance with no parsing options and default namespace options.
            this.parsingOptionsList = new List<XmlParsingOptions>();
            this.namespaceOptions = new XmlNamespaceOptions();

            if (reader.Name == ReadXmlOptions.XmlElementName)
            {
                // An empty element returns before the attribute is read, so InputXmlIsFileToken
                // keeps its earlier value.
                if (reader.IsEmptyElement)
                {
                    Serialization.XmlUtility.ReadEmptyElement(reader);
                    return;
                }

                // The attribute is read before Read moves the reader off the start tag.
                this.InputXmlIsFileToken = Serialization.XmlUtility.GetAttributeAsBoolean(reader, XmlInputXmlIsFileAttributeName, false);

                reader.Read();  // XmlParser
                if (reader.Name == XmlInputXmlElementName)
                {
                    // Children are read in the order WriteXml emits them: InputXml, then the
                    // parsing options, then the namespace options. Any other order stops at the
                    // first mismatch.
                    this.InputXml = reader.ReadElementString(XmlInputXmlElementName);
                }

                while (reader.Name == XmlParsingOptions.XmlElementName)
                {
                    // An empty ParsingOptions element is skipped without adding an option. Each
                    // path moves the reader forward, so the loop always ends.
                    if (reader.IsEmptyElement)
                    {
                        Serialization.XmlUtility.ReadEmptyElement(reader);
                        continue;
                    }
                    else
                    {
                        XmlParsingOptions po = new XmlParsingOptions();
                        po.ReadXml(reader, version, provider);
                        parsingOptionsList.Add(po);
                    }
                }

                // Namespace options are optional in the markup; without them the defaults set
                // above remain.
                if (reader.Name == XmlNamespaceOptions.XmlElementName)
                {
                    this.namespaceOptions.ReadXml(reader, version, provider);
                }

                reader.ReadEndElement();    // XmlParser
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ReadXmlOptions.XmlElementName);

            // Always writes the file flag and an InputXml element, even when the input is null, so
            // ReadXml finds the same layout every time.
            Serialization.XmlUtility.WriteAttributeString(writer, XmlInputXmlIsFileAttributeName, this.InputXmlIsFileToken);

            writer.WriteElementString(XmlInputXmlElementName, this.InputXml);

            foreach (XmlParsingOptions po in parsingOptionsList)
            {
                po.WriteXml(writer, provider);
            }

            this.namespaceOptions.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
    }
}
