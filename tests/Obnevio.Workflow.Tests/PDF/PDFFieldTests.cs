/*
 * Builds a one-page PDF form with a text field Name holding "old" and an unchecked check box Agree
 * whose on value is "Yes". The test reads the fields into proxies, sets new values, writes them
 * through a PdfStamper into a second file and reads them back. xUnit creates a new instance for
 * each test and calls Dispose afterwards, so both temporary files are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Xunit;

namespace Obnevio.Workflow.Tests.PDF
{
    // The PDF field activities' fields: read from a PDF form into the field proxies, given values, written
    // into the form through a stamper, and read back.
    public class PDFFieldTests : IDisposable
    {
        private readonly string form = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
        private readonly string filled = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");

        public PDFFieldTests()
        {
            using (FileStream stream = File.Create(form))
            {
                Document document = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("Form"));
                TextField name = new TextField(writer, new Rectangle(100, 700, 300, 720), "Name") { Text = "old" };
                writer.AddAnnotation(name.GetTextField());
                RadioCheckField agree = new RadioCheckField(writer, new Rectangle(100, 650, 115, 665), "Agree", "Yes") { CheckType = RadioCheckField.TYPE_CHECK };
                writer.AddAnnotation(agree.CheckField);
                document.Close();
            }
        }

        public void Dispose()
        {
            File.Delete(form);
            File.Delete(filled);
        }

        [Fact]
        public void FieldValuesAreWrittenAndReadBack()
        {
            PDFFieldProxyCollection fields = Read(form);
            Assert.Equal("old", PDFUtility.GetFieldDisplayValue(Field(fields, "Name"), true));
            // The unchecked box reads back as false.
            Assert.Equal(false, ((PDFCheckBoxFieldProxy)Field(fields, "Agree")).InternalValue);

            PDFUtility.SetFieldValue(Field(fields, "Name"), "Ada");
            PDFUtility.SetFieldValue(Field(fields, "Agree"), true);
            // The stamper works from a reader of the untouched form and writes its output to a
            // separate file.
            PdfReader reader = new PdfReader(form);
            using (FileStream stream = File.Create(filled))
            {
                PdfStamper stamper = new PdfStamper(reader, stream);
                foreach (PDFFieldProxy field in fields)
                {
                    // Each field is marked Selected before it is written, and every write must
                    // return an empty result.
                    field.Selected = true;
                    Assert.Empty(PDFUtility.WriteFieldValueToPDF(stamper.AcroFields, field));
                }
                // Closing the stamper finishes the output file, so it has to happen before the
                // filled file is read.
                stamper.Close();
            }

            PDFFieldProxyCollection read = Read(filled);
            Assert.Equal("Ada", PDFUtility.GetFieldDisplayValue(Field(read, "Name"), true));
            Assert.Equal(true, ((PDFCheckBoxFieldProxy)Field(read, "Agree")).InternalValue);
        }

        private static PDFFieldProxyCollection Read(string file)
        {
            // The collection is disposed as soon as the proxies are built, so the proxies go on
            // being used without it; the list of field types is empty.
            using (PDFFieldCollection fields = new PDFFieldCollection(file, new List<PDFFieldType>()))
                return new PDFFieldProxyCollection(fields);
        }

        private static PDFFieldProxy Field(PDFFieldProxyCollection fields, string name)
        {
            // Find returns null when no field has that name, and NotNull turns that into a plain
            // test failure.
            PDFFieldProxy field = fields.Find(f => f.Name == name);
            Assert.NotNull(field);
            return field;
        }
    }
}
