namespace Obnevio.Workflow.Activities.PDF.Field
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Data;

    /// <summary>
    /// Represents the data file produced by the PDF Signature activity.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public sealed class PDFSignatureListing : WorkflowFileData, IDisposable
    {
        // Column names used to store signature information
        public const string SignDateColumn = "SignDate";
        /// <summary>
        /// These names are both the file's column keys and the resource keys for the column
        /// captions, so renaming one affects both.
        /// </summary>
        public const string SignReasonColumn = "SignReason";
        public const string SignerColumn = "Signer";
        /// <summary>
        /// The trusted column holds the signature's IsValid value.
        /// </summary>
        public const string IsTrustedColumn = "IsTrusted";
        public const string IsModifiedColumn = "IsModified";

        /// <summary>
        /// Reader and writer hold open files and are not serialized; a deserialized instance has
        /// neither and cannot read or write until a new one is made.
        /// </summary>
        [NonSerialized]
        private WorkflowDataTableWriter writer;

        [NonSerialized]
        private WorkflowDataTableReader reader;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFSignatureListing"/> class.
        /// </summary>
        /// <param name="fileName">The path of the file.</param>
        public PDFSignatureListing(string fileName)
            : base(fileName, WorkflowFileFlags.PublicAccess | WorkflowFileFlags.TokenAccess)
        {
        }

        /// <summary>
        /// Creates a new <see cref="PDFSignatureListing"/> instance for read purposes.
        /// </summary>
        /// <param name="windowsFilename">The path of the binary file on the windows file-system.</param>
        /// <param name="workflowPath">The workflow path of the file.</param>
        public static PDFSignatureListing CreateForRead(string windowsFilename, string workflowPath)
        {
            // Reads the binary file from one path while the listing is known by its workflow path.
            return new PDFSignatureListing(workflowPath)
                {
                    reader = new WorkflowDataTableReader(windowsFilename)
                };
        }

        /// <summary>
        /// Creates a new <see cref="PDFSignatureListing"/> instance for write purposes.
        /// </summary>
        /// <param name="fileName">The path of the file.</param>
        /// <param name="attributes">The attributes to be added to the file.</param>
        /// <returns>A <see cref="PDFSignatureListing"/> instance.</returns>
        public static PDFSignatureListing CreateForWrite(string fileName, Dictionary<string, string> attributes)
        {
            // The folder is created first so the writer can open the file in it.
            string dir = System.IO.Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // A null attribute set is replaced with an empty one before it reaches the writer.
            if (attributes == null)
            {
                attributes = new Dictionary<string, string>();
            }

            return new PDFSignatureListing(fileName)
                {
                    writer = new WorkflowDataTableWriter(fileName, PDFSignatureListing.CreateColumns(null), attributes)
                };
        }

        /// <summary>
        /// Creates a collection of columns.
        /// </summary>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns>A <see cref="WorkflowDataColumnCollection"/> instance.</returns>
        public static WorkflowDataColumnCollection CreateColumns(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentUICulture;
            }

            // The column order here must match the argument order in AddSignature's row write.
            return new WorkflowDataColumnCollection()
            {
                { PDFSignatureListing.SignDateColumn, typeof(DateTime), Obnevio.Workflow.CommonWorkflowTokens.ResourceManager.GetString(PDFSignatureListing.SignDateColumn, cultureInfo), TokenMetaTypes.Date },
                { PDFSignatureListing.SignReasonColumn, typeof(string), Obnevio.Workflow.CommonWorkflowTokens.ResourceManager.GetString(PDFSignatureListing.SignReasonColumn, cultureInfo), TokenMetaTypes.ValueType },
                { PDFSignatureListing.SignerColumn, typeof(string), Obnevio.Workflow.CommonWorkflowTokens.ResourceManager.GetString(PDFSignatureListing.SignerColumn, cultureInfo), TokenMetaTypes.ValueType | TokenMetaTypes.Person | TokenMetaTypes.UserName },
                { PDFSignatureListing.IsTrustedColumn, typeof(bool), Obnevio.Workflow.CommonWorkflowTokens.ResourceManager.GetString(PDFSignatureListing.IsTrustedColumn, cultureInfo), TokenMetaTypes.Boolean },
                { PDFSignatureListing.IsModifiedColumn, typeof(bool), Obnevio.Workflow.CommonWorkflowTokens.ResourceManager.GetString(PDFSignatureListing.IsModifiedColumn, cultureInfo), TokenMetaTypes.Boolean },
            };
        }

        /// <summary>
        /// Gets the given signature from the signatures file.
        /// </summary>
        /// <param name="fileName">The name of the data file.</param>
        /// <param name="currentIteration">The index of the row to fetch the signature from.</param>
        /// <returns>A <see cref="PDFSignatureValue"/> instance representing the PDF signature.</returns>
        public static PDFSignatureValue GetSignature(string fileName, int currentIteration)
        {
            // Opens the file for one lookup and closes it on return.
            using (PDFSignatureListing listing = new PDFSignatureListing(fileName))
            {
                listing.reader = new WorkflowDataTableReader(fileName);
                WorkflowDataRow row = listing.reader.GetNthRow(currentIteration);
                // Rows that are not data rows yield null, as does a missing row.
                if ((row != null) && (row.RowType == WorkflowDataRowType.Data))
                {
                    return listing.CreateSignature(row);
                }

                return null;
            }
        }

        /// <summary>
        /// Flush and close the given file data.
        /// </summary>
        public void Dispose()
        {
            // Each handle is set to null after disposal so a second Dispose call does nothing.
            if (this.reader != null)
            {
                this.reader.Dispose();
                this.reader = null;
            }

            if (this.writer != null)
            {
                this.writer.Dispose();
                this.writer = null;
            }
        }

        /// <summary>
        /// Adds a signature to the file.
        /// </summary>
        /// <param name="signature">The PDF signature to add.</param>
        public void AddSignature(PDFSignatureValue signature)
        {
            // Does nothing on a listing made for reading.
            if (this.writer != null)
            {
                // Values must follow the column order: date, reason, signer, valid, modified.
                this.writer.WriteRow(
                    signature.SignDate,
                    signature.SignReason,
                    signature.Signer,
                    signature.IsValid,
                    signature.IsModified);
            }
        }

        /// <summary>
        /// Gets the next signature in the file.
        /// </summary>
        /// <returns>A <see cref="PDFSignatureValue"/> instance representing the PDF signature.</returns>
        public PDFSignatureValue GetNextSignature()
        {
            // Returns null on a listing made for writing, at the end of the file, or on a row that
            // is not a data row.
            if (this.reader != null)
            {
                WorkflowDataRow row = this.reader.GetNextRow();
                if ((row != null) && (row.RowType == WorkflowDataRowType.Data))
                {
                    return this.CreateSignature(row);
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a signature from a data row.
        /// </summary>
        /// <param name="row">The workflow data row containing the signature.</param>
        /// <returns>A <see cref="PDFSignatureValue"/> instance representing the PDF signature.</returns>
        private PDFSignatureValue CreateSignature(WorkflowDataRow row)
        {
            // The casts assume the column types set in CreateColumns; a row of other types throws.
            return new PDFSignatureValue()
            {
                SignDate = (DateTime)row[PDFSignatureListing.SignDateColumn],
                Signer = (string)row[PDFSignatureListing.SignerColumn],
                SignReason = (string)row[PDFSignatureListing.SignReasonColumn],
                IsValid = (bool)row[PDFSignatureListing.IsTrustedColumn],
                IsModified = (bool)row[PDFSignatureListing.IsModifiedColumn],
            };
        }
    }
}
