/*
 * Five PDF form field task kinds. FieldReader is 0, the default.
 */
namespace Obnevio.Workflow.Activities.PDF
{
    public enum PDFFormFieldTaskType
    {
        FieldReader,
        FieldWriter,
        SignatureVerification,
        Importer,
        Universal
    }
}
