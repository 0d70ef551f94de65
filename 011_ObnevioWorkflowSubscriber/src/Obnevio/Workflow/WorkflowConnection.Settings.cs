/*
 * Builds the database and server-settings objects on first read and caches them, so each later
 * read returns the same instance.
 */
namespace Obnevio.Workflow
{
    public partial class WorkflowConnection
    {
        private Objects.WorkflowDatabase database;
        private Objects.WorkflowServerSettings settings;

        /// <summary>The server's workflow database; null while the connection is not connected.</summary>
        public Objects.WorkflowDatabase Database
        {
            get
            {
                // While disconnected this gives null but keeps any cached database for the next
                // connected read.
                if (!IsConnected)
                {
                    return null;
                }
                return this.database ?? (this.database = new Objects.WorkflowDatabase(this));
            }
        }

        /// <summary>The server's settings.</summary>
        public Objects.WorkflowServerSettings Settings
        {
            get { return this.settings ?? (this.settings = new Objects.WorkflowServerSettings(this)); }
        }
    }
}
