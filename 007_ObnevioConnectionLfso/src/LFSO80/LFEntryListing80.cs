/*
 * Reads the rows of an entry listing from LFSO80Lib through the LFEntryListing base. Column-type
 * lookups first convert LFColumnType with ToLfso80. When a column has no LFSO80Lib equivalent, the
 * library is not asked and a fixed placeholder comes back instead. Template-field and positional
 * lookups go straight through.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    using System;

    internal sealed class LFEntryListing80 : LFEntryListing
    {
        internal LFEntryListing80(LFSO80Lib.ILFEntryListing listing, LFConnection connection)
            : base(listing, connection)
        {
        }

        public override int RowCount
        {
            get
            {
                return Listing.RowCount;
            }
        }

        private LFSO80Lib.ILFEntryListing Listing
        {
            get
            {
                return (LFSO80Lib.ILFEntryListing)BackingObject;
            }
        }

        public override object GetDatumByColType(int row, LFColumnType column)
        {
            // If there is no mapping, value stays DBNull.Value, which MassageValue returns
            // unchanged.
            LFSO80Lib.Column_Type? lfso80Column = column.ToLfso80();
            object value = DBNull.Value;

            if(lfso80Column.HasValue)
            {
                value = Listing.get_DatumByColType(row, lfso80Column.Value);
            }
            return MassageValue(column, value);
        }

        public override string GetDatumByColTypeAsString(int row, LFColumnType column)
        {
            LFSO80Lib.Column_Type? lfso80Column = column.ToLfso80();

            if (lfso80Column.HasValue)
            {
                return Listing.get_DatumByColTypeAsString(row, lfso80Column.Value);
            }
            // An unmapped column type gives null here, unlike GetDatumByColType, which gives
            // DBNull.Value.
            return null;
        }

        public override object GetDatumByField(int row, string fieldName)
        {
            return Listing.get_DatumByTemplateField(row, fieldName);
        }

        public override string GetDatumByFieldAsString(int row, string fieldName)
        {
            return Listing.get_DatumByTemplateFieldAsString(row, fieldName);
        }

        public override string GetDatumAsString(int row, int column)
        {
            return Listing.get_DatumAsString(row, column);
        }

        /// <summary>
        /// null and DBNull pass through untouched. For Flags, the value is unboxed as int and cast
        /// to LFEntryFlag, so a boxed 5 becomes (LFEntryFlag)5. Unboxing throws
        /// InvalidCastException if the object is not a boxed int. Values for other columns are
        /// returned as they are.
        /// </summary>
        private object MassageValue(LFColumnType column, object value)
        {
            if (value == null || value is DBNull)
            {
                return value;
            }

            switch (column)
            {
                case LFColumnType.Flags:
                    return (LFEntryFlag)((int)value);
                default:
                    return value;
            }
        }
    }
}
