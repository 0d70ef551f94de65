using System;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Caching;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Caching
{
    /// <summary>
    /// The workflow type of each published version.
    /// </summary>
    public interface IWorkflowAssemblyCacheHandler : ICacheHandler
    {
        /// <summary>The workflow type of the version's assembly; null when the version has none.</summary>
        Type GetWorkflowAssemblyType(int workflowId, int version);
    }

    /// <summary>
    /// Loads a version's stored assembly once and keeps its workflow type (the assembly's root
    /// activity class) in the server cache.
    /// </summary>
    public class WorkflowAssemblyCacheHandler : CacheHandlerBase, IWorkflowAssemblyCacheHandler
    {
        public override CacheHandlerType ItemType
        {
            get { return CacheHandlerType.WorkflowAssembly; }
        }

        public Type GetWorkflowAssemblyType(int workflowId, int version)
        {
            IServerCache cache = TypeKernel.Get<IServerCache>();
            string key = this.GenerateCacheKeyFromId(workflowId + "/" + version);
            CacheItem item = cache.GetCacheItem(key);
            if (item != null)
                return (Type)item.Value;

            byte[] image;
            using (DbHelper helper = new DbHelper())
            using (DbConnection connection = helper.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetWorkflowAssemblyCommand(command);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "version", version);
                image = CommandExecutor.ExecuteScalar(command, true) as byte[];
            }
            if (image == null)
                return null;

            foreach (Type type in Assembly.Load(image).GetExportedTypes())
            {
                if (typeof(Activity).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    cache.SetCacheItem(new CacheItem(key, type), this.CreatePolicy());
                    return type;
                }
            }
            return null;
        }
    }
}
