/*
 * Wraps a library access rule collection so that enumeration yields LFEntryAccessRuleRA wrappers
 * instead of raw rules.
 */
using Obnevio.RepositoryAccess;
using System.Collections;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFAccessRuleCollectionRA : LFAccessRuleCollection
    {
        internal LFAccessRuleCollectionRA(AccessRuleCollection collection, LFConnection connection) : base(collection, connection) { }

        protected AccessRuleCollection Info => (AccessRuleCollection)BackingObject;

        /// <summary>
        /// Builds the whole list before returning its enumerator, so the backing collection is read
        /// completely on each call. A rule with an account reference gets a wrapped
        /// LFAccountReferenceRA; any other rule gets its raw identity reference.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            List<LFEntryAccessRule> list = new List<LFEntryAccessRule>();
            foreach (EntryAccessRule obj in Info)
            {
                if (obj.AccountReference != null)
                {
                    LFEntryAccessRule item = new LFEntryAccessRuleRA(obj, new LFAccountReferenceRA(obj.AccountReference, Connection), Connection);
                    list.Add(item);
                    continue;
                }
                LFEntryAccessRule item2 = new LFEntryAccessRuleRA(obj, obj.IdentityReference, Connection);
                list.Add(item2);
            }

            return list.GetEnumerator();
        }
    }
}
