using System;
using System.IO;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// Content downloaded from the workflow server (a workflow's XML, an attachment): read as a
    /// stream or written out to a file.
    /// </summary>
    public class StreamWrapper : IDisposable
    {
        public StreamWrapper(Stream stream)
        {
            this.InnerStream = stream;
        }

        public Stream InnerStream { get; private set; }

        /// <summary>Writes the content (from where the stream stands) to the file, replacing it.</summary>
        public void StreamToFile(string path)
        {
            using (FileStream file = File.Create(path))
            {
                this.InnerStream.CopyTo(file);
            }
        }

        /// <summary>Writes the content (from where the stream stands) into the open file.</summary>
        public void StreamToFile(FileStream file)
        {
            this.StreamToStream(file);
        }

        /// <summary>Copies the content (from where the stream stands) into the target.</summary>
        public void StreamToStream(Stream target)
        {
            this.InnerStream.CopyTo(target);
        }

        /// <summary>The content (from where the stream stands) as text.</summary>
        public string StreamToString()
        {
            using (StreamReader reader = new StreamReader(this.InnerStream, System.Text.Encoding.UTF8, true, 1024, true))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            this.InnerStream.Dispose();
        }
    }
}
