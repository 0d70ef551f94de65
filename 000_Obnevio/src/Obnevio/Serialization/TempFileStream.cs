using System.IO;

namespace Obnevio.Serialization
{
    /// <summary>A read/write stream over a new temporary file, which is deleted when the stream is closed.</summary>
    public class TempFileStream : FileStream
    {
        private TempFileStream(string path)
            : base(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose)
        {
            this.FilePath = path;
        }

        /// <summary>The temporary file's path.</summary>
        public string FilePath { get; }

        /// <summary>Creates an empty temporary file and opens it.</summary>
        public static TempFileStream Create()
        {
            return new TempFileStream(Path.GetTempFileName());
        }
    }
}
