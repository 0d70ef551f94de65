/*
 * Opens, and creates when absent, the four private message queues a repository uses: starting
 * rules, wait conditions, parent conditions and retry. The properties hand them out. Each property
 * swaps in a fresh WFMessageQueue on the same path when the current one has its Recreate flag set,
 * so callers get a replacement wrapper instead. CreateMessageQueues saves the host, repository
 * name and GUID, which let Clone build an independent map over the same queues. Formatter supplies
 * the string XML formatter used both when a queue is created and when message bodies are read,
 * which keeps written and read bodies compatible.
 */
using System;
using System.Messaging;
using System.Security.Principal;
using System.Diagnostics;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// MessageQueue information for a repository
    /// </summary>
    public class MessageQueueMap : ICloneable, IDisposable
    {

        private WFMessageQueue startingRules;
        private WFMessageQueue waitConditions;
        private WFMessageQueue parentWaitConditions;
        private WFMessageQueue retryQueue;
        private string host;
        private string repositoryName;
        private string repositoryGuid;

        private MessageQueueMap()
        {
        }

        public static IMessageFormatter Formatter
        {
            get
            {
                // Returns a new formatter on every call, so each message or queue that takes it
                // gets its own instance.
                return new XmlMessageFormatter(new Type[] { typeof(string) });
            }
        }

        /// <summary>
        /// Access the starting rule queue
        /// </summary>
        public WFMessageQueue StartingRuleQueue
        {
            get
            {
                // When the current wrapper reports Recreate, it is replaced by a new one on the
                // same path, and this and later accesses return the replacement; the other three
                // properties work the same way.
                if (startingRules != null && startingRules.Recreate)
                {
                    startingRules = new WFMessageQueue(startingRules.Path);
                }
                return startingRules;
            }
        }

        /// <summary>
        /// Access the wait condition queue
        /// </summary>
        public WFMessageQueue WaitConditionQueue
        {
            get
            {
                if (waitConditions != null && waitConditions.Recreate)
                {
                    waitConditions = new WFMessageQueue(waitConditions.Path);
                }
                return waitConditions;
            }
        }

        /// <summary>
        /// Access the parent wait condition queue
        /// </summary>
        public WFMessageQueue ParentWaitConditionQueue
        {
            get
            {
                if (parentWaitConditions != null && parentWaitConditions.Recreate)
                {
                    parentWaitConditions = new WFMessageQueue(parentWaitConditions.Path);
                }
                return parentWaitConditions;
            }
        }

        /// <summary>
        /// Access the retry queue
        /// </summary>
        public WFMessageQueue RetryQueue
        {
            get
            {
                if (retryQueue != null && retryQueue.Recreate)
                {
                    retryQueue = new WFMessageQueue(retryQueue.Path);
                }
                return retryQueue;
            }
        }

        /// <summary>
        /// Create the message queues for this repository.  This will also create the queues if they do not exist.
        /// </summary>
        public static MessageQueueMap CreateMessageQueues(string hostMachine, string repository, string repositoryGuid)
        {
            // Logging of each accessed queue is on by default.
            return CreateMessageQueues(hostMachine, repository, repositoryGuid, true);
        }

        /// <summary>
        /// Create the message queues for this repository.  This will also create the queues if they do not exist.
        /// </summary>
        public static MessageQueueMap CreateMessageQueues(string hostMachine, string repository, string repositoryGuid, bool logMessages)
        {
            // CreateQueue either returns a wrapper or throws, so once this method returns all four
            // queue fields are set, which PurgeAll and CreateRetryQueue rely on.
            MessageQueueMap result = new MessageQueueMap();

            // start rule queue
            result.startingRules = CreateQueue(hostMachine, repository, repositoryGuid, "StartingRules");
            if (logMessages) 
            {
                WfLog.Log(string.Format("Accessed message queue: {0} {1}", result.startingRules.Label, result.startingRules.Path));
            }

            result.waitConditions = CreateQueue(hostMachine, repository, repositoryGuid, "WaitConditions");
            if (logMessages) 
            {
                WfLog.Log(string.Format("Accessed message queue: {0} {1}", result.waitConditions.Label, result.waitConditions.Path));
            }

            // parent condition queue
            result.parentWaitConditions = CreateQueue(hostMachine, repository, repositoryGuid, "ParentConditions");
            if (logMessages) 
            {
                WfLog.Log(string.Format("Accessed message queue: {0} {1}", result.parentWaitConditions.Label, result.parentWaitConditions.Path));
            }

            // retry queue
            result.retryQueue = CreateQueue(hostMachine, repository, repositoryGuid, "Retry");
            if (logMessages)
            {
                WfLog.Log(string.Format("Accessed retry queue: {0} {1}", result.retryQueue.Label, result.retryQueue.Path));
            }

            try
            {
                // Failures here are ignored and do not stop the map from being returned.
                PerformanceCounter.CloseSharedResources();
            }
            catch
            {
            }

            // save the host
            result.host = hostMachine;
            // Clone passes these three values back to CreateMessageQueues, so they must match the
            // queues created above.
            result.repositoryName = repository;
            result.repositoryGuid = repositoryGuid;

            return result;
        }

        /// <summary>
        /// Create a new instance of the retry queue
        /// </summary>
        public WFMessageQueue CreateRetryQueue()
        {
            // Returns a separate wrapper on the retry path and leaves the RetryQueue instance
            // untouched.
            return new WFMessageQueue(retryQueue.Path);
        }

        public void Dispose()
        {
            // Each queue is checked for null, so disposal works even on a map whose fields were
            // never assigned.
            if (startingRules != null)
                startingRules.Dispose();
            if (waitConditions != null)
                waitConditions.Dispose();
            if (parentWaitConditions != null)
                parentWaitConditions.Dispose();
            if (retryQueue != null)
                retryQueue.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Purge all messages in all queues
        /// </summary>
        public void PurgeAll()
        {
            // Purges in the order the queues are created; an exception from one purge stops the
            // rest.
            startingRules.Purge();
            waitConditions.Purge();
            parentWaitConditions.Purge();
            retryQueue.Purge();
        }

        public MessageQueueMap Clone()
        {
            // Logging is turned off so cloning is silent; the clone owns its own wrappers and must
            // be disposed separately.
            return CreateMessageQueues(this.host, this.repositoryName, this.repositoryGuid, false);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public static void CheckDeadLetterQueues()
        {
            using (MessageQueue deadQueue = new MessageQueue("system;DeadXact", QueueAccessMode.Peek))
            {
                using (MessageEnumerator messages = deadQueue.GetMessageEnumerator2())
                {
                }
            }
        }

        private static WFMessageQueue CreateQueue(string hostMachine, string repository, string repositoryGuid, string prefix)
        {
            // For host "srv", prefix "Retry" and GUID "g1", the path is
            // srv\private$\lfwf_Retry_g1, so one repository's four queues differ only by prefix.
            string queuePath = string.Format("{0}\\private$\\lfwf_{1}_{2}", hostMachine, prefix, repositoryGuid);
            try
            {
                WfLog.Trace("Attempting to access message queue: {0}", queuePath);

                // if a queue already exists, return it
                if (MessageQueue.Exists(queuePath))
                {
                    // An existing queue is opened as it is; permissions, formatter and label are
                    // applied only when this method creates the queue.
                    return new WFMessageQueue(queuePath);
                }

                // get the everyone group
                string everyOneName = GetEveryoneGroup();

                // create the queue
                WfLog.Trace("Creating message queue: {0}", queuePath);
                MessageQueue result = MessageQueue.Create(queuePath);

                // A failure to set permissions is logged and swallowed, so the queue is still
                // configured and returned.
                try
                {
                    // allow everyone access
                    WfLog.Trace("Granting message queue control to {0}", everyOneName);

                    // see http://msdn.microsoft.com/en-us/library/windows/desktop/ms706761%28v=vs.85%29.aspx for message queue permissions
                    // grant delete, write, peek, delete journal, get queue properties and get queue permissions
                    result.SetPermissions(everyOneName, MessageQueueAccessRights.DeleteMessage | MessageQueueAccessRights.PeekMessage | MessageQueueAccessRights.WriteMessage | MessageQueueAccessRights.DeleteJournalMessage | MessageQueueAccessRights.GetQueueProperties | MessageQueueAccessRights.GetQueuePermissions);
                    WfLog.Trace("Granted message queue control to {0}", everyOneName);
                }
                catch (Exception ex)
                {
                    WfLog.HandleException(ex);
                }

                result.Formatter = MessageQueueMap.Formatter;
                // The label is the repository name, which CreateMessageQueues prints when it logs
                // each queue.
                result.Label = repository;
                WfLog.Trace("Message queue created: {0}", result.Path);
                // The MessageQueue used for setup is closed, and callers get a new WFMessageQueue
                // opened on the same path.
                result.Close();

                return new WFMessageQueue(queuePath);
            }
            catch (Exception ex)
            {
                // Errors are traced with the path and rethrown, so one failed queue stops
                // CreateMessageQueues.
                WfLog.Trace("Accessing message queue {0} had an error {1}", queuePath, ex);
                throw;
            }
        }

        /// <summary>
        /// Translates the world SID into the local account name, which depends on the system
        /// language, so the permissions name the right group. When the translated reference is
        /// null, it falls back to the current Windows user name.
        /// </summary>
        private static string GetEveryoneGroup()
        {
            // use the built-in world sid name
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            if (sid != null)
            {
                IdentityReference nt = sid.Translate(typeof(NTAccount));
                if (nt != null)
                {
                    // domain\user
                    return nt.ToString();
                }

                // do it the old fashion way and return the default user if we cannot locate a group
                return WindowsIdentity.GetCurrent().Name;
            }

            return "Everyone";
        }
    }
}
