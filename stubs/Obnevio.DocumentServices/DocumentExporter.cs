// Stands in for the repository's document services library Obnevio.DocumentServices: exporting a document's pages as
// text, images or PDF, with watermarks, over the repository's .NET client library stand-in (Obnevio.RepositoryAccess).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obnevio.RepositoryAccess;

[assembly: System.Reflection.AssemblyVersion("10.4.0.0")]

namespace Obnevio.DocumentServices
{
    public enum DocumentPageFormat { Tiff, Jpeg, Png, Txt }

    [Flags]
    public enum PdfExportOptions { None = 0, CreateMultiPagePdf = 1, AllowPrinting = 2, RenderAnnotationsAsImage = 4 }

    public enum PdfEncryption { StandardRc4128 }

    /// <summary>A text stamped on exported pages.</summary>
    public class WatermarkSpecification
    {
        public WatermarkPosition Position { get; set; }
        public int Span { get; set; }
        public int Angle { get; set; }
        public string Text { get; set; }
        public string HeaderText { get; set; }
        public int HeaderScale { get; set; }
        public string FooterText { get; set; }
        public int FooterScale { get; set; }
    }

    /// <summary>The pages that a range text such as "1-3,7" names.</summary>
    public class PageFilter
    {
        readonly PageSet pages;
        public PageFilter(string ranges) { pages = new PageSet(ranges); }
        public bool IsInFilter(int page) => pages.Contains(page);
    }

    /// <summary>
    /// Writes pages of a document: as their text or image, or as a PDF of their text with the
    /// watermarks' text as a header.
    /// </summary>
    public class DocumentExporter
    {
        public DocumentPageFormat PageFormat { get; set; }
        public bool IncludeAnnotations { get; set; }
        public bool BlackoutRedactions { get; set; }
        public int WatermarkIntensity { get; set; }
        public IList<WatermarkSpecification> Watermarks { get; } = new List<WatermarkSpecification>();

        /// <summary>Compression of page images in PDFs: the pages here are written as text, so there is nothing to compress.</summary>
        public void SetImageDecompositionHelper(object helper) { }

        public void ExportPage(DocumentInfo document, int pageNumber, Stream output) => Write(output, Part(document.GetPageInfo(pageNumber)));

        public void ExportPages(DocumentInfo document, PageSet pages, Stream output)
        {
            foreach (int page in pages) Write(output, Part(document.GetPageInfo(page)));
        }

        public void ExportPdf(DocumentInfo document, PageSet pages, PdfExportOptions options, Stream output) =>
            Write(output, Pdf(pages.Select(p => Text(document.GetPageInfo(p))).ToList()));

        /// <summary>The PDF is written as by ExportPdf; the stand-in does not encrypt it.</summary>
        public void ExportEncryptedPdf(DocumentInfo document, PageSet pages, PdfExportOptions options, string password, PdfEncryption encryption, Stream output) =>
            ExportPdf(document, pages, options, output);

        byte[] Part(PageInfo page)
        {
            if (PageFormat == DocumentPageFormat.Txt) return Encoding.UTF8.GetBytes(Text(page));
            using (Stream s = page.ReadPagePart(PagePart.Image)) { var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }
        }

        string Text(PageInfo page)
        {
            using (var r = new StreamReader(page.ReadPagePart(PagePart.Text), Encoding.UTF8))
                return string.Concat(Watermarks.Select(w => w.Text + "\n")) + r.ReadToEnd();
        }

        static void Write(Stream output, byte[] data) => output.Write(data, 0, data.Length);

        /// <summary>A PDF with one page per text, each line of the text on its own line of the page.</summary>
        static byte[] Pdf(IList<string> texts)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new List<string>();
            foreach (string text in texts)
            {
                string lines = string.Concat(text.Split('\n').Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T* "));
                string content = "BT /F1 11 Tf 14 TL 50 790 Td " + lines + "ET";
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + kids.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
