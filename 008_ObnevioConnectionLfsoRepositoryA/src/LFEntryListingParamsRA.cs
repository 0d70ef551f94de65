/*
 * Builds listing settings on a new repository EntryListingSettings that the constructor creates.
 * Each setter and Add call writes to those settings at once, so the settings always reflect the
 * calls made so far. Entry filters and standard columns are converted through EnumRA, while field
 * columns and field sorts are passed by name.
 */
using RaLf = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// The settings of a listing (the repository's EntryListingSettings, which LFFolderRA.GetEntryListing and
    /// LFDatabaseRA.GetSingleEntryListing open): its standard and field columns, sort order, entry type filter and
    /// whether shortcuts are listed. The other options are not held here.
    /// </summary>
    internal class LFEntryListingParamsRA : LFEntryListingParams
    {
        /// <summary>
        /// Each instance owns its own new settings object, so two listings never share columns or
        /// sorts.
        /// </summary>
        internal LFEntryListingParamsRA(LFConnection connection)
            : base(new RaLf.EntryListingSettings(), connection)
        {
        }

        private RaLf.EntryListingSettings Settings
        {
            get { return (RaLf.EntryListingSettings)this.BackingObject; }
        }

        public override bool IncludeShortcuts
        {
            get { return this.Settings.IncludeShortcuts; }
            set { this.Settings.IncludeShortcuts = value; }
        }

        public override LFEntryFilter EntryFilter
        {
            // EnumRA.Parse converts in both directions, from the repository's filter to
            // LFEntryFilter and back.
            get { return EnumRA.Parse(this.Settings.EntryTypeFilter); }
            set { this.Settings.EntryTypeFilter = EnumRA.Parse(value); }
        }

        /// <summary>Columns with no repository match are dropped, as the other libraries' listing parameters do.</summary>
        public override void AddStandardColumn(LFColumnType column)
        {
            // Conversion yields a nullable value, and null means the column type has no repository
            // counterpart.
            RaLf.SystemColumn? ra = EnumRA.Parse(column);
            if (ra.HasValue)
            {
                this.Settings.AddColumn(ra.Value);
            }
        }

        public override bool GroupByEType
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        public override bool OmitOldVersions
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        public override int SortColumnCount
        {
            get { throw new System.NotImplementedException(); }
        }

        public override void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending)
        {
            // Unlike AddStandardColumn, the column type is cast by its numeric value instead of
            // being mapped through EnumRA. A sort column therefore matches the displayed column
            // only where the two enums share that value.
            this.Settings.AddSortColumn((RaLf.SystemColumn)column, sortAscending);
        }

        public override void AddTemplateFieldColumn(string fieldName)
        {
            // The field name is passed on unchecked; an empty or unknown name is not rejected
            // here.
            this.Settings.AddColumn(fieldName);
        }

        public override void AddTemplateFieldToSortBy(string fieldName, bool sortAscending)
        {
            // Each call adds one more sort column to the settings.
            this.Settings.AddSortColumn(fieldName, sortAscending);
        }

        public override void ClearSortColumns()
        {
            throw new System.NotImplementedException();
        }

        public override void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending)
        {
            throw new System.NotImplementedException();
        }

        public override void RemoveSortColumn(int index)
        {
            throw new System.NotImplementedException();
        }

        public override void SetColumnTypeToSortBy(int index, LFColumnType columnType, bool sortAscending)
        {
            throw new System.NotImplementedException();
        }

        public override void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending)
        {
            throw new System.NotImplementedException();
        }
    }
}
