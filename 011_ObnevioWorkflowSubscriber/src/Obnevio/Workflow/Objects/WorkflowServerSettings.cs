using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>The server's settings as a client reads them over a connection.</summary>
    public class WorkflowServerSettings
    {
        internal WorkflowServerSettings(WorkflowConnection connection)
        {
            Subscribers = new SubscriberSettings(connection);
            ObnevioProfiles = new ObnevioProfileSettings(connection);
            Directories = new TrusteeDirectorySettings(connection);
            WebServices = new WebServiceSettings(connection);
            Scripting = new Options.ScriptingSettings(connection);
            FileBrowserOptions = new FileBrowserSettings(connection);
        }

        public SubscriberSettings Subscribers { get; private set; }

        public ObnevioProfileSettings ObnevioProfiles { get; private set; }

        public TrusteeDirectorySettings Directories { get; private set; }

        public WebServiceSettings WebServices { get; private set; }

        public Options.ScriptingSettings Scripting { get; private set; }

        public FileBrowserSettings FileBrowserOptions { get; private set; }
    }

    /// <summary>The subscribers the server knows and the repositories they are linked to.</summary>
    public class SubscriberSettings
    {
        private readonly WorkflowConnection connection;

        internal SubscriberSettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        public List<ObnevioSubscriberLink> GetAllSubscriberLinks()
        {
            var links = new List<ObnevioSubscriberLink>();
            foreach (ObnevioSubscriberLinkData data in this.connection.TransferItems<ObnevioSubscriberLinkData>(new ItemData(KnownTransfer.ObnevioSubscriberLink)))
            {
                links.Add(new ObnevioSubscriberLink(this.connection, data.Name, data.ConnectionId));
            }
            return links;
        }

        /// <summary>The repository servers that the subscribers linked to the workflow server monitor.</summary>
        public List<string> GetAllMonitoredObnevioServers()
        {
            var servers = new List<string>();
            foreach (ObnevioSubscriberLink link in GetAllSubscriberLinks())
            {
                string server = link.RetrieveMonitoredRepository().Server;
                if (!servers.Contains(server))
                    servers.Add(server);
            }
            return servers;
        }
    }

    /// <summary>How the server's programs connect to repositories.</summary>
    public class ObnevioProfileSettings
    {
        private readonly WorkflowConnection connection;

        internal ObnevioProfileSettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>Connect to repositories over SSL only (the server option UseSSL).</summary>
        public bool UseSSL
        {
            get
            {
                var data = new ItemData(KnownTransfer.ServerOption);
                data.SetParameter(ParameterSet.IdParameter, (int)WorkflowServerOptionType.UseSSL);
                List<bool> values = this.connection.TransferItems<bool>(data);
                return values.Count > 0 && values[0];
            }
        }
    }

    /// <summary>The server's file browser (the FileBrowser* server options), as a client reads it.</summary>
    public class FileBrowserSettings
    {
        private readonly WorkflowConnection connection;

        internal FileBrowserSettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>Whether the server lets its Windows files and folders be browsed (the server option FileBrowserEnabled), read now.</summary>
        public bool Enabled
        {
            get
            {
                var data = new ItemData(KnownTransfer.ServerOption);
                data.SetParameter(ParameterSet.IdParameter, (int)WorkflowServerOptionType.FileBrowserEnabled);
                List<bool> values = this.connection.TransferItems<bool>(data);
                return values.Count > 0 && values[0];
            }
        }
    }
}
