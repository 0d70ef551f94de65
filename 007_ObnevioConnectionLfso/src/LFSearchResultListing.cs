
/*
 * Extends the entry listing with GetEntry, which returns the ILFEntry for one row of search
 * results.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFSearchResultListing : LFEntryListing
    {
        public abstract ILFEntry GetEntry(int row);

        #region Internal

        protected LFSearchResultListing(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion
    }
}
