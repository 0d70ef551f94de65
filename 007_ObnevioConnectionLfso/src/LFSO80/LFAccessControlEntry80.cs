/*
 * Wraps one LFSO80Lib access control entry. Scopes and access rights are converted between the
 * local enums and the library's on every call, and allow and deny flags go directly to the backing
 * entry.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFAccessControlEntry80 : LFAccessControlEntry
	{
		public LFAccessControlEntry80( LFSO80Lib.ILFAccessControlEntry ace, LFConnection conn ) : base( ace, conn ) { }

		/// <summary>
		/// Re-casts BackingObject on each access, so an object that is not an ILFAccessControlEntry
		/// makes every member throw InvalidCastException.
		/// </summary>
		private LFSO80Lib.ILFAccessControlEntry LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFAccessControlEntry ) this.BackingObject;
			}
		}

		public override LFEntryAceScope Scope
		{
			get
			{
				// The getter maps through Enum80.ParseEntryAceScope, which throws
				// ArgumentException on an unmapped scope. The setter converts through the ToLFSO80
				// extension instead.
				return Enum80.ParseEntryAceScope( this.LFSO.Scope );
			}
			set
			{
				LFSO.Scope = LFEntryAceScopeExtensions.ToLFSO80( value );
			}
		}

		public override void SetIsAllowed( LFAccessRight right, bool pVal )
		{
			LFSO80Lib.Access_Right m_right = right.ToLFSO80();
			this.LFSO.set_Allow( m_right, pVal );
		}

		public override void SetIsDenied( LFAccessRight right, bool pVal )
		{
			LFSO80Lib.Access_Right m_right = right.ToLFSO80();
			this.LFSO.set_Deny( m_right, pVal );
		}

		public override string TrusteeName
		{
			get { return this.LFSO.TrusteeName; }
		}

		public override void AllowAll( bool set )
		{
			this.LFSO.AllowAll( set );
		}

		public override void DenyAll( bool set )
		{
			this.LFSO.DenyAll( set );
		}

		public override bool GetIsAllowed( LFAccessRight right )
		{
			return this.LFSO.get_Allow( right.ToLFSO80() );
		}

		public override bool GetIsDenied( LFAccessRight right )
		{
			return this.LFSO.get_Deny( right.ToLFSO80() );
		}
	}
}
