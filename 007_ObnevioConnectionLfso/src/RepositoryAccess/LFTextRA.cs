/*
 * Gives the text part of a repository page through the LFText API. The text is stored in a
 * PageInfo backing object. The read and write stream classes wrap a Stream from ReadPagePart or
 * WritePagePart for PagePart.Text. Callers use the stream returned by ReadStream or WriteStream,
 * call Open before reading or writing in chunks, and dispose it afterwards, which closes the inner
 * stream. Import and Export do not need Open, because each opens and disposes its own stream. The
 * Text property reads or writes the whole text in a single call.
 */
using System;
using System.IO;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    class LFTextRA : LFText
    {
        internal LFTextRA(Obnevio.RepositoryAccess.PageInfo page, LFConnection connection)
            : base(page, connection)
        {
        }

        /// <summary>
        /// Write-side stream. Data only reaches the page after Open has created innerStream, and
        /// Update calls Save on the page.
        /// </summary>
        class LFTextWriteStreamRA : LFTextWriteStream
        {
            Stream innerStream;

            internal LFTextWriteStreamRA(Obnevio.RepositoryAccess.PageInfo page, LFConnection connection)
                : base(page, connection)
            {
            }

            /// <summary>
            /// Always reports unlocked.
            /// </summary>
            public override bool IsLocked
            {
                get
                {
                    return false;
                }
            }

            Obnevio.RepositoryAccess.PageInfo Info
            {
                get
                {
                    return (Obnevio.RepositoryAccess.PageInfo)this.BackingObject;
                }
            }

            public override void Close()
            {
                if (innerStream != null)
                {
                    innerStream.Close();
                }
            }

            /// <summary>
            /// If the file is missing, this does nothing and raises no error. Otherwise the page
            /// part is opened at the file's length and filled in 4096-byte chunks until Read
            /// returns 0. For example, a 10,000-byte file is copied as 4096, 4096 and 1808 bytes.
            /// </summary>
            public override void Import(string filepath)
            {
                FileInfo fileInfo = new FileInfo(filepath);
                if (fileInfo.Exists)
                {
                    byte[] buffer = new byte[4096];
                    using (Stream sr = fileInfo.OpenRead())
                    using (Stream stream = this.Info.WritePagePart(Obnevio.RepositoryAccess.PagePart.Text, (int)fileInfo.Length))
                    {
                        int read = sr.Read(buffer, 0, buffer.Length);
                        while (read != 0)
                        {
                            stream.Write(buffer, 0, read);
                            read = sr.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
            }

            /// <summary>
            /// Chunks passed to Write must add up to the size given here, because that size is what
            /// WritePagePart is opened with.
            /// </summary>
            public override void Open(long size)
            {
                innerStream = this.Info.WritePagePart(Obnevio.RepositoryAccess.PagePart.Text, (int)size);
            }

            public override void Update()
            {
                this.Info.Save();
            }

            /// <summary>
            /// Objects that are not byte arrays are ignored without error, and so is any call made
            /// before Open.
            /// </summary>
            public override void Write(object byteArray)
            {
                if (innerStream != null && byteArray is byte[])
                {
                    innerStream.Write((byte[])byteArray, 0, ((byte[])byteArray).Length);
                }
            }

            /// <summary>
            /// Closing here means that disposing the stream also closes the page stream opened by
            /// Open.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                this.Close();
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Read-side stream. It reads from the page stream that Open creates, and DataLength comes
        /// from the page's TextDataSize.
        /// </summary>
        class LFTextReadStreamRA : LFTextReadStream
        {
            Stream innerStream;

            internal LFTextReadStreamRA(Obnevio.RepositoryAccess.PageInfo page, LFConnection connection)
                : base(page, connection)
            {
            }

            public override long DataLength
            {
                get
                {
                    return Info.TextDataSize;
                }
            }

            public override bool IsLocked
            {
                get
                {
                    return false;
                }
            }

            Obnevio.RepositoryAccess.PageInfo Info
            {
                get
                {
                    return (Obnevio.RepositoryAccess.PageInfo)this.BackingObject;
                }
            }

            public override void Close()
            {
                if (innerStream != null)
                {
                    innerStream.Close();
                }
            }

            /// <summary>
            /// Missing parent folders are created first. A bare file name has no folder part, so
            /// creation is skipped. FileMode.Create overwrites any existing file. Data is copied in
            /// 4096-byte chunks until the page stream returns 0.
            /// </summary>
            public override void Export(string filepath)
            {
                string folder = Path.GetDirectoryName(filepath);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete))
                using (Obnevio.RepositoryAccess.ObnevioReadStream ps = this.Info.ReadPagePart(Obnevio.RepositoryAccess.PagePart.Text))
                {
                    byte[] data = new byte[4096];
                    int byteCount = ps.Read(data, 0, data.Length);
                    while (byteCount != 0)
                    {
                        fs.Write(data, 0, byteCount);
                        byteCount = ps.Read(data, 0, data.Length);
                    }
                }
            }

            public override void Open()
            {
                innerStream = this.Info.ReadPagePart(Obnevio.RepositoryAccess.PagePart.Text);
            }

            /// <summary>
            /// The returned array holds only the bytes actually read, so it is shorter than requested
            /// when fewer bytes remain and empty at the end. Returns null if not opened.
            /// </summary>
            public override object ReadData(int amountRequested)
            {
                Byte[] bytes = new Byte[amountRequested];
                if (innerStream != null)
                {
                    int bytesRead = innerStream.Read(bytes, 0, amountRequested);
                    if (bytesRead < amountRequested)
                    {
                        Array.Resize(ref bytes, bytesRead);
                    }
                    return bytes;
                }
                return null;
            }

            /// <summary>
            /// Returns the number of bytes read. It returns 0 at end of stream, before Open, or
            /// when the buffer is not a byte array, so 0 alone does not tell these cases apart.
            /// </summary>
            public override int ReadToBuffer(ref object buffer)
            {
                if (buffer is byte[])
                {
                    byte[] bytes = (byte[])buffer;
                    if (innerStream != null)
                    {
                        return innerStream.Read(bytes, 0, bytes.Length);
                    }
                }
                return 0;
            }

            public override void Update()
            {
                Info.Save();
            }

            protected override void Dispose(bool disposing)
            {
                this.Close();
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Each access builds a new stream over the same page, and the caller must dispose it.
        /// </summary>
        public override LFTextWriteStream WriteStream
        {
            get
            {
                return new LFTextWriteStreamRA(Info, this.Connection);
            }
        }

        public override LFTextReadStream ReadStream
        {
            get
            {
                return new LFTextReadStreamRA(Info, this.Connection);
            }
        }

        /// <summary>
        /// The getter reads the whole text part through a StreamReader that is disposed afterwards.
        /// The setter passes the string to WriteTextPagePart.
        /// </summary>
        public override string Text
        {
            get
            {
                using (System.IO.StreamReader reader = Info.ReadTextPagePart())
                {
                    return reader.ReadToEnd();
                }
            }
            set
            {
                Info.WriteTextPagePart(value);
            }
        }

        Obnevio.RepositoryAccess.PageInfo Info
        {
            get
            {
                return (Obnevio.RepositoryAccess.PageInfo)this.BackingObject;
            }
        }
    }
}
