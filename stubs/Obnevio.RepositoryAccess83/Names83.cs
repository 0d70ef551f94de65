// Stands in for the names of Obnevio.RepositoryAccess83: version 8.3 ships its classes in a namespace of its own,
// Obnevio.RepositoryAccess83 (007's ReflectedClass names them so). The types that 007 reaches by reflection stand
// here over the shared source's.
using System;

namespace Obnevio.RepositoryAccess83
{
    public class Session : Obnevio.RepositoryAccess.Session { }

    public class RepositoryRegistration : Obnevio.RepositoryAccess.RepositoryRegistration
    {
        public RepositoryRegistration(string serverName, string repositoryName) : base(serverName, repositoryName) { }
    }

    public static class Entry
    {
        public static Obnevio.RepositoryAccess.EntryInfo GetEntryInfo(int id, Session session) => Obnevio.RepositoryAccess.Entry.GetEntryInfo(id, session);
        public static Obnevio.RepositoryAccess.EntryInfo GetEntryInfo(Guid uuid, Session session) => Obnevio.RepositoryAccess.Entry.GetEntryInfo(uuid, session);
        public static Obnevio.RepositoryAccess.EntryInfo GetEntryInfo(string path, Session session) => Obnevio.RepositoryAccess.Entry.GetEntryInfo(path, session);
    }
}
