namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Search listing options backed by a newly created 9.0 COM params object owned by this
	/// wrapper.
	/// </summary>
	internal sealed class LFSearchListingParams90 : LFSearchListingParams
	{
		internal LFSearchListingParams90( LFConnection connection ) :
			base( new LFSO90Lib.LFSearchListingParamsClass(), connection )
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

		private global::LFSO90Lib.ILFSearchListingParams Params
		{
			get
			{
				return (global::LFSO90Lib.ILFSearchListingParams) this.BackingObject;
			}
		}

		public override void AddColumnTypeToSortBy( LFColumnType column, bool sortAscending )
		{
			// Column types with no 9.0 mapping come back null and are skipped without error, so
			// the column is never added.
			LFSO90Lib.Column_Type? type = Enum90.ToLfso90( column );
			if ( type != null )
			{
				this.Params.AddColumnTypeToSortBy( type.Value, sortAscending ? LFSO90Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO90Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
			}
		}

		public override void AddStandardColumn( LFColumnType column )
		{
			LFSO90Lib.Column_Type? type = Enum90.ToLfso90( column );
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
			this.Params.AddTemplateFieldToSortBy( fieldName, sortAscending ? LFSO90Lib.Sort_Direction.LF_SORT_DIR_ASCEND :  LFSO90Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
		}

		public override void ClearSortColumns()
		{
			this.Params.ClearSortColumns();
		}
		
		/// <summary>
		/// The sort column comes back as either a column type or, presumably for template fields,
		/// another value; only column types are converted to the common enum.
		/// </summary>
		public override void GetSortColumnAndDirection( int index, out object column, out bool sortedAscending )
		{
			LFSO90Lib.Sort_Direction direction = default(LFSO90Lib.Sort_Direction);
			column = null;
			this.Params.GetSortColumnAndDirection( index, ref column, ref direction );

			if ( column is LFSO90Lib.Column_Type )
				column = ((LFSO90Lib.Column_Type) column).Parse();

			// Any direction other than ascending is reported as descending.
			sortedAscending = direction == LFSO90Lib.Sort_Direction.LF_SORT_DIR_ASCEND;
		}

		public override void RemoveSortColumn( int index )
		{
			this.Params.RemoveSortColumn( index );
		}

		/// <summary>
		/// An unmappable column leaves the slot at that index unchanged.
		/// </summary>
		public override void SetColumnTypeToSortBy( int index, LFColumnType column, bool sortAscending )
		{
			LFSO90Lib.Column_Type? type = Enum90.ToLfso90( column );
			if ( type != null )
			{
				this.Params.SetColumnTypeToSortBy( index, type.Value, sortAscending ? LFSO90Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO90Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
			}
		}

		public override void SetTemplateFieldToSortBy( int index, string fieldName, bool sortAscending )
		{
			this.Params.SetTemplateFieldToSortBy( index, fieldName, sortAscending ? LFSO90Lib.Sort_Direction.LF_SORT_DIR_ASCEND : LFSO90Lib.Sort_Direction.LF_SORT_DIR_DESCEND );
		}
    }
}
