/*
 * Wraps the access rights list of an LFSO90 COM object and hands out each COM entry as a new
 * LFAccessControlEntry90 bound to the same connection. Entries are added, looked up or removed by
 * forwarding to the COM list, converting scopes through Enum90 and unwrapping arguments to their
 * backing COM objects. Nothing is cached: Count, indexing and enumeration all go to the COM list
 * each time.
 */
using System;
using System.Collections.Generic;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFAccessRights90 : LFAccessRights
    {
        public LFAccessRights90(ILFAccessRights rights, LFConnection conn)
            : base(rights, conn)
        { }

        #region ILFAccessRights Members

        /// <summary>
        /// Write-only: only a setter is defined, so the flag can be passed to the COM object but
        /// not read back through this wrapper.
        /// </summary>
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
            set
            {
                LFSO.InheritsRights = value;
            }
        }

        private ILFAccessRights LFSO
        {
            get { return (ILFAccessRights)BackingObject; }
        }

        public override LFAccessControlEntry AddAccessControlEntryByName(string trustee, LFEntryAceScope scope)
        {
            Object comObject = LFSO.AddAccessControlEntryByName(trustee, Enum90.ToLFSO90(scope));
            return new LFAccessControlEntry90((ILFAccessControlEntry)comObject, Connection);
        }

        public override LFAccessControlEntry GetItem(int index)
        {
            return new LFAccessControlEntry90(LFSO[index], Connection);
        }

        /// <summary>
        /// Enumeration is lazy and builds a fresh wrapper per entry, so two passes give different
        /// wrapper objects over the same COM entries.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<LFAccessControlEntry> GetEnumerator()
        {
            foreach (ILFAccessControlEntry ace in LFSO)
            {
                yield return new LFAccessControlEntry90(ace, Connection);
            }
        }

        public override void RemoveAccessControlEntry(LFAccessControlEntry ace)
        {
            // The argument's BackingObject must be the COM entry type; any other backing object
            // fails the cast with InvalidCastException.
            LFSO.RemoveAccessControlEntry((LFSO90Lib.LFAccessControlEntry)ace.BackingObject);
        }

        public override LFAccessControlEntry RetrieveAccessControlEntryByName(string trustee, LFEntryAceScope scope, object obj)
        {
            // LFSO90 has no silly overloading of this method, so we need to flatten LFObject for ourselves
            if (obj is LFObject)
            {
                obj = ((LFObject)obj).BackingObject;
            }
            Object comObject = LFSO.RetrieveAccessControlEntryByName(trustee, Enum90.ToLFSO90(scope), (ILFObject)obj);
            return new LFAccessControlEntry90((ILFAccessControlEntry)comObject, Connection);
        }


        public override void Update()
        {
            LFSO.Update();
        }

        #endregion
    }
}
