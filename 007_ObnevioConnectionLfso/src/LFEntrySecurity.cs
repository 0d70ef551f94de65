/*
 * Abstract access-rule store for an entry that wraps a backing object and a connection through
 * LFObject. Callers can read all rules or only the explicit or inherited ones. They add, set,
 * reset or remove rules one LFEntryAccessRule at a time, and two overloads set rule protection.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFEntrySecurity : LFObject
    {
        public abstract LFAccessRuleCollection GetAccessRules();

        public abstract LFAccessRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited);

        public abstract void RemoveAccessRule(LFEntryAccessRule rule);

        public abstract void RemoveAccessRuleAll(LFEntryAccessRule rule);

        public abstract void RemoveAccessRuleSpecific(LFEntryAccessRule rule);

        public abstract void ResetAccessRule(LFEntryAccessRule rule);

        public abstract void SetAccessRule(LFEntryAccessRule rule);

        public abstract void SetAccessRuleProtection(bool isProtected, bool preserveInheritance);

        /// <summary>
        /// Takes only preserveInheritance; how isProtected is chosen is left to subclasses.
        /// </summary>
        public abstract void SetAccessRuleProtection(bool preserveInheritance);

        public abstract void AddAccessRule(LFEntryAccessRule rule);

        protected LFEntrySecurity(object backingObject, LFConnection connection) : base(backingObject, connection)
        { }
    }
}
