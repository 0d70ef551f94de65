// Stands in for the workflow migration framework (Obnevio.Workflow.Migration): no older workflow
// format is known here, so a migration reads the workflow file format this product writes (an
// element per activity, named after its proxy type, with SafeName/DisplayName attributes), applies
// the custom activity migration definitions to the activity types, reports each activity, and
// writes the file back. Files of the old .wfi format are refused.
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Migration.Activities;

namespace Obnevio.Workflow.Migration
{
    /// <summary>What one migration run knows and tells: the type mappings, the workflow's name and its events.</summary>
    public class MigrationContext
    {
        private readonly Dictionary<string, KeyValuePair<string, string>> migrations = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.Ordinal);

        public event EventHandler<EventArgs<string>> ReadingActivity;
        public event EventHandler<EventArgs<ActivityMigrationReport>> FinishedReadingActivity;
        public event EventHandler<EventArgs<string>> WritingActivity;
        public event EventHandler<EventArgs<string>> MessageRecorded;
        public event EventHandler<EventArgs<Exception>> ErrorRecorded;
        public event EventHandler<EventArgs<Exception>> WarningRecorded;
        public event EventHandler<AdditionalObjectPropertiesRequestArgs> AdditionalObjectPropertiesNeeded;

        public string WorkflowName { get; set; }

        /// <summary>Activities of type <paramref name="oldTypeName"/> become <paramref name="newTypeName"/> (migrated by <paramref name="migratorTypeName"/>).</summary>
        public void AddMigrationData(string oldTypeName, string newTypeName, string migratorTypeName)
        {
            this.migrations[oldTypeName] = new KeyValuePair<string, string>(newTypeName, migratorTypeName);
        }

        public bool TryGetMigration(string oldTypeName, out string newTypeName)
        {
            KeyValuePair<string, string> migration;
            bool found = this.migrations.TryGetValue(oldTypeName, out migration);
            newTypeName = migration.Key;
            return found;
        }

        /// <summary>Asks the host for the additional properties of a named object (e.g. a trustee directory).</summary>
        public IDictionary<string, string> RequestAdditionalProperties(string propertyType, string objectName)
        {
            AdditionalObjectPropertiesRequestArgs args = new AdditionalObjectPropertiesRequestArgs(propertyType, objectName);
            AdditionalObjectPropertiesNeeded?.Invoke(this, args);
            return args.AdditionalProperties;
        }

        internal void OnReadingActivity(string name) => ReadingActivity?.Invoke(this, new EventArgs<string>(name));
        internal void OnFinishedReadingActivity(ActivityMigrationReport report) => FinishedReadingActivity?.Invoke(this, new EventArgs<ActivityMigrationReport>(report));
        internal void OnWritingActivity(string name) => WritingActivity?.Invoke(this, new EventArgs<string>(name));
        internal void RecordMessage(string message) => MessageRecorded?.Invoke(this, new EventArgs<string>(message));
        internal void RecordError(Exception error) => ErrorRecorded?.Invoke(this, new EventArgs<Exception>(error));
        internal void RecordWarning(Exception warning) => WarningRecorded?.Invoke(this, new EventArgs<Exception>(warning));

        public class AdditionalObjectPropertiesRequestArgs : System.EventArgs
        {
            public AdditionalObjectPropertiesRequestArgs(string propertyType, string objectName)
            {
                PropertyType = propertyType;
                ObjectName = objectName;
            }

            public string PropertyType { get; private set; }
            public string ObjectName { get; private set; }
            public Dictionary<string, string> AdditionalProperties { get; } = new Dictionary<string, string>();
        }
    }
}

namespace Obnevio.Workflow.Migration.Activities
{
    [Flags]
    public enum ActivityMigrationFlags
    {
        None = 0,
        UnknownActivity = 1,
        CustomActivityMigration = 2,
        DefaultMigrator = 4,
        ScriptActivity = 8,
        ObsoleteProperty = 16,
        // The names the .wfx migration gives the same findings.
        UpdatedActivity = CustomActivityMigration,
        ActivityWithUnknownAssembly = DefaultMigrator,
        ObsoletePropertiesFound = ObsoleteProperty,
    }

    /// <summary>What reading one activity found: its name and type, the type it became, and its obsolete properties.</summary>
    public class ActivityMigrationReport
    {
        public string ActivityName { get; set; }
        public string OriginalTypeName { get; set; }
        public string NewTypeName { get; set; }
        public ActivityMigrationFlags Flags { get; set; }
        /// <summary>Obsolete property name and its value.</summary>
        public Dictionary<string, string> ObsoleteProperties { get; } = new Dictionary<string, string>();
    }
}
