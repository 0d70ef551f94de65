using System.Xml;
using System.Xml.Linq;

namespace Obnevio.Workflow.UI.FieldControls
{
    /// <summary>
    /// A workflow server object (an attachment) as a field value names it: the XML of one element with the
    /// object's InternalId and DisplayName. Text that is not such XML names no object (InternalId is null).
    /// </summary>
    public class WorkflowServerObjectField
    {
        public WorkflowServerObjectField(string xml)
        {
            try
            {
                XElement element = XElement.Parse(xml ?? string.Empty);
                InternalId = (string)element.Attribute("InternalId");
                DisplayName = (string)element.Attribute("DisplayName");
                Id = (int?)element.Attribute("Id") ?? -1;
            }
            catch (XmlException)
            {
            }
        }

        public string InternalId { get; set; }

        public string DisplayName { get; set; }

        /// <summary>The server's id of the object; -1 when the XML gives none.</summary>
        public int Id { get; set; } = -1;

        /// <summary>The XML of the object's element, as it is read here.</summary>
        public string GetAsXml()
        {
            return new XElement("WorkflowServerObject", new XAttribute("InternalId", InternalId ?? string.Empty), new XAttribute("DisplayName", DisplayName ?? string.Empty), new XAttribute("Id", Id)).ToString();
        }
    }
}
