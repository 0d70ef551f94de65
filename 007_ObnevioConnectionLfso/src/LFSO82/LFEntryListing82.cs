using System;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Defines a Obnevio entry listing object, which contains a list of
    /// document names.
    /// </summary>
    sealed internal class LFEntryListing82 : LFEntryListing
    {
        /// <summary>
        /// Read-only view over a COM listing; rows and columns are passed straight to COM, so the
        /// index base is the server's.
        /// </summary>
        internal LFEntryListing82(LFSO82Lib.ILFEntryListing listing, LFConnection connection) : base(listing, connection) { }

        #region Properties

        /// <summary>
        /// Returns the entry list's count of rows.
        /// </summary>
        public override int RowCount
        {
            get { return Listing.RowCount; }
        }

        private LFSO82Lib.ILFEntryListing Listing
        {
            get { return (LFSO82Lib.ILFEntryListing)BackingObject; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the data in the specified row and column, passing the LF constants
        /// for the column.
        /// </summary>
        ///
        /// <param name="row">The row to get the data from.</param>
        /// <param name="column">The column to get the data from.</param>
        ///
        /// <returns>
        /// The data in the specified row and column coerced to its proper
        /// data type.
        /// </returns>
        public override Object GetDatumByColType(int row, LFColumnType column)
        {
            // ToLfso82 returns null for column types with no 8.2 counterpart; those columns yield
            // DBNull without calling COM.
            System.Nullable<LFSO82Lib.Column_Type> lfsoColumn = column.ToLfso82();

            Object retVal = System.DBNull.Value;
            if (lfsoColumn != null)
                retVal = Listing.get_DatumByColType(row, lfsoColumn.Value);
            // DBNull or a raw COM value goes through MassageValue, so Flags comes back as
            // LFEntryFlag.
            return MassageValue(column, retVal);
        }

        /// <summary>
        /// Returns the data in the specified row and column, passing the LF constants
        /// for the column.
        /// </summary>
        ///
        /// <param name="row">The row to get the data from.</param>
        /// <param name="column">The column to get the data from.</param>
        ///
        /// <returns>
        /// The data in the specified row and column coerced to its proper
        /// data type.
        /// </returns>
        public override string GetDatumByColTypeAsString(int row, LFColumnType column)
        {
            System.Nullable<LFSO82Lib.Column_Type> lfsoColumn = column.ToLfso82();
            // Column types that cannot be mapped return null, where GetDatumByColType returns
            // DBNull.
            if (lfsoColumn != null)
                return Listing.get_DatumByColTypeAsString(row, lfsoColumn.Value);
            return null;
        }

        /// <summary>
        /// Returns the data in the specified row and column, passing the template
        /// field name for the column.
        /// </summary>
        ///
        /// <param name="row">The row to get the data from.</param>
        /// <param name="fieldName">The column to get the data from.</param>
        ///
        /// <returns>
        /// The data in the specified row and column coerced to its proper
        /// data type.
        /// </returns>
        public override Object GetDatumByField(int row, string fieldName)
        {
            return Listing.get_DatumByTemplateField(row, fieldName);
        }

        /// <summary>
        /// Returns the data in the specified row and column passing the
        /// template field name for the column.
        /// </summary>
        ///
        /// <param name="row">The row to get the data from.</param>
        /// <param name="fieldName">The column to get the data from.</param>
        ///
        /// <returns>
        /// The data in the specified row and column returned as a string.
        /// </returns>
        public override string GetDatumByFieldAsString(int row, string fieldName)
        {
            return Listing.get_DatumByTemplateFieldAsString(row, fieldName);
        }

        /// <summary>
        /// Returns the data in the specified row and column as a string.
        /// </summary>
        ///
        /// <param name="row">The row to get the data from.</param>
        /// <param name="column">The column to get the data from.</param>
        ///
        /// <returns>The data in the specified row and column as a string.</returns>
        public override string GetDatumAsString(int row, int column)
        {
            return Listing.get_DatumAsString(row, column);
        }

        /// <summary>
        /// Only the Flags column is converted; null and DBNull pass through untouched. Flags must
        /// arrive boxed as int, or the unboxing cast throws.
        /// </summary>
        private object MassageValue(LFColumnType column, object value)
        {
            if (value == null || value is System.DBNull)
                return value;

            switch (column)
            {
                case LFColumnType.Flags:
                    // The value is unboxed to int first, because a boxed int cannot be cast
                    // straight to an enum of another boxed type. For example, a boxed 3 becomes
                    // (LFEntryFlag)3.
                    return (LFEntryFlag)(int)value;
                default:
                    return value;
            }
        }
        #endregion
    }
}
