/*
 * Tests the Word document task on .docx files built with the Open XML SDK in a temporary folder
 * unique to each test. The cases are find-and-replace plus a mail-merge field, an image field fed
 * from a data URI, a bar code field in a given colour, and a designed step run through a published
 * workflow. Template builds a one-paragraph letter whose merge field sits between two text runs.
 * Merge runs the task with a single merge item, and AssertMerged reads the result back and checks
 * its text and that no field remains. xUnit builds a new instance for each fact, so each fact gets
 * its own folder, which Dispose removes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using DocumentFormat.OpenXml.Packaging;
using Obnevio.Workflow.Activities;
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
        /// <summary>
        /// The folder is created by Template or by the image fact, not by the constructor.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // After the folder itself, the Windows path its file reference maps to is removed too,
            // if it exists.
            Directory.Delete(directory, true);
            using (WindowsFileRef copies = new WFDirectoryInfo(directory).GetWindowsFileReference())
                if (Directory.Exists(copies.WindowsPath))
                    Directory.Delete(copies.WindowsPath, true);
        }

        private string Template()
        {
            Directory.CreateDirectory(directory);
            // The paragraph reads Dear, then a MERGEFIELD Name field showing «Name», then from
            // CITY; Space Preserve keeps the runs' outer blanks, so the merged text joins as one
            // sentence.
            string template = Path.Combine(directory, "Letter.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(template, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(
                    new W.Run(new W.Text("Dear ") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }),
                    new W.SimpleField(new W.Run(new W.Text("«Name»"))) { Instruction = " MERGEFIELD Name " },
                    new W.Run(new W.Text(" from CITY") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }))));
            }
            return template;
        }

        [Fact]
        public void MergesFieldsReplacesTextAndSavesUnderTheNewName()
        {
            string template = Template();
            ManipulationOptions manipulations = new ManipulationOptions();
            // Order 0 runs this replace before the merge of Order 1, turning CITY into Berlin.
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

            // With RenameFile set, the output is named FileName with a .docx extension in
            // FileDirectory, here Offer.docx.
            Assert.Equal(Path.Combine(directory, "Offer.docx"), results.FileBookmark.WorkflowPath);
            // All the text of the result must join to the merged sentence, and the Name field must
            // be gone.
            AssertMerged(results.FileBookmark.WorkflowPath, "Dear Alice from Berlin");
        }

        // An image item may name its field with the prefix in lower case; the picture of its data URI replaces the field.
        [Fact]
        public void AnImageItemWithTheLowerCasePrefixInsertsItsPicture()
        {
            Directory.CreateDirectory(directory);
            string template = Path.Combine(directory, "Badge.docx");
            using (WordprocessingDocument document = WordprocessingDocument.Create(template, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                // The field's instruction names Image:Logo with a capital prefix, while the merge
                // item below uses image:Logo.
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(
                    new W.SimpleField(new W.Run(new W.Text("«Image:Logo»"))) { Instruction = " MERGEFIELD Image:Logo " })));
            }
            string png;
            // A 2 by 2 bitmap saved as PNG and base64-encoded gives a small data URI to inline.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(2, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = Convert.ToBase64String(stream.ToArray());
            }
            ManipulateWordDocumentTaskResults results = Merge(template, "Badge with logo", new SimpleMergeItem { FieldName = "image:Logo", FieldValue = "data:image/png;base64," + png });

            // Exactly one Drawing must replace the field.
            using (WordprocessingDocument merged = WordprocessingDocument.Open(WFFile.OpenRead(results.FileBookmark.WorkflowPath), false))
                Assert.Single(merged.MainDocumentPart.Document.Body.Descendants<W.Drawing>());
        }

        /// <summary>
        /// Runs in the server domain; the fact passes in the template path from its own folder.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The name of the step's result file and the text of the merged copy.</summary>
            public string[] MergeDesignedStep(string template)
            {
                using (DesignedRun run = new DesignedRun(19206))
                {
                    ManipulationOptions manipulations = new ManipulationOptions();
                    MailMergeOptions merge = new MailMergeOptions();
                    merge.SimpleMergeItems.Add(new SimpleMergeItem { FieldName = "Name", FieldValue = "Bob" });
                    manipulations.MailMergeOptions.Add(merge);
                    var letter = new ManipulateWordDocumentActivityProxy
                    {
                        DisplayName = "Letter",
                        FilePath = new WorkflowFileData(template, WorkflowFileFlags.IsNative),
                        Manipulations = manipulations,
                        SaveOptions = new SaveDocumentOptions { RenameFile = true, FileName = "Offer" },
                    };
                    // Complete runs the designed workflow with no starting entry; the definition's
                    // first activity is the Word step, and its ResultFile names the merged copy.
                    Activity root = run.Complete(run.Design(letter), null).WorkflowDefinition;
                    WorkflowFileData result = ((ManipulateWordDocumentActivity)((CompositeActivity)root).Activities[0]).ResultFile;
                    using (WordprocessingDocument merged = WordprocessingDocument.Open(WFFile.OpenRead(result.WorkflowPath), false))
                    {
                        W.Body body = merged.MainDocumentPart.Document.Body;
                        // Returns the result's file name, its joined text and the number of fields
                        // left; no find/replace is set, so CITY stays, and the fact expects 0
                        // fields.
                        return new[] { Path.GetFileName(result.WorkflowPath), string.Concat(body.Descendants<W.Text>().Select(t => t.Text)), body.Descendants<W.SimpleField>().Count().ToString() };
                    }
                }
            }
        }

        // The designer's Word document step, published through the server's compiler and run, merges a document of this
        // machine through the document editing task executor and keeps the merged copy as its result file.
        [Fact]
        public void DesignedWordStepIsPublishedAndMergesTheDocumentOfItsOptions()
        {
            // Template runs in the test domain, so the folder belongs to this instance and Dispose
            // removes it.
            Assert.Equal(new[] { "Offer.docx", "Dear Bob from CITY", "0" }, ManagementHost.InServerDomain<IsolatedRun>("Word").MergeDesignedStep(Template()));
        }

        // A bar code field whose colour is given as red, green and blue components is drawn in that colour.
        [Fact]
        public void BarcodeFieldIsDrawnInTheColourOfItsComponents()
        {
            string template = Template();
            SimpleMergeItem code = new SimpleMergeItem { FieldName = "Name", FieldValue = "Alice" };
            // The Barcode render type with QR draws the field's value, Alice, as a picture;
            // OptionValue gives the foreground as red, green and blue components.
            code.FieldOptions.RenderType = MailMergeRenderType.Barcode;
            code.FieldOptions.BarcodeType = DocumentBarcodeType.QR;
            code.FieldOptions.OptionValue = "ForeColor=0,128,0";

            ManipulateWordDocumentTaskResults results = Merge(template, "Label", code);

            using (WordprocessingDocument merged = WordprocessingDocument.Open(WFFile.OpenRead(results.FileBookmark.WorkflowPath), false))
            using (Stream image = merged.MainDocumentPart.ImageParts.Single().GetStream())
            using (Bitmap picture = new Bitmap(image))
                Assert.Contains(Enumerable.Range(0, picture.Width * picture.Height), i => picture.GetPixel(i % picture.Width, i / picture.Width).ToArgb() == Color.FromArgb(0, 128, 0).ToArgb());
        }

        // The task's mail merge of the one item on the template, saved under the given name in the test's folder.
        private ManipulateWordDocumentTaskResults Merge(string template, string fileName, SimpleMergeItem item)
        {
            // One MailMergeOptions holding the single item, with no find/replace.
            ManipulationOptions manipulations = new ManipulationOptions();
            MailMergeOptions merge = new MailMergeOptions();
            merge.SimpleMergeItems.Add(item);
            manipulations.MailMergeOptions.Add(merge);
            return new MailMergeTaskModule().Execute(new ManipulateWordDocumentTaskOptions
            {
                FileDirectory = directory,
                InputDocument = new WorkflowFileData(template, WorkflowFileFlags.TemporaryFile),
                ManipulationOptions = manipulations,
                SaveOptions = new SaveDocumentOptions { RenameFile = true, FileName = fileName },
            });
        }

        private static void AssertMerged(string file, string text)
        {
            // Opens the result read-only from the stream WFFile.OpenRead gives.
            using (WordprocessingDocument merged = WordprocessingDocument.Open(WFFile.OpenRead(file), false))
            {
                W.Body body = merged.MainDocumentPart.Document.Body;
                Assert.Equal(text, string.Concat(body.Descendants<W.Text>().Select(t => t.Text)));
                Assert.Empty(body.Descendants<W.SimpleField>());
            }
        }
    }
}
