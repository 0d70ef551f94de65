/*
 * Builds the parameter set for an entry listing: which standard and template-field columns it
 * includes, how they are sorted, and filtering options such as shortcuts, old versions and an
 * entry-type filter. The constructor creates its own LFSO82 LFEntryListingParamsClass COM instance
 * instead of receiving an existing one. Column types go through ToLfso82, which yields a nullable;
 * when that is null, the column or sort call is skipped silently. Each sort method maps its bool
 * argument to Sort_Direction.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// This class defines a Obnevio Entry Listing Parameters object,
    /// which contains the node, columns, and sort order used for an Entry Listing object.
    /// </summary>
    internal sealed class LFEntryListingParams82 : LFEntryListingParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection">Pointer to parent LFConnection.</param>
        internal LFEntryListingParams82(LFConnection connection) : base(new LFSO82Lib.LFEntryListingParamsClass(), connection) { }

        #region Properties

        public override bool GroupByEType
        {
            get
            {
                return Params.GroupByEType;

            }
            set
            {
                Params.GroupByEType = value;
            }
        }

        public override bool IncludeShortcuts
        {
            get
            {
                return Params.IncludeShortcuts;
            }
            set
            {
                Params.IncludeShortcuts = value;
            }
        }

        public override bool OmitOldVersions
        {
            get
            {
                return Params.OmitOldVersions;
            }
            set
            {
                Params.OmitOldVersions = value;
            }
        }

        public override int SortColumnCount
        {
            get { return Params.SortColumnCount; }
        }

        /// <summary>
        /// Reads convert the COM TocTypeFilter through LFEntryFilterExtensions.Parse, and writes
        /// convert through ToLFSO82, so a value set here passes through both conversions before it
        /// is read back.
        /// </summary>
        public override LFEntryFilter EntryFilter
        {
            get { return LFEntryFilterExtensions.Parse(Params.TocTypeFilter); }
            set { Params.TocTypeFilter = value.ToLFSO82(); }
        }

        /// <summary>
        /// Recasts BackingObject, the LFEntryListingParamsClass created in the constructor, to the
        /// interface used by every member.
        /// </summary>
        private LFSO82Lib.ILFEntryListingParams Params
        {
            get { return (LFSO82Lib.ILFEntryListingParams)BackingObject; }
        }
        #endregion Properties

        #region Methods

        public override void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending)
        {
            // A column type with no LFSO82 counterpart makes ToLfso82 return null; the sort entry
            // is then not added and no error is raised.
            System.Nullable<LFSO82Lib.Column_Type> lfsoColumn = column.ToLfso82();
            if (lfsoColumn != null)
                Params.AddColumnTypeToSortBy(lfsoColumn.Value, sortAscending ? LFSO82Lib.Sort_Direction.Sort_Ascending : LFSO82Lib.Sort_Direction.Sort_Descending);
        }

        public override void AddStandardColumn(LFColumnType column)
        {
            System.Nullable<LFSO82Lib.Column_Type> lfsoColumn = column.ToLfso82();
            if (lfsoColumn != null)
                Params.AddStandardColumn(lfsoColumn.Value);
        }

        public override void AddTemplateFieldColumn(string fieldName)
        {
            Params.AddTemplateFieldColumn(fieldName);
        }

        public override void AddTemplateFieldToSortBy(string fieldName, bool sortAscending)
        {
            Params.AddTemplateFieldToSortBy(fieldName, sortAscending ? LFSO82Lib.Sort_Direction.Sort_Ascending : LFSO82Lib.Sort_Direction.Sort_Descending);
        }

        public override void ClearSortColumns()
        {
            Params.ClearSortColumns();
        }

        /// <summary>
        /// Converts column to LFColumnType only when the COM object returns a Column_Type; any
        /// other value is passed out unchanged, so callers must check its type.
        /// </summary>
        public override void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending)
        {
            LFSO82Lib.Sort_Direction sortDirection;

            Params.GetSortColumnAndDirection(index, out column, out sortDirection);
            if (column is LFSO82Lib.Column_Type)
                column = LFColumnTypeExtensions.Parse((LFSO82Lib.Column_Type)column);
            // Any direction other than Sort_Ascending is reported as descending.
            sortedAscending = (sortDirection == LFSO82Lib.Sort_Direction.Sort_Ascending);
        }

        public override void RemoveSortColumn(int index)
        {
            Params.RemoveSortColumn(index);
        }

        public override void SetColumnTypeToSortBy(int index, LFColumnType column, bool sortAscending)
        {
            // Same null rule as above: when the column has no LFSO82 counterpart, the sort entry
            // at index is left as it was.
            System.Nullable<LFSO82Lib.Column_Type> lfsoColumn = column.ToLfso82();
            if (lfsoColumn != null)
                Params.SetColumnTypeToSortBy(index, lfsoColumn.Value, sortAscending ? LFSO82Lib.Sort_Direction.Sort_Ascending : LFSO82Lib.Sort_Direction.Sort_Descending);
        }

        public override void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending)
        {
            Params.SetTemplateFieldToSortBy(index, fieldName, sortAscending ? LFSO82Lib.Sort_Direction.Sort_Ascending : LFSO82Lib.Sort_Direction.Sort_Descending);
        }
        #endregion Methods
    }
}
