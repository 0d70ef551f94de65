namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>The service the PDF field and metadata activities submit their tasks to.</summary>
    public interface IPDFFormFieldService : ITaskServiceBase
    {
    }
}
