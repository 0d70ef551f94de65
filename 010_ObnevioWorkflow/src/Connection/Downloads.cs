using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// Something the server hands to a client as a download (<see cref="TransferData"/>).
    /// </summary>
    public abstract class ItemDownloadBase : IDisposable
    {
        protected ItemDownloadBase()
        {
            TransferId = Guid.NewGuid();
        }

        public Guid TransferId { get; private set; }

        /// <summary>The bytes sent to the client.</summary>
        public abstract byte[] GetContent();

        public virtual string FileName
        {
            get { return null; }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Reads back what <see cref="BinaryFileDownload.SerializeItems"/> or a memory download wrote.
        /// </summary>
        public static List<T> ReadItems<T>(byte[] content)
        {
            var items = new List<T>();
            if (content == null || content.Length == 0)
            {
                return items;
            }
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream(content))
            {
                while (stream.Position < stream.Length)
                {
                    object item = formatter.Deserialize(stream);
                    var list = item as IEnumerable;
                    if (item is T)
                    {
                        items.Add((T)item);
                    }
                    else if (list != null && !(item is string))
                    {
                        foreach (object o in list)
                        {
                            items.Add((T)o);
                        }
                    }
                }
            }
            return items;
        }
    }

    /// <summary>
    /// A download held in memory: a list of items of one type.
    /// </summary>
    public class MemoryDownload<T> : ItemDownloadBase
    {
        private readonly List<T> items = new List<T>();

        public MemoryDownload()
        {
        }

        public MemoryDownload(IEnumerable<T> items)
        {
            if (items != null)
            {
                this.items.AddRange(items);
            }
        }

        public MemoryDownload(T item)
        {
            items.Add(item);
        }

        public List<T> Items
        {
            get { return items; }
        }

        public void AddItem(T item)
        {
            items.Add(item);
        }

        public override byte[] GetContent()
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, items);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// A download kept in a temporary file: either a file's bytes or serialized items.
    /// </summary>
    public class BinaryFileDownload : ItemDownloadBase
    {
        private readonly string path;
        private readonly string fileName;
        private readonly bool ownsFile;

        public BinaryFileDownload()
        {
            path = Path.GetTempFileName();
            ownsFile = true;
        }

        /// <summary>A download of the file's bytes, copied now: a caller may delete the file right after (an extracted error log).</summary>
        public BinaryFileDownload(FileInfo file) : this()
        {
            using (FileStream source = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var copy = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                source.CopyTo(copy);
            }
            fileName = file.Name;
        }

        public BinaryFileDownload(IEnumerable items) : this()
        {
            SerializeItems(items);
        }

        /// <summary>A download of one item (e.g. a search's results object).</summary>
        public BinaryFileDownload(object item) : this()
        {
            IsSerializedItems = true;
            SerializeItem(item);
        }

        /// <summary>A download of a text (an XML document) as its UTF-8 bytes.</summary>
        public BinaryFileDownload(string text) : this()
        {
            File.WriteAllText(path, text);
        }

        /// <summary>A download of the stream's bytes; the one caller (copyContent true) closes the stream after, so they are copied now.</summary>
        public BinaryFileDownload(Stream stream, bool copyContent) : this()
        {
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(file);
            }
        }

        /// <summary>True when the file holds items written one after another.</summary>
        public bool IsSerializedItems { get; set; }

        public override string FileName
        {
            get { return fileName; }
        }

        public object CreateFormatter()
        {
            return new BinaryFormatter();
        }

        public void SerializeItems(IEnumerable items)
        {
            IsSerializedItems = true;
            object formatter = CreateFormatter();
            foreach (object item in items)
            {
                SerializeItem(item, formatter);
            }
        }

        public void SerializeItem(object item)
        {
            SerializeItem(item, CreateFormatter());
        }

        public void SerializeItem(object item, object formatter)
        {
            using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write))
            {
                ((IFormatter)formatter).Serialize(stream, item);
            }
        }

        /// <summary>Opens the file for a writer that fills it itself.</summary>
        public BinaryFileDownloadStream OpenStream()
        {
            return new BinaryFileDownloadStream(new FileStream(path, FileMode.Create, FileAccess.Write));
        }

        /// <summary>Opens the file for items written one after another.</summary>
        public BinaryFileDownloadStream OpenItemStream()
        {
            IsSerializedItems = true;
            return new BinaryFileDownloadStream(new FileStream(path, FileMode.Append, FileAccess.Write));
        }

        public override byte[] GetContent()
        {
            return File.ReadAllBytes(path);
        }

        public override void Dispose()
        {
            if (ownsFile && File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// The stream a <see cref="BinaryFileDownload"/> is written through.
    /// </summary>
    public sealed class BinaryFileDownloadStream : IDisposable
    {
        private readonly BinaryFormatter formatter = new BinaryFormatter();

        public BinaryFileDownloadStream(Stream innerStream)
        {
            InnerStream = innerStream;
        }

        public Stream InnerStream { get; private set; }

        public int ItemsWritten { get; private set; }

        public void WriteItem(object item)
        {
            this.formatter.Serialize(InnerStream, item);
            ItemsWritten++;
        }

        public void Dispose()
        {
            InnerStream.Dispose();
        }
    }

    /// <summary>
    /// An upload that a client sent for a <see cref="MissingParameterData"/>: a file's name and bytes.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BinaryFileUpload
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] Content { get; set; }

        public string GetUploadFilePath()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(FileName ?? string.Empty));
            File.WriteAllBytes(file, Content ?? new byte[0]);
            return file;
        }

        public string GetUploadFileText(bool detectEncoding)
        {
            using (var reader = new StreamReader(new MemoryStream(Content ?? new byte[0]), System.Text.Encoding.UTF8, detectEncoding))
            {
                return reader.ReadToEnd();
            }
        }

        public void MoveToFile(string target)
        {
            File.WriteAllBytes(target, Content ?? new byte[0]);
        }
    }

    /// <summary>
    /// A parameter an operation waits for, and, once the client sent it, its upload.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MissingParameterData
    {
        [DataMember]
        public string ParameterName { get; set; }

        [DataMember]
        public BinaryFileUpload UploadData { get; set; }
    }
}
