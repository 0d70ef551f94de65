using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Actions
{
    /// <summary>What the activities' designers and validators ask the default workflow server.</summary>
    public static class ActivityActions
    {
        /// <summary>The email servers the workflow server has.</summary>
        public static IEnumerable<EmailServer> GetEmailServers()
        {
            return EmailServers(false);
        }

        /// <summary>The email server the workflow server's options name as default, or null.</summary>
        public static EmailServer GetDefaultEmailServer()
        {
            return EmailServers(true).FirstOrDefault();
        }

        private static List<EmailServer> EmailServers(bool defaultOnly)
        {
            ItemData item = new ItemData(KnownTransfer.EmailServer);
            if (defaultOnly)
                item.SetParameter("Flag", true);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                return connection.TransferItems<string>(item).Select(name => new EmailServer(name)).ToList();
        }
    }
}
