/*
 * Two actions, ReadXml as the zero default and WriteXml as 1.
 */
namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    public enum XmlActionType
    {
        ReadXml,
        WriteXml
    }
}
