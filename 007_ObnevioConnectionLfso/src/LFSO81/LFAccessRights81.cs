/*
 * Wraps an LFSO81 access rights collection, forwarding each call to the COM object. Each access
 * control entry the object returns is wrapped in a new LFAccessControlEntry81 tied to the same
 * connection. Entries are added or looked up by trustee name and scope, read by index or
 * enumeration, and removed by passing a wrapper whose BackingObject is unwrapped. ApplyRecursively
 * and InheritsRights are forwarded properties, and Update calls the COM object's own Update.
 */
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.LFSO81
{
    using LFSO81 = LFSO81Lib;

    internal sealed class LFAccessRights81 : LFAccessRights
    {
        public LFAccessRights81(LFSO81.ILFAccessRights rights, LFConnection conn) : base(rights, conn) { }

        private LFSO81.ILFAccessRights LFSO
        {
            get { return (LFSO81.ILFAccessRights)BackingObject; }
        }
        public override bool ApplyRecursively
        {
            set { LFSO.ApplyRecursively = value; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override bool InheritsRights
        {
            get
            {
                return LFSO.InheritsRights;
            }
            set { LFSO.InheritsRights = value; }
        }

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            var x = LFSO.AddAccessControlEntryByName(trustee, scope.ToLFSO81());
            // A new wrapper is created on every call, so two calls for the same entry give
            // distinct wrapper objects.
            return new LFAccessControlEntry81((LFSO81.ILFAccessControlEntry)x, this.Connection);
        }

        public override LFAccessControlEntry GetItem(int index)
        {
            return new LFAccessControlEntry81(LFSO[index], this.Connection);
        }

        public override System.Collections.Generic.IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            // Each element the COM enumerator yields is cast to the entry interface and wrapped
            // lazily as the caller iterates.
            foreach (LFSO81.ILFAccessControlEntry x in LFSO)
            {
                yield return new LFAccessControlEntry81(x, this.Connection);
            }
            yield break;
        }

        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            // Casts the entry's BackingObject to the LFSO81 class type. An entry backed by
            // anything else makes the cast throw InvalidCastException.
            LFSO.RemoveAccessControlEntry((LFSO81.LFAccessControlEntry)ace.BackingObject);
        }

        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            // Accepts either a wrapper or a raw LFSO81 object: an LFObject is replaced by its
            // BackingObject before the cast, and null passes the cast unchanged. Any other object
            // throws InvalidCastException.
            if (obj is LFObject) obj = ((LFObject)obj).BackingObject;
            var x = LFSO.RetrieveAccessControlEntryByName(trustee, scope.ToLFSO81(), (LFSO81.ILFObject)obj);
            return new LFAccessControlEntry81((LFSO81.ILFAccessControlEntry)x, this.Connection);
        }
        public override void Update()
        {
            LFSO.Update();
        }
    }
}
