
/*
 * Defines an abstract table of entry rows that subclasses fill. A cell is read by row together
 * with a column index, a column type or a template field name, either as an object or as a string.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFEntryListing : LFObject
    {
        #region Count of Rows

        public abstract int RowCount { get; }

        #endregion

        #region Get Datum Value of False Columns

        public abstract string GetDatumAsString(int row, int column);

        #endregion

        #region Get Datum Value of Column Types

        public abstract object GetDatumByColType(int row, LFColumnType column);
        public abstract string GetDatumByColTypeAsString(int row, LFColumnType column);

        /// <summary>
        /// Returns null unless a subclass overrides it, so callers must treat null as "no access
        /// right known" for the row.
        /// </summary>
        public virtual LFAccessRight? GetAccessRightOfRow(int row)
        {
            return null;
        }

        #endregion

        #region Get Datum Value of Fields

        public abstract object GetDatumByField(int row, string fieldName);
        public abstract string GetDatumByFieldAsString(int row, string fieldName);
        #endregion

        #region Internal

        protected LFEntryListing(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion
    }
}
