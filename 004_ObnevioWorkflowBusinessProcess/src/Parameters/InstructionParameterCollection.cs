/*
 * Holds an ordered list of instruction parameters plus the collection's type and optional forms
 * information, and round-trips them through XML. ReadXml finds the Parameters child of the given
 * node, reads its Type attribute, replaces the list contents and builds each parameter through
 * InstructionParameter.CreateFromXml. SaveXml appends a Parameters element, then writes the type,
 * the forms information and each parameter in list order.
 */
namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    [System.Runtime.InteropServices.ComVisible(false)]
    public class InstructionParameterCollection : List<InstructionParameter>
    {
        /// <summary>
        /// Gets and sets a value indicating the collection type.
        /// </summary>
        public InstructionParameterCollectionType CollectionType { get; set; }

        /// <summary>
        /// Gets and sets the forms information. 
        /// </summary>
        public ObnevioFormsInformation FormsInformation { get; set; }

        public const string XmlElementName = "Parameters";
        public const string XmlAttributeType = "Type";

        public void ReadXml(XmlElement startInstructionsNode, IServiceProvider provider)
        {
            // The indexer returns only the first child element named Parameters; any further ones
            // are ignored.
            XmlElement parameterCollectionElement = startInstructionsNode[InstructionParameterCollection.XmlElementName];

            this.CollectionType = parameterCollectionElement.GetAttributeAsEnum(
                InstructionParameterCollection.XmlAttributeType, InstructionParameterCollectionType.Unknown);

            // Clearing happens before the null check, so a node with no Parameters child leaves
            // the list empty, and a second ReadXml replaces rather than appends. FormsInformation
            // is not reset here, so a value from an earlier read stays when the new XML has no
            // Form element.
            this.Clear(); //need to clear any cached values.

            if (parameterCollectionElement != null)
            {
                XmlElement formElement = parameterCollectionElement["Form"];
                if (formElement != null)
                {
                    ObnevioFormsInformation formsInformation = new ObnevioFormsInformation();
                    formsInformation.ReadXml(formElement, provider);
                    this.FormsInformation = formsInformation;
                }

                // GetElementsByTagName searches all descendants, not only direct children, so
                // every Parameter element under Parameters is read, in document order.
                foreach (XmlElement parameterElement in parameterCollectionElement.GetElementsByTagName(InstructionParameter.XmlElementName))
                {
                    // Each element's Type attribute chooses the parameter type; an unrecognized
                    // type still yields a parameter, typed Unknown.
                    InstructionParameter parameter = InstructionParameter.CreateFromXml(parameterElement, provider);

                    this.Add(parameter);
                }
            }
        }
        internal void SaveXml(XmlElement parentElement, IServiceProvider provider)
        {
            XmlElement parametersElement = parentElement.AppendElement(InstructionParameterCollection.XmlElementName);
            // The type is written as its enum name, for example Form, which ReadXml parses back
            // into the enum.
            parametersElement.SetAttribute(InstructionParameterCollection.XmlAttributeType, this.CollectionType.ToString());
            parentElement.AppendChild(parametersElement);

            // Forms information is written before the parameters. ReadXml locates Form by name, so
            // its position does not matter when reading.
            if (this.FormsInformation != null)
            {
                this.FormsInformation.SaveXml(parametersElement, provider);
            }

            foreach (InstructionParameter parameter in this)
            {
                // Each parameter appends its own Parameter element under Parameters, preserving
                // list order.
                parameter.SaveXml(parametersElement, provider);
            }
        }
    }
}
