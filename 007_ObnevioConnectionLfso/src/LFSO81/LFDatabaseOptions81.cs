/*
 * Database options for the 8.1 library, where entry write activities cannot be configured.
 * Changing them throws, and the list of enabled activities is always empty.
 */
using Obnevio.Workflow;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFDatabaseOptions81 : LFDatabaseOptions
    {
        internal LFDatabaseOptions81(LFSO81Lib.ILFDatabaseOptions options, LFConnection connection)
            : base(options, connection)
        { }

        private LFSO81Lib.ILFDatabaseOptions Options =>
            (LFSO81Lib.ILFDatabaseOptions)this.BackingObject;

        public override void AddEntryWriteActivity(LFActivityType activityType)
        {
            // WER.NewNotSupportedException builds the exception thrown here, and clearing or
            // removing activities throws the same way.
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
        /// Scans GetAllEntryWriteActivities for a match. Since that list is always empty here, the
        /// result is always false.
        /// </summary>
        public override bool IsEntryWriteActivityEnabled(LFActivityType activityType)
        {
            foreach (LFActivityType eventType in GetAllEntryWriteActivities())
            {
                if (eventType == activityType)
                {
                    return true;
                }
            }

            return false;
        }

        public override IEnumerable<LFActivityType> GetAllEntryWriteActivities()
        {
            // A new empty list is returned on every call.
            return new List<LFActivityType>();
        }
    }
}
