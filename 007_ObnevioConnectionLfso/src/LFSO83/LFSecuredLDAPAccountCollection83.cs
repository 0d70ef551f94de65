/*
 * Presents an LFSO83Lib secured LDAP account collection as an indexed list of trustees. Count is
 * taken from the COM collection, and each item is built through LFSecurableTrustee83.CreateTrustee
 * on every access. The cast to ILFSecurableTrustee throws InvalidCastException for any item that
 * does not implement it.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal class LFSecuredLDAPAccountCollection83 : LFSecuredLDAPAccountCollection
    {
      internal LFSecuredLDAPAccountCollection83( global::LFSO83Lib.ILFSecuredLDAPAccountCollection backingObject, LFConnection connection ) : base( backingObject, connection )
      {
      }

      private global::LFSO83Lib.ILFSecuredLDAPAccountCollection LFSO
      {
         get
         {
            return (global::LFSO83Lib.ILFSecuredLDAPAccountCollection) this.BackingObject;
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
            global::LFSO83Lib.ILFSecurableTrustee trustee = (global::LFSO83Lib.ILFSecurableTrustee) this.LFSO[ index ];
            return LFSecurableTrustee83.CreateTrustee( trustee, this.Connection );
         }
      }
   }
}
