// Stands in for System.Messaging's MessageQueue (MSMQ is not available here, and Mono's own
// System.Messaging lacks queue labels, permissions, enumerators and receive events). Each queue is
// a folder under the queue root (OBNEVIO_QUEUE_ROOT, else <temp>/obnevio-queues), each message a
// file in it; receiving claims a file by renaming it, so several processes of this machine can
// share a queue. Paths name queues of this machine only: "host\private$\name" with host ".",
// "localhost" or this machine's name, or the format name "system;DeadXact".
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace System.Messaging
{
    public enum QueueAccessMode
    {
        Send = 2,
        Peek = 32,
        Receive = 1,
        PeekAndAdmin = 160,
        ReceiveAndAdmin = 129,
        SendAndReceive = 3,
    }

    [Flags]
    public enum MessageQueueAccessRights
    {
        DeleteMessage = 1,
        PeekMessage = 2,
        ReceiveMessage = 3,
        WriteMessage = 4,
        DeleteJournalMessage = 8,
        ReceiveJournalMessage = 10,
        SetQueueProperties = 16,
        GetQueueProperties = 32,
        DeleteQueue = 65536,
        GetQueuePermissions = 131072,
        GenericWrite = 131108,
        GenericRead = 131115,
        ChangeQueuePermissions = 262144,
        TakeQueueOwnership = 524288,
        FullControl = 983103,
    }

    public class ReceiveCompletedEventArgs : EventArgs
    {
        private readonly MessageQueue queue;
        private Message message;

        internal ReceiveCompletedEventArgs(MessageQueue queue, IAsyncResult result)
        {
            this.queue = queue;
            AsyncResult = result;
        }

        public IAsyncResult AsyncResult { get; set; }

        /// <summary>The message received, as <see cref="MessageQueue.EndReceive"/> gives it.</summary>
        public Message Message
        {
            get { return this.message ?? (this.message = this.queue.EndReceive(AsyncResult)); }
        }
    }

    public delegate void ReceiveCompletedEventHandler(object sender, ReceiveCompletedEventArgs e);

    public class MessageQueueException : ExternalException
    {
        /// <summary>
        /// Only a message text is carried here, with no MessageQueueErrorCode. The System.Messaging
        /// exception is built from an error code, so there a timeout and a missing queue can be
        /// told apart by code. Here they differ only in their text.
        /// </summary>
        public MessageQueueException(string message)
            : base(message)
        {
        }
    }

    public class MessageQueue : Component
    {
        public static readonly TimeSpan InfiniteTimeout = TimeSpan.FromMilliseconds(uint.MaxValue);

        private static readonly object SendLock = new object();
        private static long sendCounter;

        private readonly string folder;
        private readonly QueueAccessMode accessMode;
        private readonly List<ReceiveResult> pending = new List<ReceiveResult>();
        private IMessageFormatter formatter = new XmlMessageFormatter();

        public MessageQueue(string path)
            : this(path, QueueAccessMode.SendAndReceive)
        {
        }

        public MessageQueue(string path, QueueAccessMode accessMode)
        {
            Path = path;
            this.accessMode = accessMode;
            this.folder = FolderOf(path);
            MessageReadPropertyFilter = new MessagePropertyFilter();
        }

        public event ReceiveCompletedEventHandler ReceiveCompleted;

        public string Path { get; private set; }

        /// <summary>The queue's name without its machine, e.g. "private$\name".</summary>
        public string QueueName
        {
            get
            {
                int index = Path.IndexOf('\\');
                return index < 0 ? Path : Path.Substring(index + 1);
            }
        }

        public string Label
        {
            get
            {
                string file = System.IO.Path.Combine(this.folder, ".label");
                return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            }
            set
            {
                EnsureExists();
                File.WriteAllText(System.IO.Path.Combine(this.folder, ".label"), value ?? string.Empty);
            }
        }

        public IMessageFormatter Formatter
        {
            get { return this.formatter; }
            set { this.formatter = value; }
        }

        /// <summary>
        /// This filter is stored but never consulted. Read fills every stored property whatever the
        /// filter says, whereas in System.Messaging the filter decides which message properties are
        /// retrieved on a read.
        /// </summary>
        public MessagePropertyFilter MessageReadPropertyFilter { get; set; }

        public bool CanRead
        {
            get { return (this.accessMode & (QueueAccessMode.Receive | QueueAccessMode.Peek)) != 0; }
        }

        public static bool Exists(string path)
        {
            // Any path is accepted here, a format name included, and only the existence of its
            // folder is checked. System.Messaging's Exists rejects a format name with an
            // InvalidOperationException instead.
            return Directory.Exists(FolderOf(path));
        }

        public static MessageQueue Create(string path)
        {
            string folder = FolderOf(path);
            if (Directory.Exists(folder))
            {
                throw new MessageQueueException("A queue with the same path name already exists.");
            }
            Directory.CreateDirectory(folder);
            return new MessageQueue(path);
        }

        /// <summary>
        /// Grants the everyone group access to the queue: its folder becomes readable and writable
        /// by all accounts of this machine. Other trustees can't be named on a folder here.
        /// </summary>
        public void SetPermissions(string user, MessageQueueAccessRights rights)
        {
            EnsureExists();
            if (!string.Equals(user, "Everyone", StringComparison.OrdinalIgnoreCase))
            {
                throw new MessageQueueException(string.Format("Permissions can be granted to the everyone group only, not to '{0}'.", user));
            }
            int others = 0;
            if ((rights & (MessageQueueAccessRights.PeekMessage | MessageQueueAccessRights.GetQueueProperties | MessageQueueAccessRights.GetQueuePermissions)) != 0)
            {
                others |= 5; // read and enter
            }
            if ((rights & (MessageQueueAccessRights.WriteMessage | MessageQueueAccessRights.DeleteMessage | MessageQueueAccessRights.DeleteJournalMessage)) != 0)
            {
                others |= 3; // write and enter
            }
            // The folder's whole mode is set here, with owner and group always given full access.
            // Each call therefore replaces the previous grant to others instead of adding to it,
            // and rights map only to read or write bits. For example, ReceiveMessage (3) contains
            // PeekMessage and DeleteMessage, so others becomes 5|3 = 7 and the mode is 0777.
            // System.Messaging instead grants the given rights to whichever trustee is named.
            if (chmod(this.folder, 0x1C0 | 0x38 | others) != 0)
            {
                throw new MessageQueueException(string.Format("Access to queue '{0}' could not be granted (error {1}).", Path, Marshal.GetLastWin32Error()));
            }
        }

        public void Send(object obj)
        {
            Send(obj, null);
        }

        public void Send(object obj, string label)
        {
            if ((this.accessMode & QueueAccessMode.Send) == 0)
            {
                throw new MessageQueueException("The queue was not opened for sending.");
            }
            EnsureExists();
            Message message = obj as Message ?? new Message(obj, (IMessageFormatter)this.formatter.Clone());
            if (label != null)
            {
                message.Label = label;
            }
            message.WriteBody(this.formatter);

            byte[] body = new byte[0];
            if (message.BodyStream != null)
            {
                message.BodyStream.Position = 0;
                using (var copy = new MemoryStream())
                {
                    message.BodyStream.CopyTo(copy);
                    body = copy.ToArray();
                }
            }

            long number;
            lock (SendLock)
            {
                number = ++sendCounter;
            }
            // Files sort by priority (highest first), then by the time they were sent.
            string name = string.Format("{0}_{1:D20}_{2:D10}_{3:D10}", 7 - (int)message.Priority, DateTime.UtcNow.Ticks, Environment.TickCount & int.MaxValue, number);
            string temp = System.IO.Path.Combine(this.folder, "." + name + ".tmp");
            // Only the label, priority, AppSpecific value, arrival time and body are written to
            // the file. Any other property set on a Message before sending is not kept, unlike
            // MSMQ, which delivers a message's other properties along with it.
            using (XmlWriter writer = XmlWriter.Create(temp))
            {
                writer.WriteStartElement("Message");
                writer.WriteAttributeString("Label", message.Label ?? string.Empty);
                writer.WriteAttributeString("Priority", ((int)message.Priority).ToString());
                writer.WriteAttributeString("AppSpecific", message.AppSpecific.ToString());
                writer.WriteAttributeString("Arrived", DateTime.UtcNow.Ticks.ToString());
                writer.WriteString(Convert.ToBase64String(body));
                writer.WriteEndElement();
            }
            File.Move(temp, System.IO.Path.Combine(this.folder, name + ".msg"));
        }

        public Message Receive(TimeSpan timeout)
        {
            Message message = TryReceive(timeout, null);
            if (message == null)
            {
                throw new MessageQueueException("Timeout for the requested operation has expired.");
            }
            return message;
        }

        public IAsyncResult BeginReceive()
        {
            return BeginReceive(InfiniteTimeout, null);
        }

        public IAsyncResult BeginReceive(TimeSpan timeout, object stateObject)
        {
            var result = new ReceiveResult(stateObject);
            lock (this.pending)
            {
                this.pending.Add(result);
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    result.Message = TryReceive(timeout, result);
                    if (result.Message == null && result.Error == null)
                    {
                        result.Error = new MessageQueueException(result.Canceled ? "The queue was closed." : "Timeout for the requested operation has expired.");
                    }
                }
                catch (Exception error)
                {
                    result.Error = error;
                }
                lock (this.pending)
                {
                    this.pending.Remove(result);
                }
                result.Complete();
                ReceiveCompletedEventHandler handler = ReceiveCompleted;
                if (handler != null && !result.Canceled)
                {
                    handler(this, new ReceiveCompletedEventArgs(this, result));
                }
            });
            return result;
        }

        public Message EndReceive(IAsyncResult asyncResult)
        {
            var result = asyncResult as ReceiveResult;
            if (result == null)
            {
                throw new ArgumentException("The result was not returned by BeginReceive.", "asyncResult");
            }
            result.AsyncWaitHandle.WaitOne();
            if (result.Error != null)
            {
                throw result.Error;
            }
            return result.Message;
        }

        /// <summary>Deletes every message in the queue.</summary>
        public void Purge()
        {
            foreach (string file in MessageFiles())
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        public MessageEnumerator GetMessageEnumerator2()
        {
            return new MessageEnumerator(this);
        }

        /// <summary>Receives still waiting end without a message; the queue can be used again afterwards.</summary>
        public void Close()
        {
            lock (this.pending)
            {
                foreach (ReceiveResult result in this.pending)
                {
                    result.Canceled = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        internal string[] MessageFiles()
        {
            if (!Directory.Exists(this.folder))
            {
                return new string[0];
            }
            string[] files = Directory.GetFiles(this.folder, "*.msg");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        internal Message Read(string file)
        {
            var message = new Message();
            using (XmlReader reader = XmlReader.Create(file))
            {
                reader.MoveToContent();
                message.Label = reader.GetAttribute("Label");
                message.Priority = (MessagePriority)int.Parse(reader.GetAttribute("Priority"));
                message.AppSpecific = int.Parse(reader.GetAttribute("AppSpecific"));
                message.ArrivedTime = new DateTime(long.Parse(reader.GetAttribute("Arrived")), DateTimeKind.Utc).ToLocalTime();
                message.BodyStream = new MemoryStream(Convert.FromBase64String(reader.ReadElementContentAsString()));
            }
            message.Formatter = (IMessageFormatter)this.formatter.Clone();
            return message;
        }

        private Message TryReceive(TimeSpan timeout, ReceiveResult result)
        {
            DateTime end = timeout == InfiniteTimeout ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            while (true)
            {
                foreach (string file in MessageFiles())
                {
                    if (result != null && result.Canceled)
                    {
                        return null;
                    }
                    string claimed = file + "." + Guid.NewGuid().ToString("N");
                    try
                    {
                        File.Move(file, claimed);
                    }
                    catch (IOException)
                    {
                        continue; // taken by another receiver
                    }
                    try
                    {
                        return Read(claimed);
                    }
                    finally
                    {
                        File.Delete(claimed);
                    }
                }
                if (result != null && result.Canceled || DateTime.UtcNow >= end)
                {
                    return null;
                }
                Thread.Sleep(50);
            }
        }

        private void EnsureExists()
        {
            if (!Directory.Exists(this.folder))
            {
                throw new MessageQueueException(string.Format("The queue '{0}' does not exist.", Path));
            }
        }

        private static string FolderOf(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            string name;
            int index = path.IndexOf('\\');
            if (path.IndexOf(';') >= 0 && index < 0)
            {
                name = path; // a format name such as system;DeadXact
            }
            else
            {
                string host = index < 0 ? "." : path.Substring(0, index);
                if (host != "." && !string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new MessageQueueException(string.Format("The queue '{0}' is on another machine; only queues of this machine are reachable.", path));
                }
                name = path.Substring(index + 1);
            }
            string root = Environment.GetEnvironmentVariable("OBNEVIO_QUEUE_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "obnevio-queues");
            }
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return System.IO.Path.Combine(root, name.Replace('$', '_').Replace('\\', '_').ToLowerInvariant());
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, int mode);

        private sealed class ReceiveResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);

            internal ReceiveResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return this.done; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted { get; private set; }

            internal Message Message { get; set; }

            internal Exception Error { get; set; }

            internal volatile bool Canceled;

            internal void Complete()
            {
                IsCompleted = true;
                this.done.Set();
            }
        }
    }

    /// <summary>Walks the messages of a queue without removing them.</summary>
    public class MessageEnumerator : MarshalByRefObject, IDisposable
    {
        private readonly MessageQueue queue;
        private string[] files;
        private int index = -1;

        internal MessageEnumerator(MessageQueue queue)
        {
            this.queue = queue;
        }

        public Message Current
        {
            get
            {
                if (this.files == null || this.index < 0 || this.index >= this.files.Length)
                {
                    throw new InvalidOperationException("The enumerator is not positioned on a message.");
                }
                return this.queue.Read(this.files[this.index]);
            }
        }

        public bool MoveNext()
        {
            if (this.files == null)
            {
                // The file list is taken once, at the first MoveNext. Messages sent afterwards are
                // never seen, and one received by another reader in the meantime makes Current
                // throw when its file is opened. System.Messaging's enumerator is dynamic and
                // reflects messages as they arrive and leave.
                this.files = this.queue.MessageFiles();
            }
            return ++this.index < this.files.Length;
        }

        public void Dispose()
        {
            this.files = null;
        }
    }
}
