using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// Wraps the listing of a search's hits; each row also gives its entry.
    /// </summary>
    internal sealed class LFSearchResultListing90 : LFSearchResultListing
    {
        internal LFSearchResultListing90(LFSO90Lib.ILFSearchResultListing listing, LFConnection connection) :
            base(listing, connection)
        {
        }

        public override ILFEntry GetEntry(int row)
        {
            return LFEntry90.CreateLFEntry(this.Listing.get_Entry(row), this.Connection);
        }

        public override int RowCount
        {
            get { return this.Listing.RowCount; }
        }

        private LFSO90Lib.ILFSearchResultListing Listing
        {
            get
            {
                return (LFSO90Lib.ILFSearchResultListing)BackingObject;
            }
        }

        public override object GetDatumByColType(int row, LFColumnType column)
        {
            // A column with no version 9 match gives null here, and the value then stays DBNull.
            Column_Type? lfso90 = Enum90.ToLfso90(column);
            object value = DBNull.Value;
            if (lfso90.HasValue)
            {
                value = this.Listing.get_DatumByColType(row, lfso90.Value);
            }
            // DBNull or null values are returned as they are; only real values are converted.
            value = MassageValue(column, value);
            return value;
        }

        public override string GetDatumByColTypeAsString(int row, LFColumnType column)
        {
            Column_Type? lfso90 = Enum90.ToLfso90(column);
            // A column with no version 9 match returns null instead of text.
            string value = null;
            if (lfso90.HasValue)
            {
                value = this.Listing.get_DatumByColTypeAsString(row, lfso90.Value);
            }
            return value;
        }

        public override object GetDatumByField(int row, string fieldName)
        {
            return this.Listing.get_DatumByTemplateField(row, fieldName);
        }

        public override string GetDatumByFieldAsString(int row, string fieldName)
        {
            return this.Listing.get_DatumByTemplateFieldAsString(row, fieldName);
        }

        public override string GetDatumAsString(int row, int column)
        {
            return this.Listing.get_DatumAsString(row, column);
        }

        private object MassageValue(LFColumnType column, object value)
        {
            if (value == null || value is DBNull)
            {
                return value;
            }

            switch (column)
            {
                // The flags column comes back as a plain integer and is cast to the common flag
                // enum.
                case LFColumnType.Flags:                    
                    return (LFEntryFlag)((int)value);
                default:
                    return value;
            }
        }
    }
}
