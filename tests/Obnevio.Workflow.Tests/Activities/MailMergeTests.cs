using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Obnevio.Workflow.Activities.DocumentEditing;
using Obnevio.Workflow.Activities.DocumentEditing.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Obnevio.Workflow.Tests.Activities
{
    // The Word document activity's task: a find/replace and a simple mail merge on a .docx, saved under a new name.
    public class MailMergeTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(directory, true);
            new WFDirectoryInfo(directory).Delete(true);
        }

        [Fact]
        public void MergesFieldsReplacesTextAndSavesUnderTheNewName()
        {
            Directory.CreateDirectory(directory);
            string template = Path.Combine(directory, "Letter.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(template, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(
                    new W.Run(new W.Text("Dear ") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }),
                    new W.SimpleField(new W.Run(new W.Text("«Name»"))) { Instruction = " MERGEFIELD Name " },
                    new W.Run(new W.Text(" from CITY") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }))));
            }
            ManipulationOptions manipulations = new ManipulationOptions();
            manipulations.FindReplaceOptions.Add(new FindReplaceItemOption { OldValue = "CITY", NewValue = "Berlin", Order = 0 });
            MailMergeOptions merge = new MailMergeOptions { Order = 1 };
            merge.SimpleMergeItems.Add(new SimpleMergeItem { FieldName = "Name", FieldValue = "Alice" });
            manipulations.MailMergeOptions.Add(merge);
            ManipulateWordDocumentTaskOptions options = new ManipulateWordDocumentTaskOptions
            {
                FileDirectory = directory,
                InputDocument = new WorkflowFileData(template, WorkflowFileFlags.TemporaryFile),
                ManipulationOptions = manipulations,
                SaveOptions = new SaveDocumentOptions { RenameFile = true, FileName = "Offer" },
            };

            ManipulateWordDocumentTaskResults results = new MailMergeTaskModule().Execute(options);

            Assert.Equal(Path.Combine(directory, "Offer.docx"), results.FileBookmark.WorkflowPath);
            using (WordprocessingDocument merged = WordprocessingDocument.Open(WFFile.OpenRead(results.FileBookmark.WorkflowPath), false))
            {
                W.Body body = merged.MainDocumentPart.Document.Body;
                Assert.Equal("Dear Alice from Berlin", string.Concat(body.Descendants<W.Text>().Select(t => t.Text)));
                Assert.Empty(body.Descendants<W.SimpleField>());
            }
        }
    }
}
