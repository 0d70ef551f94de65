/*
 * Defines abstract settings for a search result listing. It covers which standard columns and
 * template fields to include, an indexed list of sort columns each with a direction, and flags for
 * GroupByEType and for omitting old versions.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFSearchListingParams : LFObject
    {
        #region Clear Current Listing Parameters

        public abstract void ClearSortColumns();

        #endregion

        #region Standard Column Parameters

        public abstract void AddStandardColumn(LFColumnType column);

        #endregion

        #region Template Field Column Parameters

        public abstract void AddTemplateFieldColumn(string fieldName);

        #endregion

        #region SortColumnParameters
        public abstract void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending);
        public abstract void AddTemplateFieldToSortBy(string fieldName, bool sortAscending);
        /// <summary>
        /// Unlike the Add methods, the Set methods take an index into the sort column list whose
        /// size is SortColumnCount.
        /// </summary>
        public abstract void SetColumnTypeToSortBy(int index, LFColumnType columnType, bool sortAscending);
        public abstract void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending);
        public abstract void RemoveSortColumn(int index);
        /// <summary>
        /// The column comes back as object because sort columns can be added both as LFColumnType
        /// values and as field names, so callers must check its runtime type.
        /// </summary>
        public abstract void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending);
        public abstract int SortColumnCount { get; }
        #endregion

        #region Other Properties

        public abstract bool GroupByEType { get; set; }
        public abstract bool OmitOldVersions { get; set; }

        #endregion

        #region Internal

        protected LFSearchListingParams(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion
    }
}
