/*
 * Adapts the LFSO82 database options object so that callers can add, remove, clear and query the
 * logged entry-write activity types using the connection's own LFActivityType values. Values are
 * converted with ToLFSO82 on the way in and with Enum82.ParseActivityType on the way out.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFDatabaseOptions82 : LFDatabaseOptions
    {
        internal LFDatabaseOptions82(LFSO82Lib.ILFDatabaseOptions options, LFConnection connection) : base(options, connection) { }

        private LFSO82Lib.ILFDatabaseOptions Options
        {
            get { return (LFSO82Lib.ILFDatabaseOptions)BackingObject; }
        }

        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            Options.AddEntryWriteActivity(activityType.ToLFSO82());
        }

        public override void ClearEntryWriteActivities()
        {
            Options.ClearEntryWriteActivites();
        }

        public override void RemoveEntryWriteActivity(LFActivityType activity)
        {
            Options.RemoveEntryWriteActivity(activity.ToLFSO82());
        }

        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            // Scans a freshly built list linearly, so each call makes one COM fetch of the logged
            // activities and returns false when none are logged.
            foreach (var v in GetAllEntryWriteActivities())
            {
                if (v == activityType)
                {
                    return true;
                }
            }
            return false;
        }

        public override IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            List<LFActivityType> ret = new List<LFActivityType>();
            // Copies the COM collection into a List, so callers enumerate the copy and not the COM
            // object.
            foreach (LFSO82Lib.Activity_Type v in Options.GetLoggedEntryWriteActivites())
            {
                ret.Add(Obnevio.Connection.Lfso.LFSO82.Enum82.ParseActivityType(v));
            }
            return ret;
        }
    }
}
