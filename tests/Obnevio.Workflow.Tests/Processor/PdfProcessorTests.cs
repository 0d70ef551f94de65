/*
 * Drives the PDF processor through field reading, field writing, group reading, signature
 * verification and a metadata run. Each test builds a PDF with iTextSharp and, where an entry is
 * needed, stores it as a new document's electronic file through AddDocument. It then serializes
 * task options into an option file and passes that file to ProcessPDF, through Run or directly.
 * Afterwards it inspects either the result file at ResultPath or the PDF stored back on the entry.
 * WriteForm and AddDocument are internal so other test classes can reuse them, and all field tests
 * share one repository, created on first use.
 */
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
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The external processor's PDF run (003 ProcessPDF over 002's InProcessPDFExecutor) from an option file
    // written by 002's own PDFFormFieldTaskOptions, on documents of the repository stand-in.
    public class PdfProcessorTests
    {
        [Fact]
        public void FieldReaderRunReadsTheFormFieldsOfTheEntrysPdf()
        {
            // Each test works in a fresh GUID-named folder, so the fixed option and result file
            // names never collide between tests.
            string dir = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "form.pdf");
            // The form gets one text field whose name matches the proxy below and whose preset
            // value is what the reader must report.
            WriteForm(pdf, "Order form", "Customer", "Acme");

            var profile = new ConnectionProfile("pdf", "localhost", "PdfJobs", "admin", "secret");
            int entryId = AddDocument(profile, pdf);

            // One field proxy named like the form field, no groups, and an empty target
            // destination, since a reader run writes nothing back.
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
            Run(options, dir);

            var result = new ExecutorResultFile();
            result.Load(options.ResultPath);
            // IsMatched asserts the requested field was found in the PDF, and Single asserts
            // exactly one field result came back.
            Assert.True(result.Fields.IsMatched);
            Assert.Equal("Acme", result.Fields.Single().FieldData);
            Directory.Delete(dir, true);
        }

        // The field-writer run stamps the values into the entry's PDF and stores it back on the entry.
        [Fact]
        public void FieldWriterRunStoresTheValuesInTheEntrysPdf()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "order.pdf");
            WriteForm(pdf, "Order form", "Customer", "Acme");
            var profile = new ConnectionProfile("pdf", "localhost", "PdfJobs", "admin", "secret");
            int entryId = AddDocument(profile, pdf);
            // The proxy is selected and given its new value before the options are serialized: the
            // processor receives only the option file's path, so anything set afterwards would not
            // reach it.
            PDFFieldProxy customer = PDFFieldProxyFactory.CreatePDFFieldProxy("Customer", "Customer", PDFFieldType.TextBox, 1, 0);
            customer.Selected = true;
            PDFUtility.SetFieldValue(customer, "Globex");
            var options = new PDFFormFieldTaskOptions
            {
                TaskType = PDFFormFieldTaskType.FieldWriter,
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = entryId },
                PDFFields = new PDFFieldProxyCollection { customer },
                PDFGroups = new List<PDFFieldGroup>(),
                ResultPath = Path.Combine(dir, "result.xml"),
                TargetPDFDestination = string.Empty
            };
            Run(options, dir);

            // The check exports the PDF from the entry through a new connection rather than
            // reading the local file, so it sees what the run stored in the repository.
            string stored = Path.Combine(dir, "stored.pdf");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            using (LFElectFile electFile = ((ILFDocument)connection.Repository.GetEntryById(entryId)).ElectFile)
            using (LFElectFileReadStream stream = electFile.ReadStream)
                stream.Export(stored);
            PdfReader reader = new PdfReader(stored);
            // The field started out with the value WriteForm gave it; reading the new value proves
            // the stored PDF was replaced.
            Assert.Equal("Globex", reader.AcroFields.GetField("Customer"));
            // The reader is closed before the folder is deleted, since it reads from the exported
            // file inside it.
            reader.Close();
            Directory.Delete(dir, true);
        }

        // A group of the designer's default pattern lists its fields in the order of their numbers, ten after two.
        [Fact]
        public void FieldReaderRunOrdersAGroupsFieldsByTheirWholeNumber()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "lines.pdf");
            // The fields are written out of order (second, tenth, first), so the expected Line1,
            // Line2, Line10 can only come from numeric ordering; plain string order would give
            // Line1, Line10, Line2.
            WriteForm(pdf, "Order lines", "Line2", "Bolts", "Line10", "Nuts", "Line1", "Screws");
            var profile = new ConnectionProfile("pdf", "localhost", "PdfJobs", "admin", "secret");
            var options = new PDFFormFieldTaskOptions
            {
                TaskType = PDFFormFieldTaskType.FieldReader,
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = AddDocument(profile, pdf) },
                PDFFields = new PDFFieldProxyCollection(),
                PDFGroups = new List<PDFFieldGroup> { new PDFFieldGroup("Lines", string.Empty, "Line" + PDFUtility.DefaultGroupRegex) },
                ResultPath = Path.Combine(dir, "result.xml"),
                TargetPDFDestination = string.Empty
            };
            Run(options, dir);

            var result = new ExecutorResultFile();
            result.Load(options.ResultPath);
            // Single also requires that the result file holds exactly one group.
            Assert.Equal(new[] { "Line1", "Line2", "Line10" }, result.Groups.Single().Results.Select(field => field.Name));
            Directory.Delete(dir, true);
        }

        // The metadata run reads the document information of the input PDF into the result file.
        [Fact]
        public void MetadataRunReadsTheDocumentInformation()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "quote.pdf");
            // A form-less PDF whose only point is the Title set in its document information.
            using (FileStream output = File.Create(pdf))
            {
                Document document = new Document();
                PdfWriter.GetInstance(document, output);
                document.AddTitle("Quote 7");
                document.Open();
                document.Add(new Paragraph("Quote"));
                document.Close();
            }
            // The input is a plain file path rather than an entry, so this run needs no connection
            // profile or repository.
            var options = new PDFMetadataTaskOptions { InputDocument = new WorkflowFileData { WorkflowPath = pdf }, ResultPath = Path.Combine(dir, "result.xml") };
            string optionFile = Path.Combine(dir, "run.PDFMetadata");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            // Called directly rather than through Run, because these are metadata options written
            // under their own option file name.
            new ProcessPDF().Execute(optionFile);

            var result = new ExecutorResultFile();
            result.Load(options.ResultPath);
            // The Title key carries the value set by AddTitle above.
            Assert.Equal("Quote 7", result.Metadata["Title"]);
            Directory.Delete(dir, true);
        }

        // Writes a one-page form under the title with text fields, given as name and value pairs, one under the other.
        internal static void WriteForm(string pdf, string title, params string[] fields)
        {
            using (FileStream output = File.Create(pdf))
            {
                Document document = new Document();
                // The writer is kept because AddAnnotation needs it, and fields are added after
                // Open, once there is a page to place them on.
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                document.Add(new Paragraph(title));
                // Arguments alternate name and value, so the loop steps by two and an odd count
                // makes fields[i + 1] throw. Each field is 200 by 20 points: i=0 spans y 700 to
                // 720 and i=2 spans 650 to 670, so pairs stand 50 points apart down the page. From
                // the sixteenth pair (i=30) onward, y goes negative.
                for (int i = 0; i < fields.Length; i += 2)
                    writer.AddAnnotation(new TextField(writer, new Rectangle(50, 700 - 25 * i, 250, 720 - 25 * i), fields[i]) { Text = fields[i + 1] }.GetTextField());
                // Close finishes the PDF into the stream before the using block disposes it.
                document.Close();
            }
        }

        // The external processor's PDF run on the option file that the options write into the folder.
        private static void Run(PDFFormFieldTaskOptions options, string dir)
        {
            // Every field run uses this same option file name; tests stay apart only because each
            // passes its own folder.
            string optionFile = Path.Combine(dir, "run.PDFFields");
            using (XmlWriter writer = XmlWriter.Create(optionFile))
                options.WriteXml(writer, null);

            // The using block above has already disposed the writer, so the option file is
            // complete when the processor reads it.
            new ProcessPDF().Execute(optionFile);
        }

        /// <summary>
        /// Creates the repository if the profile's name is not yet listed. It then stores the PDF
        /// as the electronic file of a new document in the root folder, named after the file
        /// without its extension ("form.pdf" becomes "form"), and returns the new entry's ID.
        /// </summary>
        internal static int AddDocument(ConnectionProfile profile, string pdf)
        {
            // The existence check lets several tests and classes share one repository name instead
            // of creating it twice.
            if (!Server.Open("localhost").Repositories.Any(r => r.Name == profile.Repository))
                Server.Open("localhost").CreateRepository(profile.Repository, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create(Path.GetFileNameWithoutExtension(pdf), db.RootFolder, null, true);
                using (LFElectFile electFile = doc.ElectFile)
                {
                    using (LFElectFileWriteStream stream = electFile.WriteStream)
                        stream.Import(pdf);
                    electFile.Extension = "pdf";
                    electFile.Mimetype = "application/pdf";
                    // Extension and MIME type are set before Update, so they are saved together
                    // with the imported content.
                    electFile.Update();
                }
                // Callers open their own connections with the same profile to reach the entry by
                // this ID.
                return doc.ID;
            }
        }

        [Fact]
        public void SignatureVerificationRunListsTheSignaturesOfTheEntrysPdf()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdfsig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string plain = Path.Combine(dir, "plain.pdf"), signed = Path.Combine(dir, "signed.pdf");
            // An unsigned one-page PDF is written first; the signature is then applied while
            // copying it into a second file.
            using (FileStream output = File.Create(plain))
            {
                Document document = new Document();
                PdfWriter.GetInstance(document, output);
                document.Open();
                document.Add(new Paragraph("Contract"));
                document.Close();
            }
            // A 2048-bit RSA key pair and a self-signed certificate (same issuer and subject,
            // serial 1) are made on every run, so the test needs no key store.
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();
            var certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetSerialNumber(BigInteger.One);
            certificateGenerator.SetIssuerDN(new X509Name("CN=Signer"));
            certificateGenerator.SetSubjectDN(new X509Name("CN=Signer"));
            // Validity runs from one day before to one day after now, so the certificate is
            // current both when signing and when the run verifies.
            certificateGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certificateGenerator.SetPublicKey(keys.Public);
            X509Certificate certificate = certificateGenerator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            using (FileStream output = File.Create(signed))
            {
                // CreateSignature copies the plain PDF into the signed file, and closing the
                // stamper writes the signature.
                PdfStamper stamper = PdfStamper.CreateSignature(new PdfReader(plain), output, '\0');
                PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                // The private key and a one-certificate chain sign the document; the reason set
                // next is what the listing must report.
                appearance.SetCrypto(keys.Private, new[] { certificate }, null, PdfSignatureAppearance.SelfSigned);
                appearance.Reason = "Approved";
                // A visible signature field named "Approval" on page 1, spanning (100,100) to
                // (200,150).
                appearance.SetVisibleSignature(new Rectangle(100, 100, 200, 150), 1, "Approval");
                stamper.Close();
            }

            var profile = new ConnectionProfile("pdf", "localhost", "PdfJobs", "admin", "secret");
            var options = new PDFFormFieldTaskOptions
            {
                TaskType = PDFFormFieldTaskType.SignatureVerification,
                ConnectionProfile = profile,
                EntryInformation = new EntryInformation82 { Id = AddDocument(profile, signed) },
                PDFFields = new PDFFieldProxyCollection(),
                PDFGroups = new List<PDFFieldGroup>(),
                ResultPath = Path.Combine(dir, "signatures.xml"),
                TargetPDFDestination = string.Empty
            };
            Run(options, dir);

            // Both arguments are the result path the verification run wrote to.
            using (PDFSignatureListing listing = PDFSignatureListing.CreateForRead(options.ResultPath, options.ResultPath))
            {
                PDFSignatureValue signature = listing.GetNextSignature();
                Assert.Equal("Approved", signature.SignReason);
                // False because the stored PDF was not changed after it was signed.
                Assert.False(signature.IsModified);
                // A second call returning null proves the listing holds exactly one signature.
                Assert.Null(listing.GetNextSignature());
            }
            Directory.Delete(dir, true);
        }
    }
}
