/*
 * Gathers diagnostic trace events for one named subscriber in memory, grouped by repository and
 * sequence number, and writes them out to XML files. Trace decodes incoming content into a partial
 * EntryEventLog, then stores it or merges it into an existing entry under the write lock, also
 * recording the highest sequence number seen for that repository. WriteEvents takes the read lock,
 * appends entries that report themselves ready to files covering blocks of 1000 sequence numbers,
 * and afterwards takes the write lock to drop the handled entries. GetLastSequenceNumber prefers
 * the statistics last assigned through LastStats and otherwise falls back to the recorded number.
 * One ReaderWriterLockSlim guards both dictionaries.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

namespace Obnevio.Workflow.Runtime
{
    internal class SubscriberLog
    {
        /// <summary>
        /// Used as a folder name under SubscriberLogs when WriteEvents builds its directory path.
        /// </summary>
        private string subscriberName;
        /// <summary>
        /// The outer key is the repository id, compared case-insensitively; the inner key is the
        /// sequence number of the traced entry.
        /// </summary>
        private Dictionary<string, Dictionary<long, EntryEventLog>> repositorySequenceLogs = new Dictionary<string, Dictionary<long, EntryEventLog>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Highest sequence number per repository, raised by Trace and overwritten by
        /// SetLastSequenceNumber; keys are case-insensitive.
        /// </summary>
        private Dictionary<string, long> repositoryLastSequenceNumber = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private SubscriberStatData stats = new SubscriberStatData();
        private ReaderWriterLockSlim subscriberLock = new ReaderWriterLockSlim();
        /// <summary>
        /// UTC time of the latest stats assignment or trace; starts at DateTime.MinValue until one
        /// of those happens.
        /// </summary>
        private DateTime lastContact = DateTime.MinValue;

        public SubscriberLog(string subscriberName)
        {
            this.subscriberName = subscriberName;
        }

        /// <summary>
        /// Resolution order: LastEventProcessed from the current stats for this repository; then
        /// the recorded number; then -1. With no stats and nothing recorded for "repoA", the result
        /// is -1.
        /// </summary>
        public long GetLastSequenceNumber(string repositoryId)
        {
            using (new ReadLock(subscriberLock))
            {
                NotificationStatData repositoryStats;
                var subscriberStats = LastStats;
                if (subscriberStats != null && subscriberStats.NotificationStats.TryGetValue(repositoryId, out repositoryStats))
                {
                    return repositoryStats.LastEventProcessed;
                }
                if (!repositoryLastSequenceNumber.TryGetValue(repositoryId, out long lastSequenceNumber))
                {
                    lastSequenceNumber = -1;
                }
                return lastSequenceNumber;
            }
        }

        /// <summary>
        /// Unlike Trace, which only raises the value, this overwrites it, so it can also lower the
        /// stored number.
        /// </summary>
        internal void SetLastSequenceNumber(string repositoryId, long lastSequenceNumber)
        {
            using (new WriteLock(subscriberLock))
            {
                repositoryLastSequenceNumber[repositoryId] = lastSequenceNumber;
            }
        }

        public SubscriberStatData LastStats
        {
            get { return stats; }
            // Assigning stats also stamps lastContact with the current UTC time; the setter takes
            // no lock.
            set
            {
                stats = value;
                lastContact = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Records one piece of trace content for a sequence number. Event information replaces the
        /// stored value, while rule and condition lists arriving for the same entry are appended,
        /// so pieces sent separately end up combined.
        /// </summary>
        public void Trace(int traceContentType, string repositoryId, long sequenceNumber, object traceContent)
        {
            // The partial log is built, including any decompression, before the write lock is
            // taken, so that work does not block readers.
            EntryEventLog partialLog = new EntryEventLog();
            SetEventLog(partialLog, traceContentType, traceContent);

            subscriberLock.EnterWriteLock();
            try
            {
                Dictionary<long, EntryEventLog> eventLogs;
                if (!repositorySequenceLogs.TryGetValue(repositoryId, out eventLogs))
                {
                    eventLogs = new Dictionary<long, EntryEventLog>();
                    repositorySequenceLogs[repositoryId] = eventLogs;
                }

                // A missing entry counts as 0 here, only as the floor for Math.Max; for example, a
                // stored 40 and an incoming 35 leave 40 recorded.
                if (!repositoryLastSequenceNumber.TryGetValue(repositoryId, out long lastSequenceNumber))
                {
                    lastSequenceNumber = 0;
                }
                lastSequenceNumber = Math.Max(lastSequenceNumber, sequenceNumber);

                // The diag does some of the work on the server.  Multiple events get send for the entry, and then
                //  get combined.
                EntryEventLog foundEvent = null;
                // Merging happens only when an entry already exists and the sequence number is
                // positive; for 0 or below, the new partial log replaces any existing entry.
                if (eventLogs.TryGetValue(sequenceNumber, out foundEvent) && sequenceNumber > 0)
                {
                    switch (traceContentType)
                    {
                        case NotificationTraceType.EventInformation:
                            {
                                foundEvent.EventInformation = partialLog.EventInformation;
                                foundEvent.SetEventInfo = true;
                            }
                            break;

                        case NotificationTraceType.StartingRules:
                            {
                                // These events could have been asynchronously processed on the server.  We need
                                //  to allow them to acummulate
                                foundEvent.StartingRules.AddRange(partialLog.StartingRules);
                                foundEvent.SetStartingRules = true;
                            }
                            break;

                        case NotificationTraceType.WaitConditions:
                            {
                                foundEvent.WaitConditions.AddRange(partialLog.WaitConditions);
                                foundEvent.SetWaitConditions = true;
                            }
                            break;

                        case NotificationTraceType.ParentConditions:
                            {
                                foundEvent.ParentConditions.AddRange(partialLog.ParentConditions);
                                foundEvent.SetParentConditions = true;
                            }
                            break;
                    }
                }
                else
                {
                    // This should be the common case
                    eventLogs[sequenceNumber] = partialLog;
                }
                // Written back after the merge, so the recorded maximum also covers repositories
                // seen for the first time.
                repositoryLastSequenceNumber[repositoryId] = lastSequenceNumber;
            }
            finally
            {
                subscriberLock.ExitWriteLock();
            }
            // This is set after the lock has been released.
            lastContact = DateTime.UtcNow;
        }

        /// <summary>
        /// Merges one log into another: event information is replaced, rule and condition lists are
        /// appended, and the matching Set flag is raised. An unrecognised type changes nothing.
        /// </summary>
        public static void SetEventLog(EntryEventLog eventLog, int traceContentType, EntryEventLog partialLog)
        {
            switch (traceContentType)
            {
                case NotificationTraceType.EventInformation:
                    eventLog.EventInformation = partialLog.EventInformation;
                    eventLog.SetEventInfo = true;
                    break;

                case NotificationTraceType.StartingRules:
                    eventLog.SetStartingRules = true;
                    eventLog.StartingRules.AddRange(partialLog.StartingRules);
                    break;

                case NotificationTraceType.WaitConditions:
                    eventLog.SetWaitConditions = true;
                    eventLog.WaitConditions.AddRange(partialLog.WaitConditions);
                    break;

                case NotificationTraceType.ParentConditions:
                    eventLog.SetParentConditions = true;
                    eventLog.ParentConditions.AddRange(partialLog.ParentConditions);
                    break;
            }
        }

        /// <summary>
        /// Decodes raw trace content into the log. Event information must arrive as an
        /// EntryEventInformation object, and its flag is set only when the cast succeeds. The three
        /// list types arrive as byte arrays holding compressed serialized lists.
        /// </summary>
        public static void SetEventLog(EntryEventLog eventLog, int traceContentType, object traceContent)
        {
            switch (traceContentType)
            {
                case NotificationTraceType.EventInformation:
                    {
                        EntryEventInformation eventInfo = traceContent as EntryEventInformation;
                        if (eventInfo != null)
                        {
                            eventLog.EventInformation = eventInfo;
                            eventLog.SetEventInfo = true;
                            return;
                        }
                    }
                    break;

                case NotificationTraceType.StartingRules:
                    {
                        // The flag is raised before the content is checked, so it is set even when
                        // the content is null, not a byte array, or deserializes to null.
                        eventLog.SetStartingRules = true;
                        byte[] eventData = traceContent as byte[];
                        if (eventData != null)
                        {
                            List<RuleLog> rules;
                            using (MemoryStream ms = new MemoryStream(eventData))
                            {
                                rules = ms.DeserializeCompressedMemoryStream<List<RuleLog>>();
                            }
                            if (rules != null)
                            {
                                eventLog.StartingRules.AddRange(rules);
                                return;
                            }
                        }
                    }
                    break;

                case NotificationTraceType.WaitConditions:
                    {
                        eventLog.SetWaitConditions = true;
                        byte[] eventData = traceContent as byte[];
                        if (eventData != null)
                        {
                            List<ConditionLog> conditions;
                            using (MemoryStream ms = new MemoryStream(eventData))
                            {
                                ms.Position = 0;
                                conditions = ms.DeserializeCompressedMemoryStream<List<ConditionLog>>();
                            }
                            if (conditions != null)
                            {
                                eventLog.WaitConditions.AddRange(conditions);
                                return;
                            }
                        }
                    }
                    break;

                case NotificationTraceType.ParentConditions:
                    {
                        eventLog.SetParentConditions = true;
                        byte[] eventData = traceContent as byte[];
                        if (eventData != null)
                        {
                            List<ConditionLog> conditions;
                            using (MemoryStream ms = new MemoryStream(eventData))
                            {
                                ms.Position = 0;
                                conditions = ms.DeserializeCompressedMemoryStream<List<ConditionLog>>();
                            }
                            if (conditions != null)
                            {
                                eventLog.ParentConditions.AddRange(conditions);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes ready entries to disk and returns the wait and parent conditions of every entry
        /// handled in this pass.
        /// </summary>
        internal List<ConditionLog> WriteEvents()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = System.Text.Encoding.UTF8;
            // We want to be able to write files with an invalid xml character.  That allows people to manually
            //  read the files.
            settings.CheckCharacters = false;
            List<ConditionLog> conditions = new List<ConditionLog>();

            // Records which sequence numbers were handled per repository, so that the removal
            // phase deletes only those entries.
            Dictionary<string, HashSet<long>> savedSequenceIds = new Dictionary<string, HashSet<long>>();
            Dictionary<string, List<long>> oldSequenceNumbers = new Dictionary<string, List<long>>();
            // The read lock keeps Trace from changing the dictionaries while they are enumerated;
            // removal needs the write lock and happens in a separate phase below.
            using (new ReadLock(subscriberLock))
            {
                foreach (var repositoryEvents in repositorySequenceLogs)
                {
                    // The path has the form SubscriberLogs\<subscriber>\<repository>, with one
                    // directory per repository, created if missing.
                    string subscriberWorkingDirectory = string.Format("SubscriberLogs\\{0}\\{1}",
                                                                      subscriberName,
                                                                      repositoryEvents.Key);
                    if (!WFDirectory.Exists(subscriberWorkingDirectory))
                    {
                        WFDirectory.CreateDirectory(subscriberWorkingDirectory);
                    }
                    oldSequenceNumbers[repositoryEvents.Key] = new List<long>(repositoryEvents.Value.Keys);

                    Dictionary<string, XmlDocument> cachedDocuments = new Dictionary<string, XmlDocument>();

                    int counter = 0;
                    foreach (var kvp in repositoryEvents.Value)
                    {
                        long sequenceNumber = kvp.Key;
                        EntryEventLog eventLogValue = kvp.Value;
                        // Give a few seconds for the event logs to all be posted
                        if (eventLogValue.IsReadyForDisposition(TimeSpan.FromSeconds(4)))
                        {
                            // Conditions are collected for each ready entry, even if its XML
                            // document later fails to load.
                            conditions.AddRange(eventLogValue.WaitConditions);
                            conditions.AddRange(eventLogValue.ParentConditions);
                            // Each file covers a block of 1000 numbers: sequence 1234 gives start
                            // 1001 and end 2000, so the file is 00001001_00002000.xml with both
                            // numbers padded to eight digits.
                            long start = (sequenceNumber / 1000) * 1000 + 1;
                            long end = start + 999;
                            string fileName = string.Format("{0}\\{1}_{2}.xml",
                                                            subscriberWorkingDirectory,
                                                            start.ToString().PadLeft(8, '0'),
                                                            end.ToString().PadLeft(8, '0'));

                            XmlDocument xmlDoc;
                            // A new file gets an empty Events root, so the load below has a
                            // document to parse.
                            if (!WFFile.Exists(fileName))
                            {
                                using (Stream output = WFFile.Create(fileName))
                                using (XmlWriter xmlOut = XmlWriter.Create(output, settings))
                                {
                                    xmlOut.WriteStartDocument();
                                    xmlOut.WriteStartElement("Events");
                                    xmlOut.WriteEndElement();
                                    xmlOut.WriteEndDocument();
                                }
                            }

                            // Each file is loaded at most once per repository pass and then reused
                            // from cachedDocuments.
                            if (!cachedDocuments.TryGetValue(fileName, out xmlDoc))
                            {
                                xmlDoc = new XmlDocument();
                                string windowsFileName;
                                using (WindowsFileRef fileRef = new WFFileInfo(fileName).GetWindowsFileReference())
                                {
                                    windowsFileName = fileRef.WindowsPath;
                                }
                                try
                                {
                                    // If loading fails, the file is deleted and xmlDoc stays null.
                                    // The entry is still marked as saved below, so it leaves
                                    // memory without being written.
                                    xmlDoc.Load(windowsFileName);
                                    cachedDocuments[fileName] = xmlDoc;
                                }
                                catch (Exception ex)
                                {
                                    // We ignore this exception and keep going
                                    WfLog.HandleExceptionNoEvent(ex);
                                    xmlDoc = null;
                                    try
                                    {
                                        System.IO.File.Delete(windowsFileName);
                                    }
                                    catch { } // Ignore other exceptions
                                }
                            }

                            // We don't write immediately.  Write only after we close the document.
                            HashSet<long> subscriberEvents;
                            if (!savedSequenceIds.TryGetValue(repositoryEvents.Key, out subscriberEvents))
                            {
                                subscriberEvents = new HashSet<long>();
                                savedSequenceIds[repositoryEvents.Key] = subscriberEvents;
                            }
                            subscriberEvents.Add(sequenceNumber);

                            if (xmlDoc != null)
                            {
                                var eventNode = eventLogValue.ConvertToNode(xmlDoc) as XmlElement;
                                // FirstChild is the XML declaration written when the file was
                                // created, and its NextSibling is the Events root; this relies on
                                // that file layout.
                                xmlDoc.FirstChild.NextSibling.AppendChild(eventNode);

                                // Save the document after every 50 events.
                                if (counter >= 50)
                                {
                                    string windowsFileName;
                                    using (WindowsFileRef fileRef = new WFFileInfo(fileName).GetWindowsFileReference())
                                    {
                                        windowsFileName = fileRef.WindowsPath;
                                    }
                                    // The counter is shared by all files of the repository. The
                                    // first intermediate save happens on the 51st ready entry and
                                    // then on every 50th after that, saving whichever file that
                                    // entry went to.
                                    xmlDoc.Save(windowsFileName);
                                    counter = 0;
                                }
                            }
                            // The counter advances even when the document could not be loaded.
                            counter++;
                        }
                    }

                    // Save all the documents that were loaded.
                    foreach (var xmlKvp in cachedDocuments)
                    {
                        string windowsFileName;
                        using (WindowsFileRef fileRef = new WFFileInfo(xmlKvp.Key).GetWindowsFileReference())
                        {
                            windowsFileName = fileRef.WindowsPath;
                        }
                        // Every document loaded in this pass is saved once more here, so appended
                        // events not covered by an intermediate save reach disk.
                        xmlKvp.Value.Save(windowsFileName);
                    }
                }
            }

            // Remove the events from the subscriber log that have been saved
            using (new WriteLock(subscriberLock))
            {
                // Only entries recorded as handled are removed; entries traced between the two
                // lock phases stay for a later pass.
                foreach (var repositoryArray in savedSequenceIds)
                {
                    Dictionary<long, EntryEventLog> eventLogs;
                    if (repositorySequenceLogs.TryGetValue(repositoryArray.Key, out eventLogs))
                    {
                        foreach (long sequenceNumber in repositoryArray.Value)
                        {
                            eventLogs.Remove(sequenceNumber);
                        }
                        // The remaining entries are copied into a new dictionary, which then
                        // replaces the old one for that repository.
                        Dictionary<long, EntryEventLog> newEventLogs = new Dictionary<long, EntryEventLog>();
                        foreach (var kvp in eventLogs)
                        {
                            newEventLogs.Add(kvp.Key, kvp.Value);
                        }
                        repositorySequenceLogs[repositoryArray.Key] = newEventLogs;
                    }
                }
            }

            // The list is empty when no entry was ready.
            return conditions;
        }
    }
}
