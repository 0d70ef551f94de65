using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Xunit;
using RepoServer = Obnevio.RepositoryServer.Server;

namespace Obnevio.Workflow.Tests.PDF
{
    // A PDF field writer step made in the designer, published and kept in the workflow markup as the server stores
    // it: its field step keeps the writer task and the downloaded copy it works on, and its task fills the form
    // field of the entry's PDF.
    public class PDFFieldDesignerTests
    {
        [Fact]
        public void PublishedWriterStepFillsTheEntrysPDFField()
        {
            string name = "PdfDesigned" + DateTime.UtcNow.Ticks, form = Path.GetTempFileName();
            using (FileStream stream = File.Create(form))
            {
                Document document = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("Form"));
                writer.AddAnnotation(new TextField(writer, new Rectangle(100, 700, 300, 720), "Name") { Text = "old" }.GetTextField());
                document.Close();
            }
            RepoServer.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile(name, "localhost", name, "admin", "secret");
            int entryId;
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                ILFDocument doc = (ILFDocument)connection.Repository.CreateNewEntry(LFEntryType.Document);
                doc.Create("Form", connection.Repository.RootFolder, null, false);
                using (LFElectFile electFile = doc.ElectFile)
                {
                    using (LFElectFileWriteStream stream = electFile.WriteStream)
                        stream.Import(form);
                    electFile.Update();
                }
                entryId = doc.ID;
            }

            PDFFieldWriterActivityProxy fill = new PDFFieldWriterActivityProxy { DisplayName = "Fill" };
            using (PDFFieldCollection fields = new PDFFieldCollection(form, new List<PDFFieldType>()))
                fill.Options.PDFFields = new PDFFieldProxyCollection(fields);
            PDFFieldProxy field = fill.Options.PDFFields.Find(f => f.Name == "Name");
            field.Selected = true;
            PDFUtility.SetFieldValue(field, "Ada");
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Pdf" };
            designed.AddChild(fill);
            StringBuilder markup = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(markup))
                new WorkflowMarkupSerializer().Serialize(writer, new ProxyPublisher().Publish(designed));
            CompositeActivity stored = (CompositeActivity)new WorkflowMarkupSerializer().Deserialize(XmlReader.Create(new StringReader(markup.ToString())));
            PDFFormFieldOptions options = ((CompositeActivity)stored.Activities[0]).Activities.OfType<PDFFieldActivity>().Single().Options;
            Assert.Equal(PDFFormFieldTaskType.FieldWriter, options.TaskType);
            Assert.False(string.IsNullOrEmpty(options.TargetPDFFile));

            new InProcessPDFExecutor(new PDFFormFieldTaskOptions
            {
                TaskType = options.TaskType,
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = entryId },
                PDFFields = options.PDFFields,
                PDFGroups = options.PDFGroups,
                TargetPDFDestination = options.TargetPDFFile,
                ResultPath = Path.GetTempFileName()
            }).Execute();

            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            using (LFElectFile electFile = ((ILFDocument)connection.Repository.GetEntryById(entryId)).ElectFile)
            using (LFElectFileReadStream stream = electFile.ReadStream)
                stream.Export(form);
            PdfReader reader = new PdfReader(form);
            Assert.Equal("Ada", reader.AcroFields.GetField("Name"));
            reader.Close();
            File.Delete(form);
        }
    }
}
