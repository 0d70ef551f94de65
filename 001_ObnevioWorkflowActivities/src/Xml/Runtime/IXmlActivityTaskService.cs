namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    /// <summary>The service the XML activities submit their tasks to.</summary>
    public interface IXmlActivityTaskService : ITaskServiceBase
    {
    }
}
