/*
 * Exposes the access control list of an LFSO83Lib object through the shared LFAccessRights type.
 * Entries handed out by index, by enumeration, by trustee lookup or by adding are each wrapped in
 * a new LFAccessControlEntry83 that shares this list's connection. Wrappers passed back in are
 * unwrapped to their backing COM objects before the library call.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO83
{ 
    internal sealed class LFAccessRights83 : LFAccessRights
    {
        public LFAccessRights83(LFSO83Lib.ILFAccessRights rights, LFConnection conn) : base(rights, conn) { }
        public override bool ApplyRecursively { set { LFSO.ApplyRecursively = value; } }
        public override int Count { get { return LFSO.Count; } }
        public override bool InheritsRights { get { return LFSO.InheritsRights; } set { LFSO.InheritsRights = value; } }

        private LFSO83Lib.ILFAccessRights LFSO
        {
            get { return (LFSO83Lib.ILFAccessRights)BackingObject; }
        }

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            object ace = LFSO.AddAccessControlEntryByName(trustee, Enum83.ToLFSO83(scope));
            return new LFAccessControlEntry83((LFSO83Lib.ILFAccessControlEntry)ace, Connection);
        }

        public override LFAccessControlEntry GetItem(int index)
        {
            return new LFAccessControlEntry83(LFSO[index], Connection);
        }

        public override IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            // Every enumeration builds fresh wrappers, so two passes over the list never yield the
            // same wrapper instances.
            foreach (LFSO83Lib.ILFAccessControlEntry ace in LFSO)
            {
                yield return new LFAccessControlEntry83(ace, this.Connection);
            }
        }

        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            // The entry's backing object must be the library's LFAccessControlEntry coclass; any
            // other backing object makes the cast throw InvalidCastException.
            LFSO.RemoveAccessControlEntry((LFSO83Lib.LFAccessControlEntry)ace.BackingObject);
        }

        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            // An LFObject wrapper is swapped for its backing object; any other value, null
            // included, goes on as it is and must be castable to ILFObject.
            if (obj is LFObject)
            {
                obj = ((LFObject)obj).BackingObject;
            }
            object ace = LFSO.RetrieveAccessControlEntryByName(trustee, Enum83.ToLFSO83(scope), (LFSO83Lib.ILFObject)obj);
            return new LFAccessControlEntry83((LFSO83Lib.ILFAccessControlEntry)ace, Connection);
        }

        public override void Update()
        {
            LFSO.Update();
        }
    }
}
