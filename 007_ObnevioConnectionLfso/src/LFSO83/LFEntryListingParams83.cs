/*
 * Builds the parameters for an entry listing on a COM params object: flags, an entry filter, the
 * standard and template field columns to return, and an ordered list of sort keys. Shared
 * LFColumnType values go through Enum83.ToLfso83, and each bool sortAscending becomes SORT_UP or
 * SORT_DOWN. If a column-type call's type has no mapping, it is skipped silently and the column
 * set and sort list stay unchanged.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Represents the parameters for retrieving a listing of entries.
	/// </summary>
	internal sealed class LFEntryListingParams83 : LFEntryListingParams
	{
		/// <summary>
		/// Each instance creates and owns a new LFEntryListingParamsClass rather than taking one
		/// from the caller.
		/// </summary>
		internal LFEntryListingParams83(LFConnection connection)
            : base(new LFSO83Lib.LFEntryListingParamsClass(), connection)
		{
		}

		#region Public Properties
		public override bool GroupByEType
		{
			get { return this.Params.GroupByEType; }
			set { this.Params.GroupByEType = value; }
		}

		public override bool IncludeShortcuts
		{
			get { return this.Params.IncludeShortcuts; }
			set { this.Params.IncludeShortcuts = value; }
		}

		public override bool OmitOldVersions
		{
			get { return this.Params.OmitOldVersions; }
			set { this.Params.OmitOldVersions = value; }
		}

		public override int SortColumnCount
		{
			get { return this.Params.SortColumnCount; }
		}

		public override LFEntryFilter EntryFilter
		{
			// The filter is converted both ways through Enum83, so TocTypeFilter only ever holds
			// the COM value.
			get { return Enum83.Parse(this.Params.TocTypeFilter); }
			set { this.Params.TocTypeFilter = Enum83.ToLFSO83(value); }
		}

		#endregion // Public Properties

		#region Private Properties

		private LFSO83Lib.ILFEntryListingParams Params
		{
			get { return (LFSO83Lib.ILFEntryListingParams)BackingObject; }
		}

		#endregion // Private Properties

		#region Public Methods

		public override void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending)
		{
			var columnType = Enum83.ToLfso83(column);
			if (columnType != null)
			{
				// true maps to SORT_UP and false to SORT_DOWN; every sort method here uses the
				// same mapping.
				this.Params.AddColumnTypeToSortBy(columnType.Value, sortAscending ? LFSO83Lib.Sort_Direction.SORT_UP : LFSO83Lib.Sort_Direction.SORT_DOWN);
			}
		}

		public override void AddStandardColumn(LFColumnType column)
		{
			var columnType = Enum83.ToLfso83(column);
			if (columnType != null)
			{
				this.Params.AddStandardColumn(columnType.Value);
			}
		}

		public override void AddTemplateFieldColumn(string fieldName)
		{
			this.Params.AddTemplateFieldColumn(fieldName);
		}

		public override void AddTemplateFieldToSortBy(string fieldName, bool sortAscending)
		{
			this.Params.AddTemplateFieldToSortBy(fieldName, sortAscending ? LFSO83Lib.Sort_Direction.SORT_UP : LFSO83Lib.Sort_Direction.SORT_DOWN);
		}

		public override void ClearSortColumns()
		{
			this.Params.ClearSortColumns();
		}

		public override void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending)
		{
			LFSO83Lib.Sort_Direction dir;
			// Only a Column_Type result is converted to the shared type through Parse; any other
			// value the COM call returns is handed back unchanged.
			this.Params.GetSortColumnAndDirection(index, out column, out dir);

			if (column is LFSO83Lib.Column_Type)
			{
				column = ((LFSO83Lib.Column_Type)column).Parse();
			}

			// Any direction other than SORT_UP is reported as descending.
			sortedAscending = dir == LFSO83Lib.Sort_Direction.SORT_UP;
		}

		public override void RemoveSortColumn(int index)
		{
			this.Params.RemoveSortColumn(index);
		}

		public override void SetColumnTypeToSortBy(int index, LFColumnType column, bool sortAscending)
		{
			var columnType = Enum83.ToLfso83(column);
			if (columnType != null)
			{
				this.Params.SetColumnTypeToSortBy(index, columnType.Value, sortAscending ? LFSO83Lib.Sort_Direction.SORT_UP : LFSO83Lib.Sort_Direction.SORT_DOWN);
			}
		}

		public override void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending)
		{
			this.Params.SetTemplateFieldToSortBy(index, fieldName, sortAscending ? LFSO83Lib.Sort_Direction.SORT_UP : LFSO83Lib.Sort_Direction.SORT_DOWN);
		}

		#endregion // Public Methods
	}
}
