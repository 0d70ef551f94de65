namespace Obnevio.Workflow
{
    public partial class WorkflowConnection
    {
        private Objects.WorkflowDatabase database;

        /// <summary>The server's workflow database; null while the connection is not connected.</summary>
        public Objects.WorkflowDatabase Database
        {
            get
            {
                if (!IsConnected)
                {
                    return null;
                }
                return this.database ?? (this.database = new Objects.WorkflowDatabase(this));
            }
        }
    }
}
