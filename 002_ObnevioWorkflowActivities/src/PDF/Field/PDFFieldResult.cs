/*
 * PDF field result codes, from InvalidListValue (0) through UnknownError (6).
 */
namespace Obnevio.Workflow.Activities.PDF.Field
{
    public enum PDFFieldResult
    {
        InvalidListValue,
        InvalidRegEx,
        DuplicateIndex,
        InvalidIndex,
        NoIndex,
        TooFewFields,
        UnknownError
    }
}
