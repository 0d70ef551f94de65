/*
 * Field edit modes for reading, writing and adding. ForFieldReader is 0, the default.
 */
namespace Obnevio.Workflow.Activities.PDF.UI
{
    public enum PDFFormFieldEditMode
    {
        ForFieldReader,
        ForFieldWriter,
        ForFieldAdding
    }
}
