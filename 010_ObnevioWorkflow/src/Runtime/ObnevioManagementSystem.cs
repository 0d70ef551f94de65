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
    }
}
