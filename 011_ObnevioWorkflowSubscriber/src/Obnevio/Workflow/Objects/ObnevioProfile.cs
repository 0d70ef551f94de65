namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A repository profile kept by the workflow server (a system profile): the repository, and
    /// the user the server's programs connect to it as.
    /// </summary>
    public class ObnevioProfile
    {
        public ObnevioProfile(int id, string server, string repository, string user)
        {
            Id = id;
            Server = server;
            Repository = repository;
            User = user;
        }

        public int Id { get; private set; }

        public string Server { get; private set; }

        public string Repository { get; private set; }

        public string User { get; private set; }
    }
}
