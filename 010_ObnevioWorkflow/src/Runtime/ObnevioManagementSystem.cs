using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Keeps the subscribers registered with the server and the repository connections each one
    /// watches, in the workflow database.
    /// </summary>
    [System.ComponentModel.DisplayName("Subscriber management")]
    public sealed class ObnevioManagementSystem : WorkflowSubsystem
    {
        /// <summary>Registers the subscriber; false when it already was.</summary>
        public bool AddRegisteredSubscriber(string subscriberName)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                return helper.AddSubscriber(subscriberName);
            }
        }

        /// <summary>Removes the subscriber and its links.</summary>
        public void DeleteRegisteredSubscriber(string subscriberName)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                helper.DeleteSubscriber(subscriberName);
            }
        }

        public void LinkSubscriberToRepository(string subscriberName, int connectionId)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                helper.AddSubscriberLink(subscriberName, connectionId);
            }
        }

        public void DeleteSubscriberLink(ObnevioSubscriberLinkData link)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                helper.DeleteSubscriberLink(link.Name, link.ConnectionId);
            }
        }

        public ObnevioSubscriberLinkData[] GetAllSubscriberLinks()
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                return helper.GetSubscriberLinks(null).ToArray();
            }
        }

        /// <summary>The links of the subscribers to the connection.</summary>
        public ObnevioSubscriberLinkData[] GetSubscriberLinks(int connectionId)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                return helper.GetSubscriberLinks(connectionId).ToArray();
            }
        }

        public ObnevioSubscriberData[] GetAllRegisteredSubscribers()
        {
            return GetRegisteredSubscribers(null, null);
        }

        /// <summary>The subscriber of the id: one item, or none when no subscriber has it.</summary>
        public ObnevioSubscriberData[] GetRegisteredSubscriber(int id)
        {
            return GetRegisteredSubscribers(id, null);
        }

        public ObnevioSubscriberData[] GetRegisteredSubscriber(string name)
        {
            return GetRegisteredSubscribers(null, name);
        }

        private static ObnevioSubscriberData[] GetRegisteredSubscribers(int? id, string name)
        {
            using (ServerOptionHelper helper = new ServerOptionHelper())
            {
                return helper.GetSubscribers(id, name).ToArray();
            }
        }

        /// <summary>The connection profile's XML as the server keeps it (with its credentials: the subscriber logs on with them).</summary>
        public string RetrieveSubscriberProfileXml(string rsaKey, string password, ObnevioSubscriberLinkData link)
        {
            if (!string.IsNullOrEmpty(rsaKey) || !string.IsNullOrEmpty(password))
            {
                throw WER.NewNotSupportedException();
            }
            return ServerApplication.GetOptions().GetExternalObjectXml(link.ConnectionId, true);
        }

        /// <summary>The repository of the connection that some subscriber watches: one item, or none when no subscriber links it.</summary>
        public MonitoredRepositoryData[] GetMonitoredRepository(int connectionId)
        {
            return GetMonitoredRepository(null, connectionId);
        }

        /// <summary>The repository of the connection, when the subscriber of the name (any subscriber when null) watches it.</summary>
        public MonitoredRepositoryData[] GetMonitoredRepository(string subscriberName, int connectionId)
        {
            foreach (ObnevioSubscriberLinkData link in GetSubscriberLinks(connectionId))
            {
                if (subscriberName == null || string.Equals(link.Name, subscriberName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return new[] { CreateMonitoredRepository(connectionId) };
                }
            }
            return new MonitoredRepositoryData[0];
        }

        public MonitoredRepositoryData[] GetAllMonitoredRepositories()
        {
            List<MonitoredRepositoryData> repositories = new List<MonitoredRepositoryData>();
            HashSet<int> connections = new HashSet<int>();
            foreach (ObnevioSubscriberLinkData link in GetAllSubscriberLinks())
            {
                if (connections.Add(link.ConnectionId))
                {
                    repositories.Add(CreateMonitoredRepository(link.ConnectionId));
                }
            }
            return repositories.ToArray();
        }

        /// <summary>
        /// The connection of the first subscriber-linked profile whose repository has the identity (a GUID in any
        /// of its text forms); null when no linked profile reaches that repository.
        /// </summary>
        public ConnectionInfo GetSystemProfileByRepositoryGuid(string repositoryGuid)
        {
            System.Guid guid;
            if (!System.Guid.TryParse(repositoryGuid, out guid))
            {
                return null;
            }
            HashSet<int> connections = new HashSet<int>();
            foreach (ObnevioSubscriberLinkData link in GetAllSubscriberLinks())
            {
                if (connections.Add(link.ConnectionId))
                {
                    ConnectionProfile profile = new ConnectionProfile();
                    profile.FromXML(ServerApplication.GetOptions().GetExternalObjectXml(link.ConnectionId, true));
                    if (LFConnection.RetrieveRepositoryGuid(profile.Server, profile.Repository) == guid)
                    {
                        return profile.ToConnectionInfo();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the repository's identity by logging on with the connection's profile; its licence is
        /// the server's (a server without a verified licence monitors no repository).
        /// </summary>
        private static MonitoredRepositoryData CreateMonitoredRepository(int connectionId)
        {
            ConnectionProfile profile = new ConnectionProfile();
            profile.FromXML(ServerApplication.GetOptions().GetExternalObjectXml(connectionId, true));
            bool licensed = ServerApplication.GetSystem<LicenseSystem>().IsWorkflowLicensed();
            MonitoredRepositoryData data = new MonitoredRepositoryData { Server = profile.Server, Repository = profile.Repository, IsLicensed = licensed, LicenseStatus = licensed ? 1 : 0 };
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
            {
                data.UniqueRepositoryId = connection.Repository.GUID;
            }
            return data;
        }
    }
}
