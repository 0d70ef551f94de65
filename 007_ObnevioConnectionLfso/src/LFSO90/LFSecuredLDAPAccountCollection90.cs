namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// LDAP account collection; items are wrapped through the trustee factory so each gets its
	/// concrete trustee type.
	/// </summary>
	internal class LFSecuredLDAPAccountCollection90 : LFSecuredLDAPAccountCollection
    {
      internal LFSecuredLDAPAccountCollection90( global::LFSO90Lib.ILFSecuredLDAPAccountCollection backingObject, LFConnection connection ) : base( backingObject, connection )
      {
      }

      private global::LFSO90Lib.ILFSecuredLDAPAccountCollection LFSO
      {
         get
         {
            return (global::LFSO90Lib.ILFSecuredLDAPAccountCollection) this.BackingObject;
         }
      }

      public override int Count
      {
         get
         {
            return this.LFSO.Count;
         }
      }

      public override ILFSecurableTrustee this[ int index ]
      {
         get
         {
            // Each indexer read creates a new trustee wrapper.
            global::LFSO90Lib.ILFSecurableTrustee trustee = (global::LFSO90Lib.ILFSecurableTrustee) this.LFSO[ index ];
            return LFSecurableTrustee90.CreateTrustee( trustee, this.Connection );
         }
      }
   }
}
