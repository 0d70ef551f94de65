/*
 * Builds listing and sort settings on a new LFSO83Lib search-listing parameters COM object created
 * by the constructor. Before each call, shared column types are mapped through Enum83.ToLfso83 and
 * shared booleans are turned into the library's ascending or descending sort direction.
 * Column-type methods skip the COM call entirely when the mapping returns null, so unsupported
 * columns are dropped without an error.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFSearchListingParams83 : LFSearchListingParams
	{
		/// <summary>
		/// Each instance owns a fresh COM parameters object instead of taking one from the caller.
		/// </summary>
		internal LFSearchListingParams83( LFConnection connection ) :
			base( new LFSO83Lib.LFSearchListingParamsClass(), connection )
		{
		}

		public override bool GroupByEType
		{
			get
			{
				return this.Params.GroupByEType;
			}
			set
			{
				this.Params.GroupByEType = value;
			}
		}
		
		public override bool OmitOldVersions
		{
			get
			{
				return this.Params.OmitOldVersions;
			}
			set
			{
				this.Params.OmitOldVersions = value;
			}
		}
		
		public override int SortColumnCount
		{
			get
			{
				return this.Params.SortColumnCount;
			}
		}

		private global::LFSO83Lib.ILFSearchListingParams Params
		{
			get
			{
				return (global::LFSO83Lib.ILFSearchListingParams) this.BackingObject;
			}
		}

		public override void AddColumnTypeToSortBy( LFColumnType column, bool sortAscending )
		{
			LFSO83Lib.Column_Type? type = Enum83.ToLfso83( column );
			if ( type != null )
			{
				this.Params.AddColumnTypeToSortBy( type.Value, sortAscending ? LFSO83Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO83Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
			}
		}

		public override void AddStandardColumn( LFColumnType column )
		{
			LFSO83Lib.Column_Type? type = Enum83.ToLfso83( column );
			if ( type != null )
			{
				this.Params.AddStandardColumn( type.Value );
			}
		}

		public override void AddTemplateFieldColumn( string fieldName )
		{
			this.Params.AddTemplateFieldColumn( fieldName );
		}

		public override void AddTemplateFieldToSortBy( string fieldName, bool sortAscending )
		{
			this.Params.AddTemplateFieldToSortBy( fieldName, sortAscending ? LFSO83Lib.Sort_Direction.LF_SORT_DIR_ASCEND :  LFSO83Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
		}

		public override void ClearSortColumns()
		{
			this.Params.ClearSortColumns();
		}
		
		/// <summary>
		/// The COM call returns the column as an object. A Column_Type value is converted to the
		/// shared column type with Parse, and any other value is returned unchanged.
		/// sortedAscending is true only for LF_SORT_DIR_ASCEND.
		/// </summary>
		public override void GetSortColumnAndDirection( int index, out object column, out bool sortedAscending )
		{
			LFSO83Lib.Sort_Direction direction;
			this.Params.GetSortColumnAndDirection( index, out column, out direction );

			if ( column is LFSO83Lib.Column_Type )
				column = ((LFSO83Lib.Column_Type) column).Parse();

			sortedAscending = direction == LFSO83Lib.Sort_Direction.LF_SORT_DIR_ASCEND;
		}

		public override void RemoveSortColumn( int index )
		{
			this.Params.RemoveSortColumn( index );
		}

		/// <summary>
		/// When the column has no mapping, the sort entry at index is left as it was.
		/// </summary>
		public override void SetColumnTypeToSortBy( int index, LFColumnType column, bool sortAscending )
		{
			LFSO83Lib.Column_Type? type = Enum83.ToLfso83( column );
			if ( type != null )
			{
				this.Params.SetColumnTypeToSortBy( index, type.Value, sortAscending ? LFSO83Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO83Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
			}
		}

		public override void SetTemplateFieldToSortBy( int index, string fieldName, bool sortAscending )
		{
			this.Params.SetTemplateFieldToSortBy( index, fieldName, sortAscending ? LFSO83Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO83Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
		}
    }
}
