using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// Counts the errors of recurring work by key, so that an error repeating on every pass is
    /// logged once rather than each time: again only when its message changes or 15 minutes after
    /// it was last logged. A success resets the key.
    /// </summary>
    internal class ExceptionCache
    {
        private static readonly TimeSpan RepeatInterval = TimeSpan.FromMinutes(15);

        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);

        /// <summary>
        /// Counts the error under the key; true when it should be logged.
        /// </summary>
        public bool AddException(string key, Exception error)
        {
            lock (this.entries)
            {
                Entry entry;
                if (!this.entries.TryGetValue(key, out entry))
                {
                    entry = new Entry();
                    this.entries.Add(key, entry);
                }
                entry.Count++;
                error.Data["ErrorCount"] = entry.Count;
                if (entry.Count == 1 || !string.Equals(entry.Message, error.Message) || DateTime.UtcNow - entry.Logged > RepeatInterval)
                {
                    entry.Message = error.Message;
                    entry.Logged = DateTime.UtcNow;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Forgets the errors counted under the key.
        /// </summary>
        public void Reset(string key)
        {
            lock (this.entries)
            {
                this.entries.Remove(key);
            }
        }

        private class Entry
        {
            public int Count;
            public string Message;
            public DateTime Logged;
        }
    }
}
