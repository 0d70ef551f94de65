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
    // A PDF field writer step made in the designer, published through the server's compiler and started on a document
    // whose electronic file is a PDF form: its steps download the file, fill the chosen field (the processor's run) and
    // store the form back in the document.
    public class PDFFieldDesignerTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The form field's value in the document's file after the run.</summary>
            public string FillDesignedField(string form)
            {
                // The server makes each workflow's folder of files as its runtime starts (WorkflowFileSystem).
                using (DesignedRun run = new DesignedRun(19207, new Obnevio.Workflow.Runtime.WorkflowFileSystem()))
                {
                    ConnectionProfile profile = new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret");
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

                    PDFFieldWriterActivityProxy fill = new PDFFieldWriterActivityProxy { DisplayName = "Fill", ProfileId = run.Profile.ProfileId };
                    using (PDFFieldCollection fields = new PDFFieldCollection(form, new List<PDFFieldType>()))
                        fill.Options.PDFFields = new PDFFieldProxyCollection(fields);
                    PDFFieldProxy field = fill.Options.PDFFields.Find(f => f.Name == "Name");
                    field.Selected = true;
                    PDFUtility.SetFieldValue(field, "Ada");
                    run.Complete(run.Design(fill), run.Repository.FindEntry(entryId));

                    using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                    using (LFElectFile electFile = ((ILFDocument)connection.Repository.GetEntryById(entryId)).ElectFile)
                    using (LFElectFileReadStream stream = electFile.ReadStream)
                        stream.Export(form);
                    PdfReader reader = new PdfReader(form);
                    try
                    {
                        return reader.AcroFields.GetField("Name");
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
        }

        [Fact]
        public void PublishedWriterStepFillsTheEntrysPDFField()
        {
            string form = Path.GetTempFileName();
            using (FileStream stream = File.Create(form))
            {
                Document document = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("Form"));
                writer.AddAnnotation(new TextField(writer, new Rectangle(100, 700, 300, 720), "Name") { Text = "old" }.GetTextField());
                document.Close();
            }
            // The steps run the processor in a process of its own, which reaches the repository through the folder that the
            // server's side names (SharedRepositoryTests).
            string repositories = Path.Combine(Path.GetTempPath(), "pdf-repositories-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", repositories);
            try
            {
                Assert.Equal("Ada", ManagementHost.InServerDomain<IsolatedRun>("Pdf").FillDesignedField(form));
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                File.Delete(form);
                // The server domain's repository sessions may still write their files here as it unloads: what is left stays in the temp folder.
                try { Directory.Delete(repositories, true); } catch (IOException) { }
            }
        }
    }
}
