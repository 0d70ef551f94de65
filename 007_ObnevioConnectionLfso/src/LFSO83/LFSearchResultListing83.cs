using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Wraps the listing of a search's hits; each row also gives its entry.
	/// </summary>
	internal sealed class LFSearchResultListing83 : LFSearchResultListing
	{
		internal LFSearchResultListing83(LFSO83Lib.ILFSearchResultListing listing, LFConnection connection)
			: base(listing, connection)
		{
		}

		#region Public Properties

		public override ILFEntry GetEntry(int row)
		{
			return LFEntry83.CreateLFEntry(this.Listing.get_Entry(row), this.Connection);
		}

		public override int RowCount
		{
			get { return this.Listing.RowCount; }
		}

		#endregion // Public Properties

		#region Private Properties

		private LFSO83Lib.ILFSearchResultListing Listing
		{
			get { return (LFSO83Lib.ILFSearchResultListing)BackingObject; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Column types with no 8.3 counterpart give DBNull.Value instead of querying the listing.
		/// </summary>
		public override object GetDatumByColType(int row, LFColumnType column)
		{
			var columnType = Enum83.ToLfso83(column);

			object value = DBNull.Value;
			if (columnType != null)
			{
				value = this.Listing.get_DatumByColType(row, columnType.Value);
			}

			// Flags values come back as LFEntryFlag instead of a raw int.
			return this.MassageValue(column, value);
		}

		/// <summary>
		/// Unlike GetDatumByColType, an unmapped column type gives null here, not DBNull.
		/// </summary>
		public override string GetDatumByColTypeAsString(int row, LFColumnType column)
		{
			var columnType = Enum83.ToLfso83(column);
			if (columnType != null)
			{
				return Listing.get_DatumByColTypeAsString(row, columnType.Value);
			}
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
            return this.Listing.get_DatumAsString(row, column);
		}

		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Null and DBNull pass through unchanged so that the Flags cast below never unboxes a
		/// missing value.
		/// </summary>
		private object MassageValue(LFColumnType column, object value)
		{
			if (value == null || value is DBNull)
				return value;

			switch (column)
			{
				case LFColumnType.Flags:
					// The boxed value must be an int; a value of any other boxed type makes the
					// unbox throw InvalidCastException.
					return (LFEntryFlag)(int)value;
				default:
					return value;
			}
		}

		#endregion // Private Methods
	}
}
