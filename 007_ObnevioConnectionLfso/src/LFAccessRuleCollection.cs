/*
 * Abstract base for a wrapped collection of access rules, where each subclass supplies the
 * non-generic enumeration.
 */
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using System.Collections;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFAccessRuleCollection : LFObject
    {
        protected LFAccessRuleCollection(object backingObject, LFConnection conn) : base(backingObject, conn) { }
        public abstract IEnumerator GetEnumerator();
    }
}
