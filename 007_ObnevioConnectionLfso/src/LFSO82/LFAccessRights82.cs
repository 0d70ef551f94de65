/*
 * Wraps an LFSO82Lib access-rights object behind the LFAccessRights base type. Each member
 * forwards to the backing object, which the private LFSO property casts from BackingObject. Each
 * access control entry that comes back is wrapped in an LFAccessControlEntry82 that carries this
 * wrapper's connection. Scope values are converted with ToLFSO82 before they cross to the library,
 * and wrappers passed in are unwrapped to their BackingObject.
 */
using System.Collections.Generic;
using LFSO = LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFAccessRights82 : LFAccessRights
    {
        public LFAccessRights82(LFSO82Lib.ILFAccessRights rights, LFConnection conn)
            : base(rights, conn)
        {

        }

        private LFSO82Lib.ILFAccessRights LFSO
        {
            get { return (LFSO82Lib.ILFAccessRights)this.BackingObject; }
        }

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            object ace = LFSO.AddAccessControlEntryByName(trustee, scope.ToLFSO82());
            return new LFAccessControlEntry82((LFSO.ILFAccessControlEntry)ace, this.Connection);
        }

        public override bool ApplyRecursively
        {
            set { LFSO.ApplyRecursively = value; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override LFAccessControlEntry GetItem(int index)
        {
            // The index goes to the library indexer unchanged; no bounds check happens here, and
            // each call builds a new wrapper.
            return new LFAccessControlEntry82(LFSO[index], this.Connection);
        }

        public override bool InheritsRights
        {
            get { return LFSO.InheritsRights; }
            set { LFSO.InheritsRights = value; }
        }

        public override IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            // Because this uses yield, the library collection is only walked as the caller
            // iterates, and every pass creates fresh wrapper objects.
            foreach (LFSO.ILFAccessControlEntry entry in LFSO)
            {
                yield return new LFAccessControlEntry82(entry, this.Connection);
            }
        }

        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            // The entry passed in must hold a backing object of the library's LFAccessControlEntry
            // class, or the cast throws.
            LFSO.RemoveAccessControlEntry((LFSO.LFAccessControlEntry)ace.BackingObject);
        }

        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            // Wrapped objects are unwrapped to their library object. Anything else is passed
            // through as is, so it must already be an ILFObject or null, or the cast below throws
            // InvalidCastException.
            if (obj is LFObject)
            {
                obj = ((LFObject)obj).BackingObject;
            }

            object ace = LFSO.RetrieveAccessControlEntryByName(trustee, scope.ToLFSO82(), (LFSO82Lib.ILFObject)obj);
            return new LFAccessControlEntry82((LFSO.ILFAccessControlEntry)ace, this.Connection);
        }

        public override void Update()
        {
            LFSO.Update();
        }
    }
}
