/*
 * Declares an abstract store of business processes and their entities, with lookups by id, name,
 * source, parent and entry, plus deletion and factory methods that subclasses implement. The one
 * concrete method, GetLiveProcessesByName, builds on the abstract GetProcessesByName by filtering
 * out removed processes.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFBusinessProcessDatabase : LFObject
    {
        public abstract LFCollection<LFBusinessProcess> GetAllProcesses();
        public abstract LFBusinessProcess LookupProcessByID(int id);
        public abstract LFCollection<LFBusinessProcess> GetProcessesByName(string name);
        /// <summary>
        /// Copies into a new list only those processes from GetProcessesByName whose IsRemoved is
        /// false. For example, three matches with one removed yield two. The returned list is
        /// separate from the subclass collection, so adding to it leaves that collection unchanged.
        /// </summary>
        public virtual IEnumerable<LFBusinessProcess> GetLiveProcessesByName(string name)
        {
            List<LFBusinessProcess> result = new List<LFBusinessProcess>();
            LFCollection<LFBusinessProcess> processes = this.GetProcessesByName(name);
            foreach (LFBusinessProcess p in processes)
            {
                if (!p.IsRemoved)
                {
                    result.Add(p);
                }
            }

            return result;
        }
        public abstract LFBusinessProcessEntity LookupEntityByID(long id);
        public abstract LFCollection<LFBusinessProcessEntity> GetEntitiesBySource(string sourceId);
        public abstract LFCollection<LFBusinessProcessEntity> GetEntitiesByParentID(long parentId);
        public abstract LFCollection<LFBusinessProcessEntity> GetEntitiesByEntryID(int entryId);

        public abstract void DeleteProcessByID(int id);
        public abstract void DeleteEntityById(long id, int flags);
        public abstract int DeleteEntitiesByEntryId(int id);
        public abstract LFBusinessProcessEntity CreateBusinessProcessEntity();
        public abstract LFBusinessProcess CreateBusinessProcess();

        internal LFBusinessProcessDatabase(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        { }
    }
}
