/*
 * Adapts RA RepositoryOptions to the LFDatabaseOptions API for the set of entry-write activity
 * types that are logged. Each change is translated with EnumRA.ParseActivityType and passed to the
 * RA options.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDatabaseOptionsRA : LFDatabaseOptions
    {
        internal LFDatabaseOptionsRA(RepositoryOptions options, LFConnection connection) : base(options, connection)
        {
        }

        private RepositoryOptions Options
        {
            get { return (RepositoryOptions) BackingObject; }
        }

        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            Options.AddLoggedEntryWriteActivity(EnumRA.ParseActivityType(activityType));
        }

        public override void ClearEntryWriteActivities()
        {
            Options.ResetLoggedEntryWriteActivities();
        }

        public override void RemoveEntryWriteActivity(LFActivityType activity)
        {
            Options.RemoveLoggedEntryWriteActivity(EnumRA.ParseActivityType(activity));
        }

        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            // A linear scan over a list rebuilt on each call, so every check reads the RA options
            // again.
            foreach (var e in GetAllEntryWriteActivities())
            {
                if (e == activityType)
                {
                    return true;
                }
            }

            return false;
        }

        public override IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            // Returns a new list of translated types on each call, so changing it does not affect
            // the options.
            List<LFActivityType> enabledData = new List<LFActivityType>();
            foreach (ActivityType type in Options.LoggedEntryWriteActivities)
            {
                enabledData.Add(EnumRA.ParseActivityType(type));
            }

            return enabledData;
        }
    }
}
