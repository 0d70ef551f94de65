namespace Obnevio.Workflow.ComponentModel.Parser
{
    /// <summary>
    /// The parser of a workflow's designer source (.wfx) that a publish carries
    /// (WorkflowPublisherContext.Parser). Its reads (CreateFromSource, GetParameters) are not
    /// written: the designer source holds no parameter definitions to read yet.
    /// </summary>
    public class WfxParser
    {
    }
}
