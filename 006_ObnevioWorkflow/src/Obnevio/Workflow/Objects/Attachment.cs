using System.IO;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A file attached to workflows on the workflow server (its external object of that id), downloaded
    /// once when the object is made.
    /// </summary>
    public class Attachment
    {
        private readonly TransferData file;

        public Attachment(WorkflowConnection connection, string name, int id)
        {
            this.Name = name;
            this.Id = id;
            var data = new ItemData(KnownTransfer.Attachment);
            data.SetParameter(ParameterSet.IdParameter, id);
            this.file = connection.Transfer(data);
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
