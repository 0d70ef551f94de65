/*
 * Presents an LFSO83Lib secured domain account collection as an indexed list of trustees. Count
 * comes from the COM collection. The indexer casts each item to ILFSecurableTrustee and hands it
 * to LFSecurableTrustee83.CreateTrustee, so every index access builds its result anew.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal class LFSecuredDomainAccountCollection83 : LFSecuredDomainAccountCollection
    {
      internal LFSecuredDomainAccountCollection83( global::LFSO83Lib.ILFSecuredDomainAccountCollection backingObject, LFConnection connection ) : base( backingObject, connection )
      {
      }

      private global::LFSO83Lib.ILFSecuredDomainAccountCollection LFSO
      {
         get
         {
            return (global::LFSO83Lib.ILFSecuredDomainAccountCollection) this.BackingObject;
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
