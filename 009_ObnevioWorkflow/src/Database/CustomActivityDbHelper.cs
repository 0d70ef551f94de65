/*
 * Reads every registered custom activity assembly as a name and path pair over its own connection,
 * loading all rows before the connection closes. The second method reduces that list to the paths
 * alone, in the same row order.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The custom activity assemblies registered with the server (custom_activity): the server loads
    /// them at start and the compiler references them.
    /// </summary>
    public class CustomActivityDbHelper : DbHelper
    {
        public CustomActivityReferenceInformation[] GetAllCustomActivityAssemblies()
        {
            var assemblies = new List<CustomActivityReferenceInformation>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetCustomActivityAssembliesCommand(command);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    while (reader.Read())
                    {
                        // The command built by CommandBuilder must return the assembly name at
                        // column 0 and the path at column 1, because they are read by position
                        // with reader.GetString rather than through CommandReader.
                        assemblies.Add(new CustomActivityReferenceInformation { AssemblyName = reader.GetString(0), AssemblyPath = reader.GetString(1) });
                    }
                }
            }
            return assemblies.ToArray();
        }

        public List<string> GetAllCustomActivityAssemblyLocations()
        {
            // Each call runs the query again, because nothing is cached between calls.
            return GetAllCustomActivityAssemblies().Select(assembly => assembly.AssemblyPath).ToList();
        }
    }
}
