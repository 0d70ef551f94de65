// Stands in for Aspose.Words' save options (Aspose.Words.Saving) and the writers behind Document.Save: Office Open
// XML is written by DocumentFormat.OpenXml (changing the document type where the format asks), plain text and
// HTML (paragraphs, tables and pictures) are written here, and PDF takes the paragraphs' text through iTextSharp.
// Other formats are refused as unsupported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Aspose.Words.Saving;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Saving
{
    public class SaveOptions
    {
        internal SaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; }

        public IWarningCallback WarningCallback { get; set; }

        public static SaveOptions CreateSaveOptions(SaveFormat saveFormat)
        {
            switch (saveFormat)
            {
                case SaveFormat.Html: return new HtmlSaveOptions();
                case SaveFormat.Text: return new TxtSaveOptions();
                // Formats other than HTML and text get a plain SaveOptions carrying only the
                // format, whereas Aspose.Words returns a format-specific subclass here, such as
                // OoxmlSaveOptions for Docx or PdfSaveOptions for Pdf.
                default: return new SaveOptions(saveFormat);
            }
        }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public HtmlSaveOptions() : base(SaveFormat.Html) { }

        /// <summary>Where pictures are written; by default beside nothing, so they are left out.</summary>
        public string ImagesFolder { get; set; }
    }

    public class TxtSaveOptions : SaveOptions
    {
        public TxtSaveOptions() : base(SaveFormat.Text) { }
    }

    public class SaveOutputParameters
    {
        internal SaveOutputParameters(string contentType)
        {
            ContentType = contentType;
        }

        public string ContentType { get; }
    }
}

namespace Aspose.Words
{
    internal static class DocumentWriter
    {
        internal static SaveOutputParameters Write(Document document, Stream stream, SaveOptions options)
        {
            switch (options.SaveFormat)
            {
                case SaveFormat.Docx: return Package(document, stream, WordprocessingDocumentType.Document, "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                case SaveFormat.Docm: return Package(document, stream, WordprocessingDocumentType.MacroEnabledDocument, "application/vnd.ms-word.document.macroEnabled.12");
                case SaveFormat.Dotx: return Package(document, stream, WordprocessingDocumentType.Template, "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
                case SaveFormat.Dotm: return Package(document, stream, WordprocessingDocumentType.MacroEnabledTemplate, "application/vnd.ms-word.template.macroEnabled.12");
                case SaveFormat.Text:
                    byte[] text = Encoding.UTF8.GetBytes(string.Join("\r\n", Document.Paragraphs(new[] { document.Body }).Select(p => string.Concat(p.Value.Select(t => t.Text)))) + "\r\n");
                    stream.Write(text, 0, text.Length);
                    return new SaveOutputParameters("text/plain");
                case SaveFormat.Html:
                    byte[] html = Encoding.UTF8.GetBytes(Html(document, ((HtmlSaveOptions)options).ImagesFolder));
                    stream.Write(html, 0, html.Length);
                    return new SaveOutputParameters("text/html");
                case SaveFormat.Pdf:
                    Pdf(document, stream);
                    options.WarningCallback?.Warning(new WarningInfo(WarningType.MinorFormattingLoss, "PDF holds the paragraphs' text only; formatting, tables and pictures are not laid out."));
                    return new SaveOutputParameters("application/pdf");
                default:
                    throw new NotSupportedException("The stand-in writes Office Open XML, text, HTML and PDF, not " + options.SaveFormat + ".");
            }
        }

        private static SaveOutputParameters Package(Document document, Stream stream, WordprocessingDocumentType type, string contentType)
        {
            // The package is written through a readable copy: the caller's stream may be write-only.
            var buffer = new MemoryStream();
            using (var copy = (WordprocessingDocument)document.Package.Clone(buffer, true))
            {
                if (copy.DocumentType != type)
                {
                    copy.ChangeDocumentType(type);
                }
            }
            buffer.WriteTo(stream);
            return new SaveOutputParameters(contentType);
        }

        private static string Html(Document document, string imagesFolder)
        {
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"/></head><body>");
            int images = 0;
            void Write(OpenXmlElement element)
            {
                switch (element)
                {
                    case W.Paragraph paragraph:
                        html.Append("<p>");
                        foreach (OpenXmlElement leaf in paragraph.Descendants().Where(e => e is W.Text || e is W.Break || e is W.TabChar || e is W.Drawing))
                        {
                            if (leaf is W.Text t) html.Append(WebUtility.HtmlEncode(t.Text));
                            else if (leaf is W.Break) html.Append("<br/>");
                            else if (leaf is W.TabChar) html.Append("&#9;");
                            else if (imagesFolder != null)
                            {
                                string id = leaf.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault()?.Embed?.Value;
                                if (id == null) continue;
                                var part = (ImagePart)document.Package.MainDocumentPart.GetPartById(id);
                                string name = "image" + (++images) + Path.GetExtension(part.Uri.OriginalString);
                                Directory.CreateDirectory(imagesFolder);
                                using (Stream source = part.GetStream(), target = File.Create(Path.Combine(imagesFolder, name)))
                                {
                                    source.CopyTo(target);
                                }
                                html.Append("<img src=\"").Append(WebUtility.HtmlEncode(Path.Combine(Path.GetFileName(imagesFolder.TrimEnd('/', '\\')), name).Replace('\\', '/'))).Append("\"/>");
                            }
                        }
                        html.Append("</p>");
                        break;
                    case W.Table table:
                        html.Append("<table border=\"1\">");
                        foreach (W.TableRow row in table.Elements<W.TableRow>())
                        {
                            html.Append("<tr>");
                            foreach (W.TableCell cell in row.Elements<W.TableCell>())
                            {
                                html.Append("<td>");
                                foreach (OpenXmlElement child in cell.ChildElements) Write(child);
                                html.Append("</td>");
                            }
                            html.Append("</tr>");
                        }
                        html.Append("</table>");
                        break;
                    case W.SdtBlock block:
                        foreach (OpenXmlElement child in block.SdtContentBlock?.ChildElements ?? Enumerable.Empty<OpenXmlElement>()) Write(child);
                        break;
                }
            }
            foreach (OpenXmlElement element in document.Body.ChildElements) Write(element);
            return html.Append("</body></html>").ToString();
        }

        private static void Pdf(Document document, Stream stream)
        {
            var pdf = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(pdf, stream);
            writer.CloseStream = false;
            pdf.Open();
            pdf.Add(new iTextSharp.text.Chunk(string.Empty));
            foreach (KeyValuePair<W.Paragraph, List<W.Text>> paragraph in Document.Paragraphs(new[] { document.Body }))
            {
                pdf.Add(new iTextSharp.text.Paragraph(string.Concat(paragraph.Value.Select(t => t.Text))));
            }
            pdf.Close();
        }
    }
}
