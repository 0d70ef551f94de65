/*
 * Describes one entry's place within a version group: the group is the backing object, and the
 * entry is kept beside it. Version looks up the entry's version in the group on every read.
 * IsLatestVersion compares that version with the group's highest version.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFVersionDataRA : LFVersionData
    {
        #region Fields

        #region Properties

        private EntryInfo entry;

        private VersionGroup Item
        {
            get { return (VersionGroup)this.BackingObject; }
        }

        #endregion Properties

        #endregion Fields

        internal LFVersionDataRA(EntryInfo entry, VersionGroup versionGroup, LFConnection connection)
            : base(versionGroup, connection)
        {
            this.entry = entry;
        }

        public override bool IsLatestVersion
        {
            get { return this.Item.MaxVersion == this.Version; }
        }

        public override int Version
        {
            get
            {
                string volumeName; //ignored
                // The volume name output is discarded; only the version number is returned.
                return Item.GetVersionFromEntryId(entry.Id, out volumeName);
            }
        }
    }
}
