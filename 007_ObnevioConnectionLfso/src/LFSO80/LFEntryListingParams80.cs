/*
 * Builds the parameters for an entry listing on a new LFSO80Lib.LFEntryListingParamsClass created
 * in the constructor, so each instance owns its own library object. Shortcut inclusion,
 * old-version omission, the entry-type filter, columns and sort settings are forwarded to it.
 * LFColumnType values are converted with ToLfso80, and any type without an equivalent is skipped
 * with no error. Sorting is set through set_ColumnTypeToSortBy and set_TemplateFieldToSortBy,
 * which take only a column or field and a Sort_Direction.
 */
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFEntryListingParams80 : LFEntryListingParams
    {
        #region Constructors

        /// <summary>
        /// The base receives a newly created library object, not one supplied by the caller.
        /// </summary>
        internal LFEntryListingParams80(LFConnection connection)
            : base(new LFSO80Lib.LFEntryListingParamsClass(), connection)
        {
        }

        #endregion

        #region Native

        private LFSO80Lib.ILFEntryListingParams Params
        {
            get
            {
                return (LFSO80Lib.ILFEntryListingParams)BackingObject;
            }
        }

        #endregion

        #region Properties

        public override bool GroupByEType
        {
            get
            {
                //not implemented in 8"
                return false;
            }
            set
            {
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
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The value is converted in both directions: TocTypeFilter is parsed with
        /// LFEntryFilterExtensions.Parse when read, and a value being set goes through ToLFSO80.
        /// </summary>
        public override LFEntryFilter EntryFilter
        {
            get
            {
                return LFEntryFilterExtensions.Parse(Params.TocTypeFilter);
            }
            set
            {
                Params.TocTypeFilter = value.ToLFSO80();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Delegates with index -1. SetColumnTypeToSortBy passes only the column and the direction
        /// to the library.
        /// </summary>
        public override void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending)
        {
            this.SetColumnTypeToSortBy(-1, column, sortAscending);
        }

        /// <summary>
        /// An LFColumnType with no LFSO80Lib equivalent adds no column and raises no error.
        /// </summary>
        public override void AddStandardColumn(LFColumnType column)
        {
            LFSO80Lib.Column_Type? lfso80Column = column.ToLfso80();
            if (lfso80Column.HasValue)
            {
                Params.AddStandardColumn(lfso80Column.Value);
            }
        }

        public override void AddTemplateFieldColumn(string fieldName)
        {
            Params.AddTemplateFieldColumn(fieldName);
        }

        /// <summary>
        /// Delegates with index -1 to SetTemplateFieldToSortBy.
        /// </summary>
        public override void AddTemplateFieldToSortBy(string fieldName, bool sortAscending)
        {
            this.SetTemplateFieldToSortBy(-1, fieldName, sortAscending);
        }

        public override void ClearSortColumns()
        {
        }

        public override void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending)
        {
            column = null;
            sortedAscending = true;
        }

        public override void RemoveSortColumn(int index)
        {
        }

        /// <summary>
        /// sortAscending true becomes Sort_Direction.ASCENDING and false becomes DESCENDING. If
        /// column has no LFSO80Lib equivalent, nothing is set.
        /// </summary>
        public override void SetColumnTypeToSortBy(int index, LFColumnType column, bool sortAscending)
        {
            LFSO80Lib.Column_Type? lfso80Column = column.ToLfso80();
            if (lfso80Column.HasValue)
            {
                Params.set_ColumnTypeToSortBy(lfso80Column.Value, sortAscending ? LFSO80Lib.Sort_Direction.ASCENDING : LFSO80Lib.Sort_Direction.DESCENDING);
            }
        }

        /// <summary>
        /// Uses the same direction mapping as SetColumnTypeToSortBy, and fieldName is passed on
        /// unchecked.
        /// </summary>
        public override void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending)
        {
            Params.set_TemplateFieldToSortBy(fieldName, sortAscending ? LFSO80Lib.Sort_Direction.ASCENDING : LFSO80Lib.Sort_Direction.DESCENDING);
        }

        #endregion
    }
}
