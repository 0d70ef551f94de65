/*
 * Wraps an LFSO80Lib access-rights list of access control entries and hands out
 * LFAccessControlEntry80 wrappers for its entries. Entries that are added, retrieved, indexed or
 * enumerated each come back as a new wrapper around the backing entry. Two reads of the same index
 * therefore give different wrapper objects. Removal and lookup pass raw backing objects to the
 * library, and Update is forwarded to the backing list.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
	using System.Collections.Generic;
	internal sealed class LFAccessRights80 : LFAccessRights
	{
		public LFAccessRights80( LFSO80Lib.ILFAccessRights rights, LFConnection conn ) : base( rights, conn ) { }

		private LFSO80Lib.ILFAccessRights LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFAccessRights ) this.BackingObject;
			}
		}

		public override bool ApplyRecursively
		{
			set
			{
				LFSO.ApplyRecursively = value;
			}
		}

		public override int Count
		{
			get
			{
				return LFSO.Count;
			}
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

		public override LFAccessControlEntry AddAccessControlEntryByName( string trustee, LFEntryAceScope scope )
		{
			var backingAce = this.LFSO.AddAccessControlEntryByName( trustee, LFEntryAceScopeExtensions.ToLFSO80( scope ) );
			return new LFAccessControlEntry80( ( LFSO80Lib.ILFAccessControlEntry ) backingAce, this.Connection );
		}

		public override LFAccessControlEntry GetItem( int index )
		{
			return new LFAccessControlEntry80( ( LFSO80Lib.ILFAccessControlEntry ) this.LFSO[index], this.Connection );
		}

		public override System.Collections.Generic.IEnumerator<LFAccessControlEntry> GetEnumerator()
		{
			foreach ( LFSO80Lib.ILFAccessControlEntry lfac in this.LFSO )
			{
				yield return new LFAccessControlEntry80( lfac, this.Connection );
			}
		}

		public override void RemoveAccessControlEntry( LFAccessControlEntry ace )
		{
			// Passes the wrapper's BackingObject, so the entry given must wrap a library object,
			// for example one returned by GetItem or the enumerator.
			this.LFSO.RemoveAccessControlEntry( ace.BackingObject );
		}

		public override LFAccessControlEntry RetrieveAccessControlEntryByName( string trustee, LFEntryAceScope scope, object obj )
		{
			// An LFObject wrapper is unwrapped to its backing object before the call. Any other
			// value, null included, is passed through as given.
			if ( obj is LFObject )
				obj = ( ( LFObject ) obj ).BackingObject;
			var backingAce = this.LFSO.RetrieveAccessControlEntryByName( trustee, LFEntryAceScopeExtensions.ToLFSO80( scope ), obj );
			return new LFAccessControlEntry80( ( LFSO80Lib.ILFAccessControlEntry ) backingAce, this.Connection );
		}

		public override void Update()
		{
			this.LFSO.Update();
		}
	}
}
