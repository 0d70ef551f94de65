/*
 * Options contract exposing only the read-only XmlAction choice.
 */
namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    public interface IXmlTaskOptions
    {
        XmlActionType XmlAction { get; }
    }
}
