/*
 * Runs a PDF task in the calling process and leaves its results in files the activity reads back.
 * Execute picks the form-field task when Options is set, otherwise the metadata task. The
 * form-field task exports the entry's electronic file to a temporary PDF and reads fields, writes
 * fields or lists signatures from it. Only the read and write tasks save an ExecutorResultFile to
 * ResultPath. Writing stamps into a second temporary file and imports that back into the document
 * under a write lock. Both temporary files are deleted on every path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>
    /// Runs a PDF task in the calling process (the engine, or the external processor's ProcessPDF):
    /// reads or writes the form fields of an entry's electronic PDF or lists its signatures
    /// (PDFFormFieldTaskOptions), or reads
    /// the document information of a PDF file (PDFMetadataTaskOptions), and writes the results the
    /// activity reads back to the options' ResultPath.
    /// </summary>
    public class InProcessPDFExecutor
    {
        public InProcessPDFExecutor(PDFFormFieldTaskOptions options)
        {
            this.Options = options;
        }

        /// <summary>
        /// This constructor leaves Options null, which is what makes Execute run the metadata task.
        /// </summary>
        public InProcessPDFExecutor(PDFMetadataTaskOptions options)
        {
            this.MetadataTaskOptions = options;
        }

        /// <summary>The form-field task; when null the metadata task runs.</summary>
        public PDFFormFieldTaskOptions Options { get; set; }

        public PDFMetadataTaskOptions MetadataTaskOptions { get; set; }

        /// <summary>A PDF task is never retried: every failure is final.</summary>
        public bool ShouldRetry { get; set; }

        public void Execute()
        {
            // When both options are set, the form-field task runs.
            if (this.Options != null)
                ExecuteFieldTask();
            else
                ExecuteMetadataTask();
        }

        private void ExecuteFieldTask()
        {
            // Fields and Groups fall back to empty collections so the later steps can iterate
            // them; Metadata is filled only by ReadFields when ReadStandardMetadata is set.
            ExecutorResultFile result = new ExecutorResultFile
            {
                Fields = this.Options.PDFFields ?? new PDFFieldProxyCollection(),
                Groups = this.Options.PDFGroups ?? new List<PDFFieldGroup>(),
                Metadata = new Hashtable()
            };
            // GetTempFileName creates an empty file that Export overwrites; the finally deletes it
            // after any outcome, including the early return and exceptions.
            string source = Path.GetTempFileName();
            try
            {
                using (LFConnection connection = LFConnection.OpenConnection(this.Options.ConnectionProfile.ToConnectionInfo()))
                using (ILFEntry entry = connection.Repository.GetEntryById(this.Options.EntryInformation.Id))
                {
                    ILFDocument document = entry as ILFDocument;
                    // Any entry that is not an ILFDocument stops the task here, before anything is
                    // exported.
                    if (document == null)
                        throw new InvalidOperationException(string.Format("Entry {0} is not a document.", entry.ID));
                    using (LFElectFile electFile = document.ElectFile)
                    using (LFElectFileReadStream stream = electFile.ReadStream)
                    {
                        // The inner using blocks close the file and stream before the exported PDF
                        // is opened by the task.
                        stream.Export(source);
                    }

                    switch (this.Options.TaskType)
                    {
                        case PDFFormFieldTaskType.FieldReader:
                            ReadFields(source, result);
                            break;
                        case PDFFormFieldTaskType.FieldWriter:
                            WriteFields(source, result, document);
                            break;
                        case PDFFormFieldTaskType.SignatureVerification:
                            WriteSignatures(source);
                            // Returns without saving the result file: the signature listing
                            // written to ResultPath is the only output, and the finally still
                            // deletes the temporary PDF.
                            return;
                        default:
                            throw new NotSupportedException(string.Format("The PDF task {0} is not run by this executor.", this.Options.TaskType));
                    }
                }
                // Saved after the connection is closed; for the write task this includes the
                // errors gathered while writing.
                result.Save(this.Options.ResultPath);
            }
            finally
            {
                File.Delete(source);
            }
        }

        private void ReadFields(string source, ExecutorResultFile result)
        {
            using (PDFFieldCollection fields = new PDFFieldCollection(source, new List<PDFFieldType>(), this.Options.PasswordBytes))
            {
                // Proxies are matched to this PDF's fields before their data is read from them.
                result.Fields.MatchToPDFFields(fields);
                result.Fields.ReadDataFromPDFFields(fields);
                foreach (PDFFieldGroup group in result.Groups)
                {
                    // Each run replaces a group's results instead of adding to earlier ones.
                    group.Results = new List<PDFFieldProxy>();
                    foreach (PDFField field in GroupFields(fields, group))
                    {
                        // A null proxy means the factory makes none for that field's type, and the
                        // field is left out of the group.
                        PDFFieldProxy proxy = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                        if (proxy == null)
                            continue;
                        proxy.ReadFieldData(field.FieldData);
                        group.Results.Add(proxy);
                    }
                }
            }
            if (this.Options.ReadStandardMetadata)
            {
                // Opened after the field collection is disposed; every Info entry is copied, and
                // the reader is closed in the finally.
                PdfReader reader = new PdfReader(source, this.Options.PasswordBytes);
                try
                {
                    foreach (var item in reader.Info)
                        result.Metadata[item.Key] = item.Value;
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Fills the selected fields, and each group's fields in order with the group's values, then saves
        /// the PDF back into the document (TargetPDFDestination is the step's downloaded copy, which the
        /// published cleanup step deletes).
        /// </summary>
        private void WriteFields(string source, ExecutorResultFile result, ILFDocument document)
        {
            List<PDFField> groupFields = new List<PDFField>();
            // Group members are paired with their values while the collection is open, because
            // GroupFields is lazy and the collection is disposed before stamping.
            Dictionary<PDFField, string> groupValues = new Dictionary<PDFField, string>();
            using (PDFFieldCollection fields = new PDFFieldCollection(source, new List<PDFFieldType>(), this.Options.PasswordBytes))
            {
                result.Fields.MatchToPDFFields(fields);
                foreach (PDFFieldGroup group in result.Groups)
                {
                    List<PDFField> members = GroupFields(fields, group).ToList();
                    // The i-th ordered member gets the i-th value, stopping at the shorter list:
                    // three fields and two values leave the third field untouched; null Values
                    // sets nothing.
                    for (int i = 0; i < members.Count && group.Values != null && i < group.Values.Count; i++)
                        groupValues[members[i]] = group.Values[i];
                }
            }

            // Output goes to a second temporary file so the source PDF is not written while the
            // reader holds it.
            string target = Path.GetTempFileName();
            PdfReader reader = new PdfReader(source, this.Options.PasswordBytes);
            using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                PdfStamper stamper = new PdfStamper(reader, output);
                AcroFields acroFields = stamper.AcroFields;
                acroFields.GenerateAppearances = this.Options.GenerateAppearances;
                foreach (PDFFieldProxy field in result.Fields)
                    result.Fields.Errors.AddRange(PDFUtility.WriteFieldValueToPDF(acroFields, field));
                foreach (KeyValuePair<PDFField, string> value in groupValues)
                    acroFields.SetField(value.Key.Name, value.Value);
                if (this.Options.MetadataTable.Count > 0)
                {
                    // Starts from the PDF's existing Info and lays MetadataTable on top, so table
                    // keys replace matching entries and the other entries are kept.
                    var info = new System.util.NullValueDictionary<string, string>();
                    foreach (var item in reader.Info)
                        info[item.Key] = item.Value;
                    foreach (DictionaryEntry item in this.Options.MetadataTable)
                        info[Convert.ToString(item.Key)] = Convert.ToString(item.Value);
                    stamper.MoreInfo = info;
                }
                stamper.FormFlattening = this.Options.FlattenFields;
                // FormFlattening is set before Close, which is when the stamper writes the output
                // file.
                stamper.Close();
            }
            // The reader is closed only after the stamper has finished writing the target.
            reader.Close();

            try
            {
                // The lock is taken inside the try, so the finally always unlocks and deletes the
                // stamped temporary file, even if importing fails.
                document.LockObject(LFLockType.Write);
                using (LFElectFile electFile = document.ElectFile)
                {
                    using (LFElectFileWriteStream stream = electFile.WriteStream)
                    {
                        stream.Import(target);
                    }
                    // Update is called after the write stream is closed, once the new content has
                    // been imported.
                    electFile.Update();
                }
            }
            finally
            {
                document.UnlockObject();
                File.Delete(target);
            }
        }

        /// <summary>
        /// Lists the document's signatures into the signature listing at ResultPath: when and by whom
        /// each was signed, why, whether it verifies and whether the document changed after it.
        /// </summary>
        private void WriteSignatures(string source)
        {
            PdfReader reader = new PdfReader(source, this.Options.PasswordBytes);
            try
            {
                AcroFields fields = reader.AcroFields;
                using (PDFSignatureListing listing = PDFSignatureListing.CreateForWrite(this.Options.ResultPath, null))
                {
                    foreach (string name in fields.GetSignatureNames())
                    {
                        PdfPkcs7 signature = fields.VerifySignature(name);
                        // The last flag is true when the signature does not cover the whole
                        // document, meaning the document changed after it was signed.
                        listing.AddSignature(new PDFSignatureValue(signature.SignDate, signature.SignName, signature.Reason,
                            signature.Verify(), !fields.SignatureCoversWholeDocument(name)));
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// The fields whose names match the group's pattern (on the group's page unless it is global),
        /// ordered by the number the pattern captures, else by name.
        /// </summary>
        private static IEnumerable<PDFField> GroupFields(PDFFieldCollection fields, PDFFieldGroup group)
        {
            // An empty or null group pattern falls back to PDFUtility.DefaultGroupRegex.
            Regex pattern = new Regex(string.IsNullOrEmpty(group.Regex) ? PDFUtility.DefaultGroupRegex : group.Regex);
            // The query is lazy and runs each time it is enumerated, so callers must enumerate it
            // while the field collection is still open.
            return fields
                .Where(field => (group.IsGlobal || field.Page == group.Page) && pattern.IsMatch(field.Name))
                .Select(field => new { Field = field, Match = pattern.Match(field.Name) })
                .OrderBy(item => item.Match.Groups.Count > 1 && int.TryParse(item.Match.Groups[1].Value, out int number) ? number : int.MaxValue)
                .ThenBy(item => item.Field.Name, StringComparer.Ordinal)
                .Select(item => item.Field);
        }

        /// <summary>
        /// Reads the document information of the input PDF into the metadata result file and the
        /// executor result file, and leaves a copy of the PDF at PDFResultPath.
        /// </summary>
        private void ExecuteMetadataTask()
        {
            PDFMetadataTaskOptions options = this.MetadataTaskOptions;
            string input = options.InputDocument.WorkflowPath;
            PDFMetadataResults metadataResults = new PDFMetadataResults();
            Hashtable metadata = new Hashtable();
            // Opened without a password, unlike the form-field task.
            PdfReader reader = new PdfReader(input);
            try
            {
                foreach (var item in reader.Info)
                {
                    // The same Info entries go both to the metadata results and to the hashtable
                    // saved in the executor result file.
                    metadataResults.MetadataValues[item.Key] = item.Value;
                    metadata[item.Key] = item.Value;
                }
            }
            finally
            {
                reader.Close();
            }

            // The metadata XML is written only when a path is given; the PDF copy overwrites any
            // existing file.
            if (!string.IsNullOrEmpty(options.MetadataResultPath))
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(options.MetadataResultPath))
                    metadataResults.WriteXml(writer, null);
            }
            if (!string.IsNullOrEmpty(options.PDFResultPath))
                File.Copy(input, options.PDFResultPath, true);
            // The result file is always saved, with empty field and group lists and the task's
            // ProxyOptions.
            new ExecutorResultFile
            {
                Fields = new PDFFieldProxyCollection(),
                Groups = new List<PDFFieldGroup>(),
                Metadata = metadata,
                Options = options.ProxyOptions
            }.Save(options.ResultPath);
        }
    }
}
