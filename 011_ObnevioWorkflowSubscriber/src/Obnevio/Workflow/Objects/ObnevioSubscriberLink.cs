using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A subscriber's link to a repository profile of the server: the subscriber (by name) watches
    /// the profile's repository.
    /// </summary>
    public partial class ObnevioSubscriberLink
    {
        private readonly WorkflowConnection connection;

        internal ObnevioSubscriberLink(WorkflowConnection connection, string name, int profileId)
        {
            this.connection = connection;
            Name = name;
            ProfileId = profileId;
        }

        /// <summary>The subscriber's name (or machine) the link is for.</summary>
        public string Name { get; private set; }

        public int ProfileId { get; private set; }

        /// <summary>Links the subscriber of that name to the server's profile.</summary>
        public static ObnevioSubscriberLink CreateSubscriberLink(WorkflowConnection connection, string name, int profileId)
        {
            var command = new OperationCommand(KnownOperation.LinkSubscriber);
            command.SetParameter("Value", new ObnevioSubscriberLinkData { Name = name, ConnectionId = profileId });
            connection.ExecuteCommand(command);
            return new ObnevioSubscriberLink(connection, name, profileId);
        }

        /// <summary>The linked profile as connection profile XML; empty when the server has none.</summary>
        public string RetrieveProfileXml()
        {
            var data = new ItemData(KnownTransfer.ObnevioSubscriberProfile);
            data.SetParameter(ParameterSet.IdParameter, ProfileId);
            data.SetParameter(ParameterSet.NameParameter, Name);
            var xml = this.connection.TransferItems<string>(data);
            return xml.Count == 0 ? null : xml[0];
        }
    }
}
