namespace Obnevio.Workflow.ComponentModel.PDF.Subject
{
    /// <summary>
    /// What a subject drawn over a PDF page stands for.
    /// </summary>
    public enum PDFSubjectType
    {
        Field
    }
}
