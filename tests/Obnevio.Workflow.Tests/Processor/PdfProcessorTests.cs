using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.Pdf;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor's PDF run (003 ProcessPDF over 002's InProcessPDFExecutor) from an option file
    // written by 002's own PDFFormFieldTaskOptions, on a document of the repository stand-in.
    public class PdfProcessorTests
    {
        [Fact]
        public void FieldReaderRunReadsTheFormFieldsOfTheEntrysPdf()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "form.pdf");
            using (FileStream output = File.Create(pdf))
            {
                Document document = new Document();
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                document.Add(new Paragraph("Order form"));
                writer.AddAnnotation(new TextField(writer, new Rectangle(50, 700, 250, 720), "Customer") { Text = "Acme" }.GetTextField());
                document.Close();
            }

            Server.Open("localhost").CreateRepository("PdfJobs", "admin", "secret");
            var profile = new ConnectionProfile("pdf", "localhost", "PdfJobs", "admin", "secret");
            int entryId;
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Order", db.RootFolder, null, false);
                using (LFElectFile electFile = doc.ElectFile)
                {
                    using (LFElectFileWriteStream stream = electFile.WriteStream)
                        stream.Import(pdf);
                    electFile.Extension = "pdf";
                    electFile.Mimetype = "application/pdf";
                    electFile.Update();
                }
                entryId = doc.ID;
            }

            var options = new PDFFormFieldTaskOptions
            {
                TaskType = PDFFormFieldTaskType.FieldReader,
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = entryId },
                PDFFields = new PDFFieldProxyCollection { PDFFieldProxyFactory.CreatePDFFieldProxy("Customer", "Customer", PDFFieldType.TextBox, 1, 0) },
                PDFGroups = new List<PDFFieldGroup>(),
                ResultPath = Path.Combine(dir, "result.xml"),
                TargetPDFDestination = string.Empty
            };
            string optionFile = Path.Combine(dir, "run.PDFFields");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            new ProcessPDF().Execute(optionFile);

            var result = new ExecutorResultFile();
            result.Load(options.ResultPath);
            Assert.True(result.Fields.IsMatched);
            Assert.Equal("Acme", result.Fields.Single().FieldData);
            Directory.Delete(dir, true);
        }
    }
}
