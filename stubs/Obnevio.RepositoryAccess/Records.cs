// Stands in for the records-management objects of the repository's .NET client library (namespace
// Obnevio.RepositoryAccess.Records) that the callers name: the repository's holds (freezes), kept per repository
// beside the server stand-in's store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess.Records
{
    /// <summary>A hold of the repository: its reason, when it is expected to end, and the entries it holds.</summary>
    public class FreezeInfo
    {
        internal readonly List<int> entries = new List<int>();
        internal FreezeInfo(int id, string reason, DateTime expectedEndDate) { Id = id; Reason = reason; ExpectedEndDate = expectedEndDate; }
        public int Id { get; }
        public string Reason { get; }
        public DateTime ExpectedEndDate { get; }
    }

    /// <summary>The holds of a repository, read one after the other.</summary>
    public class FreezeInfoReader : IEnumerable<FreezeInfo>, IDisposable
    {
        readonly List<FreezeInfo> holds;
        internal FreezeInfoReader(IEnumerable<FreezeInfo> holds) { this.holds = holds.ToList(); }
        public IEnumerator<FreezeInfo> GetEnumerator() => holds.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public static class Freeze
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<FreezeInfo>> stores = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<FreezeInfo>>();
        internal static List<FreezeInfo> Of(Session session) => stores.GetOrCreateValue(session.Repo);

        /// <summary>Every hold of the session's repository.</summary>
        public static FreezeInfoReader EnumAll(Session session)
        {
            List<FreezeInfo> store = Of(session);
            lock (store) return new FreezeInfoReader(store);
        }
    }
}
