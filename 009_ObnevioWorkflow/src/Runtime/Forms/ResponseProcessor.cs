using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Parses a multipart body, writing each part with a Content-Id to a file under the target
    /// directory.
    /// </summary>
    internal class ResponseProcessor
    {
        private List<FileBookmark> attachmentFiles = new List<FileBookmark>();
        private string temporaryDirectory;
        private long length;

        public ResponseProcessor(string boundary, string temporaryDirectory, long length)
        {
            this.length = length;
            this.Boundary = boundary;
            // Boundary lines in the body carry a "--" prefix, and the closing line ends with "--".
            this.BoundaryWithPrefix = ApiConstant.DOUBLE_HYPHEN + this.Boundary;
            // This is the closing boundary line, with both the leading and trailing "--".
            this.EndBoundary = this.BoundaryWithPrefix + ApiConstant.DOUBLE_HYPHEN;
            this.temporaryDirectory = temporaryDirectory;
        }

        public FileBookmark[] GetDownloadedAttachments()
        {
            return attachmentFiles.ToArray();
        }

        /// <summary>
        /// This function was written to parse through responses in a multi-part envelope.
        /// </summary>
        public void RetrieveAndStoreAttachment(Stream mimeStream)
        {
            using (MultipartReader readerStream = new MultipartReader(mimeStream, this.length))
            {
                string currentBoundary = string.Empty;
                // Skips any preamble up to the first "--boundary" line.
                do
                {
                    currentBoundary = readerStream.ReadLine();
                }
                while (!readerStream.Eof && currentBoundary != BoundaryWithPrefix);
                while (!readerStream.Eof)
                {
                    if (ReadBinaryForMultipart(mimeStream, readerStream) == EndBoundary)
                    {
                        break;
                    }
                }
            }
        }

        private class ApiConstant
        {
            public const char SEMICOLON = ';';
            public const char COLON = ':';
            public const string DOUBLE_HYPHEN = "--";
        }

        private class LfHttpHeader
        {
            public const string CONTENT_ID = "Content-Id";
            public const string CONTENT_LENGTH = "Content-Length";
            public const string CONTENT_EXTENSION = "Content-Extension";
            public const string CONTENT_TYPE = "Content-Type";
        }

        private string Boundary
        {
            get;
            set;
        }

        private string BoundaryWithPrefix
        {
            get;
            set;
        }

        private string EndBoundary
        {
            get;
            set;
        }

        /// <summary>
        /// Reads one part's headers and body, then skips to the next boundary. Returns the last
        /// line read so the caller can spot the end marker.
        /// </summary>
        private string ReadBinaryForMultipart(Stream stream, MultipartReader reader)
        {
            string currentLine = string.Empty;
            //Read in the Mime headers
            do
            {
                currentLine = reader.ReadLine();
            }
            while (!reader.Eof && (!currentLine.Contains(LfHttpHeader.CONTENT_ID) && !currentLine.Contains(LfHttpHeader.CONTENT_LENGTH)));

            //Techinical all the mime headers will also contain the boundary, but if we hit a boundary
            //that means the ResponseProcessor was initiated in the middle of the MIME envelope, and the
            //reader is now somewhere inside the MIME envelope
            NameValueCollection contentHeaderParameters = null;
            using (StringWriter writer = new StringWriter())
            {
                do
                {
                    // Header lines are joined with ';' so they can be split back into name/value
                    // pairs. The loop stops at the blank line that ends the headers.
                    writer.Write(currentLine + ApiConstant.SEMICOLON);
                    currentLine = reader.ReadLine();
                }
                while (currentLine != string.Empty);
                contentHeaderParameters = GetContentHeaderForMultipart(writer.ToString());
                writer.Close();
            }
            // The body is read from the raw stream, not through the reader, so the reader's byte
            // count does not include it and Eof is based on header and boundary bytes only.
            ProcessHeaderAndReadBodyForMultipart(stream, contentHeaderParameters);

            //Read the remaining mime headers until the next boundary. This is in case there are
            //other mime types in the response, and while we don't care about them, we must
            //read them as to not corrupt the reader
            while (!reader.Eof && !(currentLine = reader.ReadLine()).Contains(BoundaryWithPrefix))
            {
                if (currentLine == EndBoundary)
                {
                    return currentLine;
                }
            }
            return currentLine;
        }

        private NameValueCollection GetContentHeaderForMultipart(string contentHeaderForMultipart)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();

            foreach (string contentHeader in contentHeaderForMultipart.Split(ApiConstant.SEMICOLON))
            {
                if (!string.IsNullOrEmpty(contentHeader))
                {
                    // Only the text before the second ':' is kept, so a value that contains a
                    // colon is cut off.
                    string[] headerNameValue = contentHeader.Split(ApiConstant.COLON);
                    if (headerNameValue.Length > 1)
                    {
                        string name = headerNameValue[0].Trim();
                        string val = headerNameValue[1].Trim();
                        nameValueCollection.Add(name, val);
                    }
                }
            }
            return nameValueCollection;
        }

        private class AttachmentHeader
        {
            public string RepeatId { get; set; }
            public string AttachmentId { get; set; }
            public string FileName { get; set; }
            public string Extension { get; set; }
            public string MimeType { get; set; }
        }

        /// <summary>
        /// Content-Id must hold at least three '|'-separated parts: attachment id, repeat id and
        /// file name. Fewer parts throws IndexOutOfRangeException.
        /// </summary>
        private void ProcessHeaderAndReadBodyForMultipart(Stream stream, NameValueCollection contentHeaderParameters)
        {
            AttachmentHeader fileData = new AttachmentHeader();
            string[] ids = contentHeaderParameters[LfHttpHeader.CONTENT_ID].Split('|');
            fileData.AttachmentId = ids[0];
            fileData.RepeatId = ids[1];
            fileData.FileName = CommonWorkflowSR.Files.CleanFileName(ids[2]);
            fileData.Extension = contentHeaderParameters[LfHttpHeader.CONTENT_EXTENSION];
            fileData.MimeType = contentHeaderParameters[LfHttpHeader.CONTENT_TYPE];
            //FileName passed from web form might be empty if attachment is from image control (a user uploads an image)
            if (string.IsNullOrWhiteSpace(fileData.FileName))
            {
                //Set FileName to attachmentFiles count plus 1.
                fileData.FileName = (this.attachmentFiles.Count + 1).ToString();
            }

            if (string.IsNullOrWhiteSpace(fileData.Extension) && !string.IsNullOrWhiteSpace(fileData.FileName))
            {
                fileData.Extension = System.IO.Path.GetExtension(fileData.FileName);
            }
            //If content header doesn't return Content-Type, generate MimeType from Extension
            if (string.IsNullOrWhiteSpace(fileData.MimeType))
            {
                fileData.MimeType = GetMimeType(fileData.Extension);
            }
            if (string.IsNullOrWhiteSpace(fileData.MimeType))
            {
                fileData.MimeType = "application/octet-stream";
            }

            // A missing Content-Length converts to 0, which writes an empty file.
            long length = System.Convert.ToInt64(contentHeaderParameters[LfHttpHeader.CONTENT_LENGTH]);
            ReadAndStoreDataForMultipart(stream, length, fileData, contentHeaderParameters);
        }

        private void ReadAndStoreDataForMultipart(Stream stream, long length, AttachmentHeader fileData, NameValueCollection contentHeaderParameters)
        {
            //Mime extension might be empty! Assign a file extension to get the applications be able to use preview on the documents
            string extension = fileData.Extension;
            if (!string.IsNullOrWhiteSpace(extension) && !extension.StartsWith("."))
                extension = "." + extension;
            extension = extension ?? string.Empty;

            // The stored file is named by attachment id, not by user file name. The name and
            // repeat id are checked so they cannot leave the target directory.
            string fileName = RequireFileNameComponent(string.Format("{0}{1}", fileData.AttachmentId, extension));
            string tempPath = temporaryDirectory;
            if (!tempPath.EndsWith("\\"))
            {
                tempPath += "\\";
            }
            // Parts with a non-zero repeat id go into a subfolder named after that id, so repeated
            // rows with the same attachment id do not overwrite each other.
            if (fileData.RepeatId != "0")
            {
                tempPath = string.Format("{0}{1}\\", tempPath, RequireFileNameComponent(fileData.RepeatId));
            }
            if (!WFDirectory.Exists(tempPath))
            {
                WFDirectory.CreateDirectory(tempPath);
            }

            string fullPathName = tempPath + fileName;
            using (Stream tempFileStream = WFFile.Create(fullPathName))
            {
                StreamAttachmentToFile(stream, length, tempFileStream);
            }

            WFFileInfo fileInformation = new WFFileInfo(fullPathName);
            FileBookmark attachmentFile = new FileBookmark();
            attachmentFile.Extension = extension;
            attachmentFile.FileLength = fileInformation.Length;
            attachmentFile.FileName = fileData.FileName;
            attachmentFile.SourceId = fileData.AttachmentId;
            attachmentFile.SourceName = String.Empty;
            attachmentFile.WorkflowPath = fileInformation.FullName;
            attachmentFile.MimeType = MIMEUtility.GetMimeType(extension);
            attachmentFiles.Add(attachmentFile);
        }

        private static string RequireFileNameComponent(string value)
        {
            if (value == null || value == "." || value == ".." || value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new InvalidDataException("Invalid attachment name in multipart response");
            }
            return value;
        }

        /// <summary>
        /// Counts bytes consumed so Eof can be judged against the expected length. Each Read()
        /// reads one byte from the stream with no buffering, so raw-stream reads that follow it
        /// line up exactly.
        /// </summary>
        private class MultipartReader : TextReader
        {
            private Stream innerStream;
            private long amountRead;
            private long expectedLength;
            private System.Text.Encoding encoding = System.Text.Encoding.UTF8;

            public MultipartReader(Stream stream, long expectedLength)
            {
                this.innerStream = stream;
                this.expectedLength = expectedLength;
            }

            public MultipartReader(Stream stream, Encoding encoding, long expectedLength)
            {
                this.innerStream = stream;
                this.encoding = encoding;
                this.expectedLength = expectedLength;
            }

            public long AmountRead
            {
                get
                {
                    return this.amountRead;
                }
            }

            public bool Eof
            {
                get
                {
                    return this.amountRead >= expectedLength;
                }
            }

            public override string ReadLine()
            {
                List<byte> buffer = new List<byte>();
                int data = this.Read();

                while (data != -1)
                {
                    // A '\r' not followed by '\n' is kept, and the byte after it is processed
                    // next. Only CRLF ends a line, and a line can also end at end of stream.
                    if (data != '\r')
                    {
                        buffer.Add((byte)data);
                        data = this.Read();
                    }
                    else if ((data = this.Read()) != '\n')
                        buffer.Add((byte)'\r');
                    else
                        break;
                }

                return encoding.GetString(buffer.ToArray());
            }

            public override int Read()
            {
                // The count also rises on the -1 returned at end of stream, so Eof becomes true
                // once the stream is exhausted.
                this.amountRead++;
                return this.innerStream.ReadByte();
            }

            public override int ReadBlock(char[] buffer, int index, int count)
            {
                int result = base.ReadBlock(buffer, index, count);
                this.amountRead += result;
                return result;
            }

            public override int Read(char[] buffer, int index, int count)
            {
                int result = base.Read(buffer, index, count);
                this.amountRead += result;
                return result;
            }

            public override string ReadToEnd()
            {
                this.amountRead = this.expectedLength;
                return base.ReadToEnd();
            }

            public override void Close()
            {
                this.innerStream.Close();
            }

            protected override void Dispose(bool disposing)
            {
                this.innerStream.Dispose();
            }
        }

        protected void StreamAttachmentToFile(Stream stream, long binaryLength, Stream fileStream)
        {
            byte[] bytearray = new byte[4096];
            long totalBytesRead = 0;
            int bytesRead = 0;
            // Never asks for more than the remaining length. A read that returns 0 before
            // binaryLength is reached throws EndOfStreamException.
            while (totalBytesRead < binaryLength)
            {
                if (binaryLength - totalBytesRead < bytearray.Length)
                {
                    int bytesRemaining = (int)(binaryLength - totalBytesRead);
                    bytesRead = stream.Read(bytearray, 0, bytesRemaining);
                    fileStream.Write(bytearray, 0, bytesRead);
                }
                else
                {
                    bytesRead = stream.Read(bytearray, 0, bytearray.Length);
                    fileStream.Write(bytearray, 0, bytesRead);
                }
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Multipart response ended before the declared part length");
                }
                fileStream.Flush();
                totalBytesRead += bytesRead;
            }
        }

        /// <summary>
        /// Gets the MIME type of a file based upon its extension. It will first check the registry to see if it can
        /// find a string that matches the Extension of the given file.
        /// </summary>
        /// <param name="extension">Extension of a file to get MIME type for.</param>
        /// <returns>MIME type of file with given extension or application/octetstream by default.</returns>
        private string GetMimeType(string extension)
        {
            //default mime type is stream
            string mimeType = "application/octet-stream";
            if (!string.IsNullOrEmpty(extension))
            {
                if (!extension.StartsWith("."))
                {
                    extension = "." + extension;
                }

                try
                {
                    //Get the registry setting that corresponds to the given extension.
                    Microsoft.Win32.RegistryKey extensionRegistryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(extension.ToLowerInvariant());
                    if (extensionRegistryKey != null)
                    {
                        object value = extensionRegistryKey.GetValue("Content Type", string.Empty);
                        if (value is string && !string.IsNullOrEmpty((string)value))
                        {
                            mimeType = (string)value;
                        }
                        extensionRegistryKey.Close();
                    }
                }
                catch 
                {
                }
            }
            return mimeType;
        }
    }
}
