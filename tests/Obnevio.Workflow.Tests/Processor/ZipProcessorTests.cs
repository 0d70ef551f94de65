using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.Activities.ZipFiles.Runtime;
using Obnevio.Workflow.Zip;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor's zip run (003) from an option file written by 001's own ZipFilesTaskOptions.
    public class ZipProcessorTests
    {
        [Fact]
        public void ZipRunArchivesTheInputFolderWithItsSubfolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
            string input = Path.Combine(root, "in");
            Directory.CreateDirectory(Path.Combine(input, "sub"));
            File.WriteAllText(Path.Combine(input, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(input, "sub", "b.txt"), "beta");
            Run(input, root);

            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(root, "out.zip")))
            {
                Assert.Equal(new[] { "a.txt", "sub/b.txt" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n));
                using (StreamReader reader = new StreamReader(zip.GetEntry(zip.Entries.First(e => e.Name == "b.txt").FullName).Open()))
                    Assert.Equal("beta", reader.ReadToEnd());
            }
            Directory.Delete(root, true);
        }

        // An archive already in the output folder is the one the run adds to: a run with nothing to add leaves it as it was.
        [Fact]
        public void ZipRunWithNothingToAddKeepsTheArchiveAlreadyThere()
        {
            string root = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
            string input = Path.Combine(root, "in");
            Directory.CreateDirectory(input);
            using (ZipArchive zip = ZipFile.Open(Path.Combine(root, "out.zip"), ZipArchiveMode.Create))
                zip.CreateEntry("old.txt");
            Run(input, root);

            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(root, "out.zip")))
                Assert.Equal("old.txt", Assert.Single(zip.Entries).FullName);
            Directory.Delete(root, true);
        }

        // The zip processor run on the option file of a task that archives the input folder into out.zip in the root.
        private static void Run(string input, string root)
        {
            var options = new ZipFilesTaskOptions { InputPath = input, OutputPath = root, ZipFileName = "out.zip", VolumeZip = false };
            string optionFile = Path.Combine(root, "run.ZipFiles");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            new ZipFileHandler().Execute(optionFile);
        }
    }
}
