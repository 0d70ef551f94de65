using System.Data.Common;
using System.Runtime.Caching;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Caching
{
    /// <summary>
    /// The latest published version of each workflow.
    /// </summary>
    public interface IWorkflowVersionCacheHandler : ICacheHandler
    {
        /// <summary>The latest version of the workflow; 0 when none is published.</summary>
        int GetLastestVersion(int workflowId);

        /// <summary>Called once a new version is published.</summary>
        void SetLatestVersion(int workflowId, int version);
    }

    /// <summary>
    /// Keeps the latest version of each workflow in the server cache, reading it from the
    /// published workflows when it is not there.
    /// </summary>
    public class WorkflowVersionCacheHandler : CacheHandlerBase, IWorkflowVersionCacheHandler
    {
        public override CacheHandlerType ItemType
        {
            get { return CacheHandlerType.WorkflowVersion; }
        }

        public int GetLastestVersion(int workflowId)
        {
            IServerCache cache = TypeKernel.Get<IServerCache>();
            CacheItem item = cache.GetCacheItem(this.GenerateCacheKeyFromId(workflowId));
            if (item != null)
                return (int)item.Value;

            int version;
            using (DbHelper helper = new DbHelper())
            using (DbConnection connection = helper.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetLatestWorkflowVersionNumberCommand(command);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                version = System.Convert.ToInt32(CommandExecutor.ExecuteScalar(command, true));
            }
            if (version > 0)
                this.SetLatestVersion(workflowId, version);
            return version;
        }

        public void SetLatestVersion(int workflowId, int version)
        {
            TypeKernel.Get<IServerCache>().SetCacheItem(new CacheItem(this.GenerateCacheKeyFromId(workflowId), version), this.CreatePolicy());
        }
    }
}
