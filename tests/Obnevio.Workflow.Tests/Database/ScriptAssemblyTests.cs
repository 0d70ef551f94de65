/*
 * Test that writes two compiled C# script assemblies for one workflow id straight into
 * workflow_code, records an instance at version 2 in search_instance, and asks
 * ScriptingServicesSystem for the instance's assembly at version 1. The file it exports to the
 * script cache is expected to be version 2's bytes. The directory named after the workflow id is
 * deleted afterwards.
 */
using System;
using System.IO;
using Npgsql;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Scripting;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // A script runs from its workflow version's compiled script assembly, exported from the workflow database to the script cache;
    // an instance started under a later version than asked for runs that version's script.
    public class ScriptAssemblyTests
    {
        [Fact]
        public void InstanceRunsTheScriptOfItsLaterVersion()
        {
            // Ticks modulo 1000000 plus 1000000 give an id from 1000000 to 1999999, one that
            // changes from run to run.
            int workflowId = (int)(DateTime.UtcNow.Ticks % 1000000) + 1000000;
            Guid instance = Guid.NewGuid();
            using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
            {
                connection.Open();
                // Version 1 stores the bytes {1} and version 2 stores {2, 2}, so the exported
                // file's contents show which version was chosen.
                Execute(connection, "insert into workflow_code (workflow_id, version, cs_script_assembly, last_update) values (@id, 1, @v1, now()), (@id, 2, @v2, now())",
                    workflowId, instance);
                Execute(connection, "insert into search_instance (instance_id, workflow_id, version) values (@instance, @id, 2)", workflowId, instance);
            }
            try
            {
                ScriptAssemblyFile file = new ScriptingServicesSystem().GetWorkflowInstanceScriptAssembly(workflowId, instance, ScriptLanguage.CSharp, 1);

                Assert.Equal(2, file.Version);
                Assert.Equal(new byte[] { 2, 2 }, File.ReadAllBytes(file.Location.FullName));
                // For an unknown instance and Visual Basic, the call is expected to throw
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => new ScriptingServicesSystem().GetWorkflowInstanceScriptAssembly(workflowId, Guid.NewGuid(), ScriptLanguage.VisualBasic, 1));
            }
            finally
            {
                // The directory is named after the workflow id and relative to the current
                // directory; it is removed even when an assertion fails.
                if (Directory.Exists(workflowId.ToString()))
                    Directory.Delete(workflowId.ToString(), true);
            }
        }

        /// <summary>
        /// Every statement gets all four parameters, whichever of them its SQL names.
        /// </summary>
        private static void Execute(NpgsqlConnection connection, string sql, int workflowId, Guid instance)
        {
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("id", workflowId);
                command.Parameters.AddWithValue("instance", instance);
                command.Parameters.AddWithValue("v1", new byte[] { 1 });
                command.Parameters.AddWithValue("v2", new byte[] { 2, 2 });
                command.ExecuteNonQuery();
            }
        }
    }
}
