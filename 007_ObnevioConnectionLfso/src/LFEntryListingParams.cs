using System.Linq;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Options that shape an entry listing: the standard and template field columns it returns, the
    /// sort criteria, the filter that admits entries, and the shortcut, old-version and EType
    /// grouping flags. Sort criteria form an indexed list whose size is SortColumnCount. The
    /// index-based members (GetSortColumnAndDirection, RemoveSortColumn, SetColumnTypeToSortBy,
    /// SetTemplateFieldToSortBy) act on an existing position, while the Add methods extend the
    /// list. A criterion is either a column type or a template field name.
    /// GetSortColumnAndDirection returns it as a plain object, so callers must test which kind they
    /// got before using it. Column lists differ on repeats: AddStandardColumn keeps duplicates,
    /// AddTemplateFieldColumn drops them. EntryFilter can be changed after it has been set.
    /// </summary>
    public abstract class LFEntryListingParams : LFObject
    {
        /// <summary>
        /// Derived classes pass the object that backs these listing options.
        /// </summary>
        protected LFEntryListingParams(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        /// <summary>
        /// Gets/sets the flag that indicates whether this LFEntryListingParams object should group the results by EType.
        /// </summary>
        public abstract bool GroupByEType { get; set; }

        /// <summary>
        /// Gets/sets the flag that indicates whether entry shortcuts should be included in the entry listing.
        /// </summary>
        public abstract bool IncludeShortcuts { get; set; }

        /// <summary>
        /// Gets/sets the flag that indicates whether old versions of documents should be included in the entry listing.
        /// </summary>
        public abstract bool OmitOldVersions { get; set; }

        /// <summary>
        /// Returns the total number of sort columns (or sort criteria) that have been added to this LFEntryListingParams.
        /// </summary>
        public abstract int SortColumnCount { get; }

        /// <summary>
        /// Get/sets the LFEntryFilter to be used with the entry listing.
        /// 
        /// The filter can be edited after setting by calling getEntryFilter on this LFEntryListingParams object.
        /// </summary>
        public abstract LFEntryFilter EntryFilter { get; set; }

        /// <summary>
        /// Adds the specified column to the list of columns that the entry listing should be sorted by.
        /// </summary>
        /// <param name="column">The column to be added. Null value is not allowed. Only a subset of <see cref="LFColumnType"/> values may be used to sort.</param>
        /// <param name="sortAscending">Set to <code>true</code> to sort the list in ascending order, set to <code>false</code> to sort in the descending order.</param>
        public abstract void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending);

        /// <summary>
        /// Adds the specified standard column to this list of standard columns that the entry listing should include. Duplicates are not ignored.
        /// </summary>
        /// <param name="column">The column to be added. Null value is not allowed, but NONE enumerated value is allowed. Only a subset of <see cref="LFColumnType"/> values may be used.</param>
        public abstract void AddStandardColumn(LFColumnType column);

        /// <summary>
        /// Adds the specified template field to the list of columns that the entry listing should include. Duplicates are ignored.
        /// </summary>
        /// <param name="fieldName">The template field name to be added to the entry listing's columns. Null and empty string are not allowed.</param>
        public abstract void AddTemplateFieldColumn(string fieldName);

        /// <summary>
        /// Adds the specified template field to this list of columns that the entry listing should be sorted by.
        /// </summary>
        /// <param name="fieldName">The template field name to be added to the entry listing's sort columns. Null and empty string are not allowed.</param>
        /// <param name="sortAscending">Set to <code>true</code> to sort the list in ascending order, set to <code>false</code> to sort in the descending order.</param>
        public abstract void AddTemplateFieldToSortBy(string fieldName, bool sortAscending);

        /// <summary>
        /// Clears the current list of columns that will be listed for the entry listing.
        /// </summary>
        public abstract void ClearSortColumns();

        /// <summary>
        /// Gets the column type and direction of a sort operation for this EntryListingParams.
        /// </summary>
        /// <param name="index">The index of the sort operation.</param>
        /// <param name="column">The sorted <see cref="LFColumnType"/> or template field name as an object.</param>
        /// <param name="sortedAscending">Set to <code>true</code> if the <code>LFColumnType</code> is sorted in ascending order or <code>false</code> if it is sorted in descending order</param>
        public abstract void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending);

        /// <summary>
        /// Removes a column to be sorted from this LFEntryListingParams.
        /// </summary>
        /// <param name="index">The sort column index to be removed.</param>
        public abstract void RemoveSortColumn(int index);

        /// <summary>
        /// Sets the sort column at the specified index to the specified LFColumnType.
        /// </summary>
        /// <param name="index">The sort column index.</param>
        /// <param name="columnType">The new <see cref="LFColumnType"/> to sort by.</param>
        /// <param name="sortAscending">Set to <code>true</code> to sort the list in ascending order, set to <code>false</code> to sort in the descending order.</param>
        public abstract void SetColumnTypeToSortBy(int index, LFColumnType columnType, bool sortAscending);

        /// <summary>
        /// Sets the sort column at the specified index to the specified template field.
        /// </summary>
        /// <param name="index">The sort column index.</param>
        /// <param name="fieldName">The new template field name to sort by.</param>
        /// <param name="sortAscending">Set to <code>true</code> to sort the list in ascending order, set to <code>false</code> to sort in the descending order.</param>
        public abstract void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending);
    }
}
