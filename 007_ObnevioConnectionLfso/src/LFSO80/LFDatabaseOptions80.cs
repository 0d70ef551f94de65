/*
 * Adapts a version-8 database-options object to the shared LFDatabaseOptions base. The base keeps
 * the wrapped object in BackingObject. Each call that changes which entry-write activities are
 * recorded throws a not-supported exception. The read side reports an empty set of activities.
 */
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFDatabaseOptions80 : LFDatabaseOptions
    {
        internal LFDatabaseOptions80(LFSO80Lib.ILFDatabaseOptions options, LFConnection connection)
            : base(options, connection)
        {
        }
        /// <summary>
        /// Casts BackingObject, which the base constructor stores, back to the version-8 interface.
        /// </summary>
        private LFSO80Lib.ILFDatabaseOptions Options
        {
            get
            {
                return (LFSO80Lib.ILFDatabaseOptions)BackingObject;
            }
        }

        /// <summary>
        /// Adding, clearing and removing entry-write activities all throw rather than return, so
        /// callers must expect an exception from any of these three methods.
        /// </summary>
        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            throw WER.NewNotSupportedException();
        }

        public override void ClearEntryWriteActivities()
        {
            throw WER.NewNotSupportedException();
        }

        public override void RemoveEntryWriteActivity(LFActivityType activity)
        {
            throw WER.NewNotSupportedException();
        }

        /// <summary>
        /// Linear search over GetAllEntryWriteActivities. With the empty list returned below, the
        /// loop body never runs and the result is false for any activity type.
        /// </summary>
        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            foreach (LFActivityType type in GetAllEntryWriteActivities())
            {
                if (type == activityType)
                {
                    return true;
                }                
            }
            return false;
        }

        public override System.Collections.Generic.IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            // A new empty list on every call, so no state is shared between callers.
            return new System.Collections.Generic.List<LFActivityType>();
        }
    }
}
