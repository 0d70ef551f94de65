// Stands in for O2S.Components.PDFRender4NET's PDFFile: the members 002's PDF field editor and page images call.
// The pages and their sizes come from iTextSharp; no renderer is at hand, so a page image is a white page of
// the page's size at the asked resolution. A serial number is kept, not checked.
using System;
using System.Drawing;
using iTextSharp.text.pdf;
using O2S.Components.PDFRender4NET.Exceptions;

namespace O2S.Components.PDFRender4NET
{
    public sealed class PDFFile : IDisposable
    {
        private readonly PdfReader reader;

        private PDFFile(PdfReader reader)
        {
            this.reader = reader;
        }

        public string SerialNumber { get; set; }

        public int PageCount
        {
            get { return reader.NumberOfPages; }
        }

        /// <summary>Opens the PDF file; a wrong password gives an InvalidPasswordException.</summary>
        public static PDFFile Open(string fileName, byte[] password)
        {
            try
            {
                return new PDFFile(new PdfReader(fileName, password));
            }
            catch (BadPasswordException ex)
            {
                throw new InvalidPasswordException(ex.Message);
            }
            catch (iTextSharp.text.exceptions.BadPasswordException ex)
            {
                throw new InvalidPasswordException(ex.Message);
            }
        }

        /// <summary>The image of the page (counted from 0) at the resolution given in dots per inch.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            if (pageIndex < 0 || pageIndex >= PageCount)
                throw new ArgumentOutOfRangeException("pageIndex");
            iTextSharp.text.Rectangle size = reader.GetPageSizeWithRotation(pageIndex + 1);
            // PDF sizes are in points (1/72 inch).
            Bitmap bitmap = new Bitmap(Math.Max(1, (int)Math.Round(size.Width * dpi / 72f)), Math.Max(1, (int)Math.Round(size.Height * dpi / 72f)));
            bitmap.SetResolution(dpi, dpi);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.White);
            return bitmap;
        }

        public void Dispose()
        {
            reader.Close();
        }
    }
}

namespace O2S.Components.PDFRender4NET.Exceptions
{
    /// <summary>The PDF file could not be opened with the password given.</summary>
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message) : base(message)
        {
        }
    }
}
