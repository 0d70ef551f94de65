/*
 * Holds the settings for a start-forms-process task and round-trips them through XML. WriteXml
 * emits one StartFormsProcessTaskOptions element. The business process id, file directory and
 * initiator name, SID and email go in as attributes, followed by a ServerName child and a
 * Variables list. ReadXml consumes exactly that layout in the same order. The web service
 * reference is kept apart: it is set only through SetWebService and is neither written nor read,
 * so after deserialization it stays at whatever it was until SetWebService is called.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    public class StartFormsProcessTaskOptions : ITaskOptionsSerialize
    {
        public const string XmlElementName = "StartFormsProcessTaskOptions";
        public const string XmlElementServerName = "ServerName";
        public const string XmlElementVariables = "Variables";
        public const string XmlAttributeFileDirectory = "FileDirectory";
        public const string XmlAttributeBusinessProcessId = "BusinessProcessId";
        public const string XmlAttributeInitiatorName = "InitiatorName";
        public const string XmlAttributeInitiatorSID = "InitiatorSID";
        public const string XmlAttributeInitiatorEmail = "InitiatorEmail";

        /// <summary>
        /// Starts as an empty list, so a fresh instance writes an empty Variables list rather than
        /// needing one assigned first.
        /// </summary>
        List<StartFormsProcessVariable> variables = new List<StartFormsProcessVariable>();
        private WebServiceProperties webService;
        private string serverName;
        private string businessProcessId;
        private string fileDirectory;
        private string initiatorName;
        private string initiatorSID;
        private string initiatorEmail;

        public string ElementName { get { return XmlElementName; } }
        public List<StartFormsProcessVariable> Variables { get { return this.variables; } set { this.variables = value; } }
        public string BusinessProcessId { get { return this.businessProcessId; } set { this.businessProcessId = value; } }
        public string ServerName { get { return this.serverName; } set { this.serverName = value; } }
        public string FileDirectory { get { return this.fileDirectory; } set { this.fileDirectory = value; } }
        public string InitiatorName { get { return this.initiatorName; } set { this.initiatorName = value; } }
        public string InitiatorSID { get { return this.initiatorSID; } set { this.initiatorSID = value; } }
        public string InitiatorEmail { get { return this.initiatorEmail; } set { this.initiatorEmail = value; } }
        internal WebServiceProperties WebService { get { return this.webService; } }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // Attributes have to be written before any child element; their order among themselves
            // does not matter to ReadXml, which looks each one up by name.
            writer.WriteAttributeString(XmlAttributeBusinessProcessId, this.businessProcessId);
            writer.WriteAttributeString(XmlAttributeFileDirectory, this.fileDirectory);
            writer.WriteAttributeString(XmlAttributeInitiatorEmail, this.initiatorEmail);
            writer.WriteAttributeString(XmlAttributeInitiatorName, this.initiatorName);
            writer.WriteAttributeString(XmlAttributeInitiatorSID, this.initiatorSID);
            // ServerName must be the first child element because ReadXml takes the first child's
            // content by position, without checking its name.
            writer.WriteElementString(XmlElementServerName, this.ServerName);

            // Write variables
            XmlUtility.WriteList(writer, this.variables, XmlElementVariables, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read while the reader still sits on the start tag, since
                // ReadStartElement moves past it; a missing attribute leaves the field null.
                this.fileDirectory = reader.GetAttribute(XmlAttributeFileDirectory);
                this.businessProcessId = reader.GetAttribute(XmlAttributeBusinessProcessId);

                this.initiatorEmail = reader.GetAttribute(XmlAttributeInitiatorEmail);
                this.initiatorName = reader.GetAttribute(XmlAttributeInitiatorName);
                this.initiatorSID = reader.GetAttribute(XmlAttributeInitiatorSID);

                // From here the reads are positional: ServerName content first, then the Variables
                // list, matching the order WriteXml uses.
                reader.ReadStartElement(XmlElementName);
                this.serverName = reader.ReadElementContentAsString();
    
                this.variables = XmlUtility.ReadList<StartFormsProcessVariable>(reader, XmlElementVariables, version, provider);
                // Consumes the closing tag so the reader is left just after this element for the
                // next reader.
                reader.ReadEndElement();
                return;
            }

            // Reached only when the reader is not positioned on a StartFormsProcessTaskOptions
            // element.
            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
        }

        internal void SetWebService(WebServiceProperties webService)
        {
            this.webService = webService;
        }
    }
}
