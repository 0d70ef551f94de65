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
}
