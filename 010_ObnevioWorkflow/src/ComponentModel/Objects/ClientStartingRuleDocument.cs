/*
 * Converts a business process starting rule to an XML document and back. ConstructXmlDocument
 * writes the ids, names and location as attributes of one root element, and writes each nested
 * document as the text of its own child element. ParseDocument reads them back under the same
 * names, so both methods must change together or saved rules read back empty or null.
 */
using System.Xml;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// The starting rule of a business process as the server keeps it for a workflow: which process
    /// in which repository, and the process's security policy, definition and starting instructions
    /// (each an XML document of its own).
    /// </summary>
    public class ClientStartingRuleDocument : XmlDocumentBase
    {
        public const string XmlElementName = "ClientStartingRule";

        public int BusinessProcessId { get; set; }
        public string BusinessProcessName { get; set; }
        public string ObnevioRepository { get; set; }
        public string ObnevioRepositoryId { get; set; }
        public string ObnevioServer { get; set; }
        public string SecurityPolicyDocument { get; set; }
        public string DefinitionDocument { get; set; }
        public string StartingInstructionsDocument { get; set; }

        protected override void ConstructXmlDocument(XmlDocument document)
        {
            XmlElement root = document.CreateElement(XmlElementName);
            document.AppendChild(root);
            root.SetAttribute("BusinessProcessId", BusinessProcessId);
            // A null string is written as an empty attribute, so after a round trip it reads back
            // as an empty string, not null.
            root.SetAttribute("BusinessProcessName", BusinessProcessName ?? string.Empty);
            root.SetAttribute("Repository", ObnevioRepository ?? string.Empty);
            root.SetAttribute("RepositoryId", ObnevioRepositoryId ?? string.Empty);
            root.SetAttribute("Server", ObnevioServer ?? string.Empty);
            // The nested XML is stored as escaped text rather than as child markup, so it need not
            // be well formed and reads back unchanged through InnerText.
            AppendText(root, "SecurityPolicy", SecurityPolicyDocument);
            AppendText(root, "Definition", DefinitionDocument);
            AppendText(root, "StartInstructions", StartingInstructionsDocument);
        }

        protected override void ParseDocument(XmlDocument document)
        {
            // The indexer finds the first child element of the document with this name, so a
            // document with another root element is rejected.
            XmlElement root = document[XmlElementName];
            if (root == null)
                throw new XmlException("The xml document was incorrect.");
            BusinessProcessId = root.GetAttributeAsInt32("BusinessProcessId", 0);
            BusinessProcessName = root.GetAttribute("BusinessProcessName");
            ObnevioRepository = root.GetAttribute("Repository");
            ObnevioRepositoryId = root.GetAttribute("RepositoryId");
            ObnevioServer = root.GetAttribute("Server");
            // A missing child element leaves the property null, which matches AppendText: it
            // writes no element for a null document, while an empty one round-trips as empty.
            SecurityPolicyDocument = root["SecurityPolicy"]?.InnerText;
            DefinitionDocument = root["Definition"]?.InnerText;
            StartingInstructionsDocument = root["StartInstructions"]?.InnerText;
        }

        private static void AppendText(XmlElement root, string name, string xml)
        {
            if (xml != null)
                root.AppendElement(name).InnerText = xml;
        }
    }
}
