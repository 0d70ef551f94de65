/*
 * Holds the read-JSON settings: the input string, a flag saying whether that input is a file
 * token, and an ordered list of JsonParsingOptions. It saves them as a ReadJsonOptions element
 * with an InputJsonIsFileToken attribute, an InputJson child and one child per option. Clone
 * copies the option list deeply, so changes made while the activity runs do not reach the
 * configured instance. ReadXml expects the reader to be on the ReadJsonOptions start tag and moves
 * it past the matching end tag.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.Json
{
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [System.ComponentModel.Design.Serialization.DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer))]
    public sealed class ReadJsonOptions : ILfSerializable, ICloneable
    {
        private const string XmlElementJson = "ReadJsonOptions";
        private const string XmlElementJsonInput = "InputJson";
        private const string XmlAttributeInputIsFile = "InputJsonIsFileToken";
        public string ElementName
        {
            get
            {
                return XmlElementJson;
            }
        }

        //Element in XML
        private string inputJson;
        /// <summary>
        /// The runtime activity sets this when the resolved input is a file bookmark; InputJson
        /// then holds the workflow path.
        /// </summary>
        private bool inputJsonIsFileToken;
        public string InputJson
        {
            get { return inputJson; }
            set { inputJson = value; }
        }
        public bool InputJsonIsFileToken
        {
            get { return inputJsonIsFileToken; }
            set { inputJsonIsFileToken = value; }
        }

        /// <summary>
        /// Starts as an empty list, but the setter accepts null.
        /// </summary>
        private List<JsonParsingOptions> parsingOptionsList = new List<JsonParsingOptions>();
        public List<JsonParsingOptions> ParsingOptionsList
        {
            get { return parsingOptionsList; }
            set { parsingOptionsList = value; }
        }
        /// <summary>
        /// Returns a copy of the object
        /// </summary>
        public ReadJsonOptions Clone()
        {
            // MemberwiseClone copies the strings and the flag. The list is then rebuilt from
            // clones, so the copy shares neither the list nor its option objects with the
            // original.
            var newInstance = (ReadJsonOptions)this.MemberwiseClone();
            newInstance.ParsingOptionsList = new List<JsonParsingOptions>();
            this.parsingOptionsList.ForEach(a => newInstance.parsingOptionsList.Add(a.Clone()));

            return newInstance;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The list is reset first, so a wrong element or an empty one leaves an empty list.
            // InputJson and the flag keep their previous values in those cases.
            parsingOptionsList = new List<JsonParsingOptions>();

            if (reader.Name != XmlElementJson)
                return;

            //if it is empty, just return now 
            if (reader.IsEmptyElement)
            {
                XmlUtility.ReadEmptyElement(reader, null);
                return;
            }

            // The attribute must be read before Read() moves off the start tag; if it is missing,
            // the value is false.
            this.InputJsonIsFileToken = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeInputIsFile, false);
            reader.Read();

            // The InputJson child is optional; when it is absent, InputJson keeps its previous
            // value.
            if (reader.Name == XmlElementJsonInput)
                this.InputJson = reader.ReadElementString(XmlElementJsonInput);

            // The loop moves forward only because JsonParsingOptions.ReadXml and ReadEmptyElement
            // each consume their element.
            while (reader.Name == "ParsingOptions")
            {
                //if it is empty, just skip this one and continue 
                if (reader.IsEmptyElement)
                {
                    // Empty ParsingOptions elements add no entry, so the list can hold fewer
                    // options than there are elements.
                    XmlUtility.ReadEmptyElement(reader, null);
                    continue;
                }

                var parsingOption = new JsonParsingOptions();
                parsingOption.ReadXml(reader, version, provider);

                parsingOptionsList.Add(parsingOption);
            }
            // ReadEndElement throws XmlException if anything other than the closing tag follows
            // the last ParsingOptions element.
            reader.ReadEndElement(); //end of ReadJsonOptions
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementJson);
            XmlUtility.WriteAttributeString(writer, XmlAttributeInputIsFile, this.InputJsonIsFileToken);

            // InputJson is always written. A null value is written as an empty element, which
            // ReadElementString reads back as an empty string, not as null.
            writer.WriteElementString(XmlElementJsonInput, this.InputJson);

            foreach (var option in parsingOptionsList)
            {
                option.WriteXml(writer, provider);
            }

            writer.WriteEndElement();
        }
    }
}
