/*
 * Describes one version of an entry inside a version group. The version number is looked up from
 * the entry's id each time it is requested, and is then compared with the group's highest version.
 */
using System;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    class LFVersionDataRA : LFVersionData
    {
        Obnevio.RepositoryAccess.EntryInfo entry;

        internal LFVersionDataRA(Obnevio.RepositoryAccess.EntryInfo entry, Obnevio.RepositoryAccess.VersionGroup versionGroup, LFConnection connection)
            : base(versionGroup, connection)
        {
            this.entry = entry;
        }

        public override bool IsLatestVersion
        {
            get
            {
                // Each access recomputes Version, which calls GetVersionFromEntryId again.
                return Item.MaxVersion == Version;
            }
        }

        public override int Version
        {
            get
            {
                string versionLabel;
                // The version label that comes back as an out value is discarded; only the number
                // is returned.
                return Item.GetVersionFromEntryId(entry.Id, out versionLabel);
            }
        }

        Obnevio.RepositoryAccess.VersionGroup Item
        {
            get
            {
                return (Obnevio.RepositoryAccess.VersionGroup)this.BackingObject;
            }
        }
    }
}
