using System;
using System.IO;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A file attached to workflows on the workflow server (its external object of that id), as the
    /// server's download of it (<see cref="KnownTransfer.Attachment"/>) gave it.
    /// </summary>
    public class Attachment
    {
        private readonly TransferData file;

        public Attachment(string name, int id, TransferData file)
        {
            this.Name = name;
            this.Id = id;
            this.file = file;
        }

        /// <summary>The version of the file on the server: the server keeps it in the stored file's name (name.version.extension); 0 when that gives none.</summary>
        public int Version
        {
            get
            {
                int version;
                return int.TryParse(Path.GetExtension(Path.GetFileNameWithoutExtension(this.file.FileName ?? string.Empty)).TrimStart('.'), out version) ? version : 0;
            }
        }

        /// <summary>An id of this download of the file, unique among downloads.</summary>
        public Guid UUID { get; } = Guid.NewGuid();

        /// <summary>The connection the file was downloaded through.</summary>
        public Obnevio.Workflow.WorkflowConnection Connection { get; set; }

        public string Name { get; private set; }

        public int Id { get; private set; }

        /// <summary>The extension of the file on the server, with its dot.</summary>
        public string Extension
        {
            get { return Path.GetExtension(this.file.FileName); }
        }

        public StreamWrapper OpenDownloadFileStream()
        {
            return new StreamWrapper(new MemoryStream(this.file.Content, false));
        }
    }

    /// <summary>Keeps the files of downloaded attachments where the designer asks for them.</summary>
    public class AttachmentCache
    {
        /// <summary>Writes the attachment's file to the path; a file already there stays unless overwrite.</summary>
        public void DownloadAttachmentFile(Attachment attachment, string path, bool overwrite)
        {
            if (!overwrite && File.Exists(path))
                return;
            using (StreamWrapper content = attachment.OpenDownloadFileStream())
                content.StreamToFile(path);
        }
    }
}
