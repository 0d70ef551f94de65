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
            }
            catch (XmlException)
            {
            }
        }

        public string InternalId { get; private set; }

        public string DisplayName { get; private set; }
    }
}
