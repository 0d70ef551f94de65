/*
 * Builds listing parameters on a freshly created LFSO90Lib.LFEntryListingParamsClass and forwards
 * column, sort and filter settings to it. Column types and entry filters are translated through
 * Enum90, and sort order is translated into Sort_Direction.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFEntryListingParams90 : LFEntryListingParams
    {
        /// <summary>
        /// Each instance gets its own new parameters object from this constructor call.
        /// </summary>
        internal LFEntryListingParams90(LFConnection connection) : 
            base(new LFSO90Lib.LFEntryListingParamsClass(), connection)
        {
        }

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
            get
            {
                // The getter maps the backing TocTypeFilter back to LFEntryFilter and the setter
                // maps the other way, so the wrapper holds no copy of the filter.
                return Enum90.Parse(this.Params.TocTypeFilter);
            }
            set
            {
                this.Params.TocTypeFilter = Enum90.ToLFSO90(value);
            }
        }

        private LFSO90Lib.ILFEntryListingParams Params
        {
            get
            {
                return (LFSO90Lib.ILFEntryListingParams)BackingObject;
            }
        }

        public override void AddColumnTypeToSortBy(LFColumnType column, bool sortAscending)
        {
            Column_Type? lfso90 = Enum90.ToLfso90(column);
            // Column types that Enum90 cannot map are ignored: no sort column is added and no
            // exception is raised. Ascending maps to Sort_Direction.below and descending to above,
            // and every sort method here uses this same mapping.
            if (lfso90.HasValue)
            {
                this.Params.AddColumnTypeToSortBy(lfso90.Value, sortAscending ? Sort_Direction.below : Sort_Direction.above);
            }
        }

        public override void AddStandardColumn(LFColumnType column)
        {
            Column_Type? lfso90 = Enum90.ToLfso90(column);
            if (lfso90.HasValue)
            {
                this.Params.AddStandardColumn(lfso90.Value);
            }
        }

        public override void AddTemplateFieldColumn(string fieldName)
        {
            this.Params.AddTemplateFieldColumn(fieldName);
        }

        public override void AddTemplateFieldToSortBy(string fieldName, bool sortAscending)
        {
            this.Params.AddTemplateFieldToSortBy(fieldName, sortAscending ? Sort_Direction.below : Sort_Direction.above);
        }

        public override void ClearSortColumns()
        {
            this.Params.ClearSortColumns();
        }

        public override void GetSortColumnAndDirection(int index, out object column, out bool sortedAscending)
        {
            object obj = null;
            // new Sort_Direction() is the enum's zero value, which gives the ref argument a
            // defined start before the backing call fills it.
            Sort_Direction direction = new Sort_Direction();
            this.Params.GetSortColumnAndDirection(index, ref obj, ref direction);
            // A standard column comes back as Column_Type and is converted to the wrapper's column
            // type with Parse. Any other object is passed out as returned.
            if (obj is Column_Type)
            {
                obj = ((Column_Type)obj).Parse();
            }
            column = obj;
            // Reverses the mapping used when adding sort columns: below reports true and any other
            // direction reports false.
            sortedAscending = direction == Sort_Direction.below;
        }

        public override void RemoveSortColumn(int index)
        {
            this.Params.RemoveSortColumn(index);
        }

        public override void SetColumnTypeToSortBy(int index, LFColumnType column, bool sortAscending)
        {
            // As in AddColumnTypeToSortBy, an unmapped column type leaves the sort column at this
            // index unchanged.
            Column_Type? lfso90 = Enum90.ToLfso90(column);
            if (lfso90.HasValue)
            {
                this.Params.SetColumnTypeToSortBy(index, lfso90.Value, sortAscending ? Sort_Direction.below : Sort_Direction.above);
            }
        }

        public override void SetTemplateFieldToSortBy(int index, string fieldName, bool sortAscending)
        {
            this.Params.SetTemplateFieldToSortBy(index, fieldName, sortAscending ? Sort_Direction.below : Sort_Direction.above);
        }
    }
}
