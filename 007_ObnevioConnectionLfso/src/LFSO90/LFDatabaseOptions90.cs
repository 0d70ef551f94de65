/*
 * Wraps an LFSO90Lib ILFDatabaseOptions object and manages its list of logged entry-write activity
 * types, converting between LFActivityType and the COM Activity_Type with Enum90 in both
 * directions.
 */
using System.Collections.Generic;

using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    #region LFDatabaseOptions90 Class

    internal class LFDatabaseOptions90 : LFDatabaseOptions
    {
        internal LFDatabaseOptions90(ILFDatabaseOptions options, LFConnection connection) : base(options, connection)
        {
        }

        #region LFSO Methods

        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            this.Options.AddEntryWriteActivity(Enum90.ToLFSO90(activityType));
        }

        public override void ClearEntryWriteActivities()
        {
            this.Options.ClearEntryWriteActivites();
        }

        public override void RemoveEntryWriteActivity(LFActivityType activity)
        {
            this.Options.RemoveEntryWriteActivity(Enum90.ToLFSO90(activity));
        }

        /// <summary>
        /// Fetches and converts the whole logged list on each call, then scans it linearly, so the
        /// answer reflects the COM options at call time.
        /// </summary>
        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            foreach (var activity in GetAllEntryWriteActivities())
            {
                if (activity == activityType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new list eagerly, so callers get a snapshot that later Add or Remove calls do
        /// not change.
        /// </summary>
        public override IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            List<LFActivityType> activities = new List<LFActivityType>();
            foreach (Activity_Type activity in this.Options.GetLoggedEntryWriteActivites())
            {
                activities.Add(Enum90.ParseActivityType(activity));
            }
            return activities;
        }

        #endregion

        /// <summary>
        /// Casts the base BackingObject on each access; every member above goes through it.
        /// </summary>
        private ILFDatabaseOptions Options
        {
            get
            {
                return (ILFDatabaseOptions)this.BackingObject;
            }
        }
    }

    #endregion
}
