using System;
using System.Threading;

namespace Obnevio
{
    /// <summary>Holds the read lock of a ReaderWriterLockSlim until disposed (for a using block).</summary>
    public sealed class ReadLock : IDisposable
    {
        private ReaderWriterLockSlim heldLock;

        public ReadLock(ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterReadLock();
            this.heldLock = readerWriterLock;
        }

        public void Dispose()
        {
            if (this.heldLock != null)
            {
                this.heldLock.ExitReadLock();
                this.heldLock = null;
            }
        }
    }

    /// <summary>Holds the write lock of a ReaderWriterLockSlim until disposed (for a using block).</summary>
    public sealed class WriteLock : IDisposable
    {
        private ReaderWriterLockSlim heldLock;

        public WriteLock(ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterWriteLock();
            this.heldLock = readerWriterLock;
        }

        public void Dispose()
        {
            if (this.heldLock != null)
            {
                this.heldLock.ExitWriteLock();
                this.heldLock = null;
            }
        }
    }
}
