/*
 * Gives migration operations two setup steps on a MigrationContext: registering activity type
 * mappings that are stored as external objects, and answering the context's requests for extra
 * object properties. Both act only on the context passed in, and the event handler stays attached
 * to that context.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Migration;
using Obnevio.Workflow.Runtime;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Operations.Workflow
{
    /// <summary>
    /// Base for migration operations.
    /// </summary>
    abstract class BaseMigrationOperation : WcfOperationBase
    {
        /// <summary>
        /// Sets up custom activity migration definitions
        /// </summary>
        /// <param name="migrationContext">The migration context</param>
        protected void SetupCustomActivityMigrationDefinitions(MigrationContext migrationContext)
        {
            // Each stored ActivityMigrationDefinition object is parsed from XML and registered as
            // an old-to-new type mapping, together with the migrator type that converts it.
            foreach (ExternalObjectData customMigratorEo in ServerApplication.GetOptions().GetAllExternalObjects(WorkflowExternalObjectType.ActivityMigrationDefinition, true))
            {
                var migratorData = new ActivityMigrationDefinitionData();
                migratorData.LoadXml(customMigratorEo.Value, "ActivityMigrationDefinition");
                migrationContext.AddMigrationData(migratorData.OldTypeName, migratorData.NewTypeName, migratorData.MigratorTypeName);
            }
        }

        /// <summary>
        /// Subscribe to events
        /// </summary>
        /// <param name="migrationContext">The migration context</param>
        protected void SubscriberToEvents(MigrationContext migrationContext)
        {
            // Calling this twice attaches the handler twice; the handler only assigns dictionary
            // entries, so the result is the same.
            migrationContext.AdditionalObjectPropertiesNeeded += HandleAdditionalObjectPropertiesNeeded;
        }


        /// <summary>
        /// Only TrusteeDirectory requests are answered: the provider whose Name equals ObjectName
        /// (an exact, case-sensitive match) has its additional properties copied as name to display
        /// value, overwriting existing keys. Other property types, or no matching provider, leave
        /// the properties untouched.
        /// </summary>
        private void HandleAdditionalObjectPropertiesNeeded(object sender, MigrationContext.AdditionalObjectPropertiesRequestArgs e)
        {
            if (e.PropertyType == "TrusteeDirectory")
            {
                DirectoryServicesSystem dss = ServerApplication.GetSystem<DirectoryServicesSystem>();
                foreach (WorkflowUserProvider provider in dss.GetAllProviders())
                {
                    if (provider.Name == e.ObjectName)
                    {
                        foreach (WorkflowUserProperty prop in provider.Properties.AdditionalProperties)
                        {
                            e.AdditionalProperties[prop.Name] = prop.Display;
                        }
                        // Stops at the first matching provider.
                        return;
                    }
                }
            }
        }
    }

}
