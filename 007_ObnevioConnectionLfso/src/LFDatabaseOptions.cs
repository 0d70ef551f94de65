/*
 * Abstract contract for a database's entry-write activity settings: callers add, remove, clear,
 * list and test the LFActivityType values it holds. LFDatabase80.Options builds a version-specific
 * subclass, LFDatabaseOptions80, around the backing database options object.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFDatabaseOptions : LFObject
    {
        #region Constructor

        protected LFDatabaseOptions(object backingObject, LFConnection connection)
            : base(backingObject, connection) 
        {
        }

        #endregion

        #region Public Members

        public abstract void AddEntryWriteActivity(LFActivityType activityType);

        public abstract void ClearEntryWriteActivities();

        public abstract void RemoveEntryWriteActivity(LFActivityType activity);

        public abstract IEnumerable<LFActivityType> GetAllEntryWriteActivities();

        public abstract bool IsEntryWriteActivityEnabled(LFActivityType activityType);

        #endregion
    }
}
