using System;
using System.Data.Common;
using System.IO;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The scripting system's reads: the workflow version an instance runs and a version's
    /// compiled script assembly (workflow_code), exported to the script cache.
    /// </summary>
    internal class ScriptingDatabaseHelper : DbHelper
    {
        /// <summary>
        /// The version the instance was started with; null when the instance is not tracked.
        /// </summary>
        public int? GetWorkflowInstanceVersion(Guid instanceId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildGetInstanceVersionCommand(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                object version = CommandExecutor.ExecuteScalar(command, true);
                return version == null || version is DBNull ? (int?)null : Convert.ToInt32(version);
            }
        }

        /// <summary>
        /// Writes the version's script assembly of the language to the file (its folder is made).
        /// </summary>
        public void ExportWorkflowScript(int workflowId, int workflowVersion, ScriptLanguage language, string file)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetScriptAssemblyCommand(command, language == ScriptLanguage.VisualBasic);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "version", workflowVersion);
                byte[] assembly = CommandExecutor.ExecuteScalar(command, true) as byte[];
                if (assembly == null)
                {
                    throw WER.NewFileNotFoundException(file);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, assembly);
            }
        }
    }
}
