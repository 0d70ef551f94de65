namespace Obnevio.PdfServices
{
    /// <summary>
    /// The helper that a document export is given to compress the page images of the PDF files it
    /// writes ("super compression"); the exporter decides how to use it.
    /// </summary>
    public class PdfCompressionEngine
    {
    }
}
