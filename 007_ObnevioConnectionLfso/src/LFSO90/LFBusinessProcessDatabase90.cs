/*
 * Wraps the LFSO90 business process store of a repository, looking up, listing and deleting
 * processes and their entities. Single lookups are wrapped in LFBusinessProcess90 or
 * LFBusinessProcessEntity90 and lists in LFCollection90, all bound to this wrapper's connection;
 * deletes are forwarded with their ids unchanged.
 */
using LFSO90Lib;


namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFBusinessProcessDatabase90 : LFBusinessProcessDatabase
    {
        internal LFBusinessProcessDatabase90(ILFBusinessProcessDatabase database, LFConnection connection)
            : base(database, connection)
        { }

        #region ILFBusinessProcessDatabase Members

        private ILFBusinessProcessDatabase LFSO
        {
            get { return (ILFBusinessProcessDatabase)BackingObject; }
        }

        public override LFCollection<LFBusinessProcess> GetAllProcesses()
        {
            // Passing Connection here ties the collection wrapper to the same connection as the
            // single lookups below.
            return new LFCollection90<LFBusinessProcess>(LFSO.GetAllProcesses(), Connection);
        }

        public override LFBusinessProcess LookupProcessByID(int id)
        {
            // The COM result is wrapped as is, with no check here on what the lookup returned.
            return new LFBusinessProcess90(LFSO.LookupProcessByID(id), Connection);
        }

        public override LFCollection<LFBusinessProcess> GetProcessesByName(string name)
        {
            return new LFCollection90<LFBusinessProcess>(LFSO.GetProcessesByName(name), Connection);
        }

        public override LFBusinessProcessEntity LookupEntityByID(long id)
        {
            return new LFBusinessProcessEntity90(LFSO.LookupEntityByID(id), Connection);
        }

        public override LFCollection<LFBusinessProcessEntity> GetEntitiesBySource(string sourceId)
        {
            return new LFCollection90<LFBusinessProcessEntity>(LFSO.GetEntitiesBySource(sourceId), Connection);
        }

        public override LFCollection<LFBusinessProcessEntity> GetEntitiesByParentID(long parentId)
        {
            return new LFCollection90<LFBusinessProcessEntity>(LFSO.GetEntitiesByParentID(parentId), Connection);
        }

        public override LFCollection<LFBusinessProcessEntity> GetEntitiesByEntryID(int entryId)
        {
            return new LFCollection90<LFBusinessProcessEntity>(LFSO.GetEntitiesByEntryID(entryId), Connection);
        }

        public override void DeleteProcessByID(int id)
        {
            LFSO.DeleteProcessByID(id);
        }

        public override void DeleteEntityById(long id, int flags)
        {
            // flags goes to the COM DeleteEntityByID untouched; its meaning is set by the COM
            // library.
            LFSO.DeleteEntityByID(id, flags);
        }

        public override int DeleteEntitiesByEntryId(int id)
        {
            return LFSO.DeleteEntitiesByEntryID(id);
        }

        public override LFBusinessProcessEntity CreateBusinessProcessEntity()
        {
            // Unlike the lookups, these two create new COM objects locally with no call to the
            // database; LFBusinessProcess90.Create is the member that later hands a new process
            // the connection's COM object.
            return new LFBusinessProcessEntity90(new LFBusinessProcessEntityClass(), Connection);
        }

        public override LFBusinessProcess CreateBusinessProcess()
        {
            return new LFBusinessProcess90(new LFBusinessProcessClass(), Connection);
        }
        #endregion
    }
}
