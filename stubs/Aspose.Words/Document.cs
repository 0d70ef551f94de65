// Stands in for Aspose.Words (paid licence, never used): the document, its range, its builder, the load
// options, the warnings and the licence, as the document-editing activities call them. A document is an Office
// Open XML file (.docx, .docm, .dotx, .dotm) held by the served DocumentFormat.OpenXml; other formats are refused
// as unsupported. There is no licence: SetLicense always fails, and the documents work unlicensed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Words.Fields;
using Aspose.Words.MailMerging;
using Aspose.Words.Saving;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum LoadFormat { Auto, Doc, DocPreWord60, Dot, Docx, Docm, Dotx, Dotm, FlatOpc, FlatOpcMacroEnabled, FlatOpcTemplate, FlatOpcTemplateMacroEnabled, Rtf, WordML, Html, Mhtml, Odt, Ott, Text, Unknown }

    public enum SaveFormat { Doc, Dot, Docx, Docm, Dotx, Dotm, FlatOpc, FlatOpcMacroEnabled, FlatOpcTemplate, FlatOpcTemplateMacroEnabled, Rtf, WordML, Html, Mhtml, Odt, Ott, Text, Pdf }

    public enum WarningType { MinorFormattingLoss, DataLoss }

    public class WarningInfo
    {
        internal WarningInfo(WarningType warningType, string description)
        {
            WarningType = warningType;
            Description = description;
        }

        public WarningType WarningType { get; }

        public string Description { get; }
    }

    public interface IWarningCallback
    {
        void Warning(WarningInfo info);
    }

    public class LoadOptions
    {
        public string Password { get; set; }

        public Encoding Encoding { get; set; }

        public string BaseUri { get; set; }

        public IWarningCallback WarningCallback { get; set; }
    }

    public class UnsupportedFileFormatException : Exception
    {
        public UnsupportedFileFormatException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>There is no licence to be had: every attempt to set one fails and the library runs unlicensed.</summary>
    public class License
    {
        /// <summary>
        /// Always throws in this stub, whereas Aspose.Words' License.SetLicense applies the licence
        /// file or resource found under that name and throws when it cannot find or read one.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.Words licence '" + licenseName + "': the stand-in runs unlicensed.");
        }
    }

    public class Document
    {
        private readonly MemoryStream buffer = new MemoryStream();
        private MailMerge mailMerge;
        private int pictureId = 1000;

        public Document(string fileName) : this(new MemoryStream(File.ReadAllBytes(fileName)), null) { }

        /// <summary>
        /// The loadOptions argument is ignored in this stub, so Password, Encoding, BaseUri and
        /// WarningCallback have no effect and no warning is ever reported; Aspose.Words uses the
        /// password to open encrypted documents.
        /// </summary>
        public Document(Stream stream, LoadOptions loadOptions = null)
        {
            stream.CopyTo(buffer);
            buffer.Position = 0;
            try
            {
                Package = WordprocessingDocument.Open(buffer, true);
            }
            catch (Exception e)
            {
                // Any format other than Office Open XML fails in this stub, while Aspose.Words
                // also loads DOC, RTF, HTML, ODT and plain text files.
                throw new UnsupportedFileFormatException("The document is not an Office Open XML Word document (the only kind the stand-in reads).", e);
            }
        }

        internal WordprocessingDocument Package { get; }

        internal W.Body Body => Package.MainDocumentPart.Document.Body;

        public LoadFormat OriginalLoadFormat
        {
            get
            {
                switch (Package.DocumentType)
                {
                    case WordprocessingDocumentType.MacroEnabledDocument: return LoadFormat.Docm;
                    case WordprocessingDocumentType.Template: return LoadFormat.Dotx;
                    case WordprocessingDocumentType.MacroEnabledTemplate: return LoadFormat.Dotm;
                    default: return LoadFormat.Docx;
                }
            }
        }

        public MailMerge MailMerge => mailMerge ?? (mailMerge = new MailMerge(this));

        public MailMergeSettings MailMergeSettings => new MailMergeSettings(this);

        public Range Range => new Range(this);

        /// <summary>The body, then every header and footer.</summary>
        internal IEnumerable<OpenXmlPartRootElement> Roots
        {
            get
            {
                MainDocumentPart main = Package.MainDocumentPart;
                yield return main.Document;
                foreach (HeaderPart header in main.HeaderParts) yield return header.Header;
                foreach (FooterPart footer in main.FooterParts) yield return footer.Footer;
            }
        }

        /// <summary>Paragraphs of the scopes in document order, each with the text runs that are its own (not a nested text box's).</summary>
        internal static IEnumerable<KeyValuePair<W.Paragraph, List<W.Text>>> Paragraphs(IEnumerable<OpenXmlElement> scopes)
        {
            foreach (OpenXmlElement scope in scopes)
            {
                IEnumerable<W.Paragraph> paragraphs = scope is W.Paragraph p ? new[] { p } : scope.Descendants<W.Paragraph>();
                foreach (W.Paragraph paragraph in paragraphs.ToList())
                {
                    yield return new KeyValuePair<W.Paragraph, List<W.Text>>(paragraph,
                        paragraph.Descendants<W.Text>().Where(t => t.Ancestors<W.Paragraph>().First() == paragraph).ToList());
                }
            }
        }

        internal static string TextOf(W.Paragraph paragraph)
        {
            return string.Concat(Paragraphs(new[] { paragraph }).First().Value.Select(t => t.Text));
        }

        /// <summary>A run holding the picture, stored as PNG in the part that holds <paramref name="near"/>.</summary>
        internal W.Run PictureRun(OpenXmlElement near, Stream imageStream)
        {
            OpenXmlPartRootElement root = near as OpenXmlPartRootElement ?? near.Ancestors<OpenXmlPartRootElement>().First();
            MainDocumentPart main = Package.MainDocumentPart;
            OpenXmlPart part = root == main.Document ? main
                : (OpenXmlPart)main.HeaderParts.FirstOrDefault(h => h.Header == root) ?? main.FooterParts.First(f => f.Footer == root);
            long cx, cy;
            var png = new MemoryStream();
            using (Image image = Image.FromStream(imageStream))
            {
                cx = (long)(image.Width * 914400 / (image.HorizontalResolution > 0 ? image.HorizontalResolution : 96));
                cy = (long)(image.Height * 914400 / (image.VerticalResolution > 0 ? image.VerticalResolution : 96));
                image.Save(png, ImageFormat.Png);
            }
            png.Position = 0;
            ImagePart imagePart = part is MainDocumentPart m ? m.AddImagePart(ImagePartType.Png)
                : part is HeaderPart h ? h.AddImagePart(ImagePartType.Png) : ((FooterPart)part).AddImagePart(ImagePartType.Png);
            imagePart.FeedData(png);
            int id = ++pictureId;
            string xml = "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                + $"<wp:inline><wp:extent cx=\"{cx}\" cy=\"{cy}\"/><wp:docPr id=\"{id}\" name=\"Picture {id}\"/>"
                + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic>"
                + $"<pic:nvPicPr><pic:cNvPr id=\"0\" name=\"image{id}.png\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + $"<pic:blipFill><a:blip r:embed=\"{part.GetIdOfPart(imagePart)}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + $"<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{cx}\" cy=\"{cy}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>"
                + "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";
            return new W.Run(new W.Drawing(xml));
        }

        public SaveOutputParameters Save(Stream stream, SaveOptions saveOptions)
        {
            foreach (OpenXmlPartRootElement root in Roots)
            {
                root.Save();
            }
            return DocumentWriter.Write(this, stream, saveOptions);
        }
    }

    /// <summary>Word's mail merge settings kept in the document (the data source it was last merged with).</summary>
    public class MailMergeSettings
    {
        private readonly Document document;

        internal MailMergeSettings(Document document)
        {
            this.document = document;
        }

        public void Clear()
        {
            document.Package.MainDocumentPart.DocumentSettingsPart?.Settings?.GetFirstChild<W.MailMerge>()?.Remove();
        }
    }

    /// <summary>The text of the whole document (body, headers and footers), matched across runs.</summary>
    public class Range
    {
        private readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        public int Replace(string pattern, string replacement, bool isMatchCase, bool isMatchWholeWord)
        {
            string expression = Regex.Escape(pattern);
            if (isMatchWholeWord)
            {
                expression = @"(?<!\w)" + expression + @"(?!\w)";
            }
            return Replace(new Regex(expression, isMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase), replacement, true);
        }

        public int Replace(Regex pattern, string replacement)
        {
            return Replace(pattern, replacement, false);
        }

        private int Replace(Regex pattern, string replacement, bool literal)
        {
            int count = 0;
            foreach (KeyValuePair<W.Paragraph, List<W.Text>> paragraph in Document.Paragraphs(document.Roots))
            {
                List<W.Text> texts = paragraph.Value;
                List<Match> matches = pattern.Matches(string.Concat(texts.Select(t => t.Text))).Cast<Match>().Where(m => m.Length > 0).ToList();
                // From the last match back, so that the offsets of the earlier ones stay right.
                for (int i = matches.Count - 1; i >= 0; i--)
                {
                    Splice(texts, matches[i].Index, matches[i].Length, literal ? replacement : matches[i].Result(replacement));
                    count++;
                }
            }
            return count;
        }

        /// <summary>The replacement goes into the first run the match touches; the matched text leaves the others.</summary>
        private static void Splice(List<W.Text> texts, int index, int length, string value)
        {
            int position = 0;
            bool placed = false;
            foreach (W.Text text in texts)
            {
                string s = text.Text;
                int start = position, end = position + s.Length;
                position = end;
                if (start >= index + length || end <= index)
                {
                    continue;
                }
                int from = Math.Max(index, start) - start, to = Math.Min(index + length, end) - start;
                text.Text = s.Substring(0, from) + (placed ? string.Empty : value) + s.Substring(to);
                text.Space = SpaceProcessingModeValues.Preserve;
                placed = true;
            }
        }
    }

    /// <summary>Inserts content at a position in the document: before or after a field.</summary>
    public class DocumentBuilder
    {
        private readonly Document document;
        private OpenXmlElement anchor;
        private bool after = true;

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public void MoveToField(Field field, bool isAfter)
        {
            anchor = isAfter ? field.End : field.Start;
            after = isAfter;
        }

        /// <summary>A legacy check box form field (FORMCHECKBOX); size in points, 0 for automatic.</summary>
        public void InsertCheckBox(string name, bool checkedValue, int size)
        {
            var checkBox = new W.CheckBox();
            checkBox.Append(size > 0 ? (OpenXmlElement)new W.FormFieldSize { Val = (size * 2).ToString() } : new W.AutomaticallySizeFormField());
            checkBox.Append(new W.DefaultCheckBoxFormFieldState { Val = checkedValue });
            Insert(new W.Run(new W.FieldChar(new W.FormFieldData(new W.FormFieldName { Val = name }, new W.Enabled(), checkBox)) { FieldCharType = W.FieldCharValues.Begin }));
            Insert(new W.Run(new W.FieldCode(" FORMCHECKBOX ") { Space = SpaceProcessingModeValues.Preserve }));
            Insert(new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.End }));
        }

        /// <summary>
        /// Returns nothing in this stub, where Aspose.Words returns the inserted Shape.
        /// </summary>
        public void InsertImage(Image image)
        {
            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            Insert(document.PictureRun(anchor ?? document.Body, stream));
        }

        private void Insert(W.Run run)
        {
            // A builder that was never moved appends to the last body paragraph in this stub,
            // whereas an Aspose.Words builder starts at the beginning of the document.
            if (anchor == null)
            {
                // Not yet moved anywhere: the end of the document.
                (document.Body.Elements<W.Paragraph>().LastOrDefault() ?? document.Body.AppendChild(new W.Paragraph())).AppendChild(run);
                anchor = run;
            }
            else if (after)
            {
                anchor.InsertAfterSelf(run);
                anchor = run;
            }
            else
            {
                anchor.InsertBeforeSelf(run);
            }
        }
    }
}
