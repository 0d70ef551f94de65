/*
 * Checks a document download end to end. The test makes a repository and stores a small text file
 * as the electronic file of a new document. It then writes download options naming that entry and
 * an output folder into an XML option file and runs the exporter on that file. Finally it opens
 * the volume the exporter wrote and compares the exported content with what was imported.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.DownloadEntry.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.DocumentProcessor;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor's document download (003 DownloadEntryExporter) from an option file written by
    // 001's own DownloadEntryTaskOptions, on a document of the repository stand-in.
    public class DownloadProcessorTests
    {
        [Fact]
        public void DownloadRunWritesTheDocumentsElectronicFileIntoAVolume()
        {
            string dir = Path.Combine(Path.GetTempPath(), "download-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string edoc = Path.Combine(dir, "order.txt");
            File.WriteAllText(edoc, "order 7");

            // The repository name and credentials created here are the ones the profile below uses
            // to connect.
            Server.Open("localhost").CreateRepository("DownloadJobs", "admin", "secret");
            var profile = new ConnectionProfile("download", "localhost", "DownloadJobs", "admin", "secret");
            int entryId;
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Order", db.RootFolder, null, false);
                // Update runs only after the inner using block has disposed the write stream, so
                // the import is finished before the extension and MIME type are saved.
                using (LFElectFile electFile = doc.ElectFile)
                {
                    using (LFElectFileWriteStream stream = electFile.WriteStream)
                        stream.Import(edoc);
                    electFile.Extension = "txt";
                    electFile.Mimetype = "text/plain";
                    electFile.Update();
                }
                // The ID is read while the connection is still open and is carried into the
                // options as the entry to download.
                entryId = doc.ID;
            }

            string output = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            var options = new DownloadEntryTaskOptions
            {
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = entryId },
                DownloadEntryDestination = output,
                Options = new ExportedEntryOptions { Name = "Order", VolumeFile = "order", DocumentExportOption = DocumentExportStyle.ExportContents, IncludeEdocFile = true, IncludeImages = false, IncludeText = false }
            };
            string optionFile = Path.Combine(dir, "run.DownloadEntry");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            var exporter = new DownloadEntryExporter();
            exporter.Execute(optionFile);

            // False means the exporter did not flag the run as one to repeat.
            Assert.False(exporter.ShouldRetry);
            using (WFVolumeReader volume = WFVolume.OpenReader(Path.Combine(output, "order" + WFVolumeBase.VolumeFileExtension), WFVolumePathType.Windows))
            {
                // Single throws unless the volume lists exactly one file, so any extra exported
                // item also fails the test.
                WFVolumeFile file = volume.Single();
                // "order 7" is the text imported at the start, so equality shows the content
                // passed unchanged through the repository and the volume.
                Assert.Equal("order 7", File.ReadAllText(file.File.FullName));
            }
            Directory.Delete(dir, true);
        }
    }
}
