/*
 * Exposes a page's text part. Text reads or writes the whole part in one call, while WriteStream
 * and ReadStream return nested stream classes for chunked transfer and for copying to or from
 * files. Each stream getter builds a new stream object over the same PageInfo. Open must be called
 * before Write, ReadData or ReadToBuffer do anything; without it, those calls write nothing or
 * return null or 0. Disposing a stream closes its inner stream, and Update saves the page.
 */
using System.IO;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFTextRA : LFText
    {
        #region Fields

        internal LFTextRA(PageInfo page, LFConnection connection)
            : base(page, connection)
        {
        }

        #region Properties

        private PageInfo Info
        {
            get { return (PageInfo)this.BackingObject; }
        }

        #endregion Properties

        #endregion Fields

        #region LFText

        public override LFTextWriteStream WriteStream
        {
            get { return new LFTextWriteStreamRA(Info, this.Connection); }
        }

        public override LFTextReadStream ReadStream
        {
            get { return new LFTextReadStreamRA(Info, this.Connection); }
        }

        public override string Text
        {
            get
            {
                // The reader is disposed after ReadToEnd, so each get reads the whole text part
                // again.
                using (var stream = Info.ReadTextPagePart())
                {
                    return stream.ReadToEnd();
                }
            }
            set { this.Info.WriteTextPagePart(value); }
        }

        #endregion LFText

        private class LFTextWriteStreamRA : LFTextWriteStream
        {
            #region Fields

            /// <summary>
            /// Assigned by Open and null until then, which makes Write do nothing.
            /// </summary>
            private Stream innerStream;

            internal LFTextWriteStreamRA(PageInfo page, LFConnection connection)
                : base(page, connection)
            {
            }

            #region Properties

            private PageInfo Info
            {
                get { return (PageInfo)this.BackingObject; }
            }

            #endregion Properties

            #endregion Fields

            #region LFStream

            public override bool IsLocked
            {
                get { return false; }
            }

            #endregion LFStream

            #region LFTextWriteStream

            public override void Close()
            {
                if (this.innerStream != null)
                {
                    innerStream.Close();
                }
            }

            /// <summary>
            /// Copies a file into the text data part in 4 KB chunks; when the file does not exist,
            /// nothing happens and no error is raised.
            /// </summary>
            public override void Import(string filepath)
            {
                var fi = new FileInfo(filepath);
                if (fi.Exists)
                {
                    var buffer = new byte[1024 * 4];
                    using (Stream fileStream = fi.OpenRead())
                    using (Stream writeStream = this.Info.WritePagePart(PagePart.TextData, (int)fi.Length))
                    {
                        // Read returns 0 only at end of file, which ends the loop; a short read
                        // still writes just the bytes it received.
                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        while (bytesRead != 0)
                        {
                            writeStream.Write(buffer, 0, bytesRead);
                            bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
            }

            /// <summary>
            /// The size is passed to WritePagePart as the declared length of the part, cast to int.
            /// </summary>
            public override void Open(long size)
            {
                this.Close(); //Close the stream if it is already open

                this.innerStream = this.Info.WritePagePart(PagePart.TextData, (int)size);
            }

            public override void Update()
            {
                Info.Save();
            }

            /// <summary>
            /// Takes an object so callers can pass a byte array. Any other type, or a stream not
            /// yet opened, is silently ignored; otherwise the whole array is written.
            /// </summary>
            public override void Write(object byteArray)
            {
                if (this.innerStream != null && byteArray is byte[])
                {
                    this.innerStream.Write((byte[])byteArray, 0, ((byte[])byteArray).Length);
                }
            }

            #endregion LFTextWriteStream

            #region Dispose

            /// <summary>
            /// Closing before the base dispose releases the inner stream even when Close was never
            /// called.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                this.Close();
                base.Dispose(disposing);
            }

            #endregion Dispose
        }

        private class LFTextReadStreamRA : LFTextReadStream
        {
            #region Fields

            /// <summary>
            /// Assigned by Open; while it is null, ReadData returns null and ReadToBuffer returns
            /// 0.
            /// </summary>
            private Stream innerStream;

            internal LFTextReadStreamRA(PageInfo page, LFConnection connection)
                : base(page, connection)
            {
            }

            #region Properties

            private PageInfo Info
            {
                get { return (PageInfo)this.BackingObject; }
            }

            #endregion Properties

            #endregion Fields

            #region BaseStream

            public override long DataLength
            {
                // The size comes from the page, not from an opened stream, so it is available
                // before Open.
                get { return Info.TextDataSize; }
            }

            #endregion BaseStream

            #region LFStream

            public override bool IsLocked
            {
                get { return false; }
            }

            #endregion LFStream

            #region LFTextReadStream

            public override void Close()
            {
                if (this.innerStream != null)
                {
                    innerStream.Close();
                }
            }

            /// <summary>
            /// Creates any missing parent directories, then creates or overwrites the file and
            /// copies the text data into it in 4 KB chunks; a bare file name has no directory part
            /// and skips the directory step.
            /// </summary>
            public override void Export(string filepath)
            {
                var dir = Path.GetDirectoryName(filepath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, and the share flags let other
                // handles read, write or delete the file during the copy.
                using (var fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                using (ObnevioReadStream readStream = Info.ReadPagePart(PagePart.TextData))
                {
                    var buffer = new byte[1024 * 4];
                    int bytesRead = readStream.Read(buffer, 0, buffer.Length);
                    while (bytesRead != 0)
                    {
                        fs.Write(buffer, 0, bytesRead);
                        bytesRead = readStream.Read(buffer, 0, buffer.Length);
                    }
                }
            }

            public override void Open()
            {
                this.innerStream = this.Info.ReadPagePart(PagePart.TextData);
            }

            /// <summary>
            /// The returned array holds only the bytes actually read, so it is shorter than requested
            /// when fewer bytes remain and empty at the end. Returns null when not opened.
            /// </summary>
            public override object ReadData(int amountRequested)
            {
                // Allocated before the stream check, so a negative request throws even when the
                // stream is not open.
                var byteArray = new byte[amountRequested];
                if (this.innerStream != null) //Do we have a stream?
                {
                    int bytesRead = this.innerStream.Read(byteArray, 0, amountRequested);
                    if (bytesRead < amountRequested)
                    {
                        System.Array.Resize(ref byteArray, bytesRead);
                    }
                    return byteArray;
                }

                return null;
            }

            public override int ReadToBuffer(ref object buffer)
            {
                // The as cast yields null for anything other than a byte array, which then returns
                // 0 just like a missing stream.
                var byteArray = buffer as byte[]; //Make sure we have a valid object
                if (byteArray != null && this.innerStream != null)
                {
                    // Reads up to the full buffer length and returns the number of bytes actually
                    // read, which may be fewer.
                    return this.innerStream.Read(byteArray, 0, byteArray.Length);
                }
                return default(int);
            }

            public override void Update()
            {
                Info.Save();
            }

            #endregion LFTextReadStream

            #region Dispose

            protected override void Dispose(bool disposing)
            {
                this.Close();
                base.Dispose(disposing);
            }

            #endregion Dispose
        }
    }
}
