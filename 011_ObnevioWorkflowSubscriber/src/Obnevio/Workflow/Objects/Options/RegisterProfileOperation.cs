using System;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Options
{
    /// <summary>
    /// Registers a repository profile (a system profile) with the workflow server and waits until
    /// the server has stored it.
    /// </summary>
    public class RegisterProfileOperation
    {
        private readonly string server;
        private readonly string repository;
        private readonly string user;
        private readonly string password;
        private readonly WorkflowConnection connection;

        public RegisterProfileOperation(string server, string repository, string user, string password, WorkflowConnection connection)
        {
            this.server = server;
            this.repository = repository;
            this.user = user;
            this.password = password;
            this.connection = connection;
        }

        /// <summary>Stores the profile on the server; answers it with the id the server keeps it under.</summary>
        public ObnevioProfile RegisterProfile()
        {
            var command = new OperationCommand(KnownOperation.RegisterProfile);
            command.SetParameter("Server", this.server);
            command.SetParameter("Repository", this.repository);
            command.SetParameter("User", this.user);
            command.SetParameter("Password", this.password);
            OperationResult result = this.connection.ExecuteCommand(command);
            return new ObnevioProfile(Convert.ToInt32(result.Value), this.server, this.repository, this.user);
        }
    }
}
