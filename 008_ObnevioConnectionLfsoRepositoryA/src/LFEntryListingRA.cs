/*
 * Adapts an entry listing from the repository layer to the LFEntryListing contract by casting its
 * backing object and forwarding each row and column read. The static GetDatumByColType carries the
 * shared logic for system columns. It picks a raw value, replaces a missing one with a default,
 * and turns some columns into display strings. Those are midnight-only dates, retention,
 * disposition and OCR enums, entry types and rights. Security identifiers become their string
 * form. Any other DateTime with no kind is marked local time. The access-rights method decodes the
 * rights column into LFAccessRight flags instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Lf = Obnevio.RepositoryAccess;
using static Obnevio.Workflow.CommonWorkflowSR;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFEntryListingRA : LFEntryListing
    {
        /// <summary>
        /// The listing is stored as the base class's BackingObject, which the Listing property
        /// casts back on each access.
        /// </summary>
        public LFEntryListingRA(Obnevio.RepositoryAccess.EntryListingBase listingBase, LFConnection connection)
            : base((object)listingBase, connection)
        {
        }

        #region LFEntryListing

        public override int RowCount
        {
            get { return Listing.RowCount; }
        }

        #endregion

        /// <summary>
        /// The cast throws InvalidCastException if the backing object is not an EntryListingBase.
        /// </summary>
        private Lf.EntryListingBase Listing
        {
            get
            {
                return (Lf.EntryListingBase)this.BackingObject;
            }
        }

        #region LFEntryListing

        public override string GetDatumAsString(int row, int column)
        {
            return Listing.GetDatumAsString(row, column);
        }

        /// <summary>
        /// The static helper takes the listing first and the row last, so the arguments are
        /// reordered here.
        /// </summary>
        public override object GetDatumByColType(int row, LFColumnType column)
        {
            return GetDatumByColType(this.Listing, column, row);
        }

        /// <summary>
        /// The cast maps by numeric value, so each LFColumnType value must equal the matching
        /// SystemColumn value. Unlike GetDatumByColType, this returns the listing's own string form
        /// with no further conversion.
        /// </summary>
        public override string GetDatumByColTypeAsString(int row, LFColumnType column)
        {
            var columnRa = (Lf.SystemColumn)column;
            return this.Listing.GetDatumAsString(row, columnRa);
        }

        public override object GetDatumByField(int row, string fieldName)
        {
            return Listing.GetDatum(row, fieldName);
        }

        public override string GetDatumByFieldAsString(int row, string fieldName)
        {
            return Listing.GetDatumAsString(row, fieldName);
        }

        #endregion

        /// <summary>
        /// Builds one cell value for a system column in two stages: a raw read with a default for a
        /// missing value, then a per-column conversion. After that comes a final step that
        /// normalises SIDs and the kind of a DateTime.
        /// </summary>
        internal static object GetDatumByColType(Lf.EntryListingBase listing, LFColumnType column, int row)
        {
            var columnRa = (Lf.SystemColumn)column;
            object data = null;
            // FullPath is always read through the string accessor; every other column is read as
            // its native object.
            if (columnRa != Lf.SystemColumn.FullPath)
            {
                data = listing.GetDatum(row, columnRa);
            }
            else
            {
                data = listing.GetDatumAsString(row, columnRa);
            }

            // A missing HasOverlay value becomes false, and anything else becomes DBNull. A DBNull
            // value fails every type test below, so it is returned unchanged.
            if (data == null)
            {
                if (column == LFColumnType.HasOverlay) data = false;
                else data = DBNull.Value;
            }
            switch (column)
            {
                // Date columns with no time part are returned as a date-only string from
                // GetDateString. A value with a time of day stays a DateTime and reaches the kind
                // check at the end.
                case LFColumnType.CreateDate:
                case LFColumnType.CreateTime:
                case LFColumnType.CurrentStateStartDate:
                case LFColumnType.ModifyDate:
                case LFColumnType.ModifyTime:
                case LFColumnType.RetentionReviewDate:
                case LFColumnType.DispositionEligibilityDateTime:
                    if (data is DateTime)
                    {
                        var dt = (DateTime)data;
                        // For example, a value at exactly 00:00:00 becomes a string, while one at
                        // 00:00:01 stays a DateTime.
                        if (dt.TimeOfDay == TimeSpan.Zero)
                        {
                            data = Obnevio.Workflow.CommonWorkflowSR.Convert.GetDateString(dt);
                        }
                    }
                    break;
                // These columns and the other empty cases below pass the raw value through
                // untouched.
                case LFColumnType.RetentionTime:
                case LFColumnType.Timer1:
                case LFColumnType.Timer2:
                case LFColumnType.Timer3:
                case LFColumnType.CurrentStateDuration:
                case LFColumnType.RetentionMinimumDate:
                    break;
                case LFColumnType.RetentionType:
                    // A boxed int is accepted as well as the enum itself, because unboxing an int
                    // to an int-based enum succeeds.
                    if (data is int || data is Lf.Records.RetentionType)
                    {
                        var r = (Lf.Records.RetentionType)data;
                        switch (r)
                        {
                            case Lf.Records.RetentionType.Unknown: data = "Unknown"; break;
                            case Lf.Records.RetentionType.Event: data = "Event"; break;
                            case Lf.Records.RetentionType.Time: data = "Time"; break;
                            case Lf.Records.RetentionType.Time_Event: data = "Time/Event"; break;
                            case Lf.Records.RetentionType.Superseded: data = "Superseded"; break;
                            case Lf.Records.RetentionType.Disposition_Action: data = "Disposition Action"; break;
                            case Lf.Records.RetentionType.Interval: data = "Interval"; break;
                            case Lf.Records.RetentionType.Interval_Event: data = "Interval/Event"; break;
                            // Values outside the named cases become an empty string, not a number.
                            default: data = string.Empty; break;
                        }
                    }
                    break;
                case LFColumnType.RetentionYears:
                    break;
                case LFColumnType.RetentionAction:
                    if (data is int || data is Lf.Records.DispositionType)
                    {
                        var r = (Lf.Records.DispositionType)data;
                        switch (r)
                        {
                            case Lf.Records.DispositionType.Accession: data = "Accession"; break;
                            case Lf.Records.DispositionType.Destroy: data = "Destroy"; break;
                            case Lf.Records.DispositionType.None: data = "None"; break;
                            default: data = string.Empty; break;
                        }
                    }
                    break;
                case LFColumnType.HasFullTextSearchOverlay:
                case LFColumnType.ThumbnailId:
                    break;
                case LFColumnType.OcrState:
                    if (data is int || data is Lf.OcrState)
                    {
                        var r = (Lf.OcrState)data;
                        switch (r)
                        {
                            case Lf.OcrState.None: data = "None"; break;
                            case Lf.OcrState.Some: data = "Some"; break;
                            case Lf.OcrState.All: data = "All"; break;
                            default: data = string.Empty; break;
                        }
                    }
                    break;
                case LFColumnType.EntryType:
                    // An int is first converted to EntryType so that the next check handles both
                    // forms through EnumRA.ParseEntryType.
                    if (data is int)
                        data = (Lf.EntryType)data;
                    if (data is Lf.EntryType)
                    {
                        var type = (Lf.EntryType)data;
                        data = EnumRA.ParseEntryType(type);
                    }
                    break;
                case LFColumnType.UserOrGroupRights:
                    // Rights are turned into a "|"-joined list of short names taken from
                    // LFAccessRight after conversion by EnumRA.FromRA. For example, two set flags
                    // give "x|y" with their two short names.
                    if (data is Lf.EntryRights)
                    {
                        var rights = (Lf.EntryRights)data;
                        var convertedRights = EnumRA.FromRA(rights);
                        var convertedList = new List<string>();
                        // Enum.GetValues lists aliased members once per name, so this set stops
                        // one value's name from being added twice.
                        var addedRights = new HashSet<LFAccessRight>();
                        foreach (LFAccessRight right in Enum.GetValues(typeof(LFAccessRight)))
                        {
                            switch (right)
                            {
                                // All and None are skipped, because HasFlag(None) is true for any
                                // value and All would add a combined name.
                                case LFAccessRight.All:
                                case LFAccessRight.None:
                                    continue;
                            }
                            if (convertedRights.HasFlag(right) && addedRights.Add(right))
                            {
                                convertedList.Add(right.GetShortName());
                            }
                        }
                        data = string.Join("|", convertedList);
                    }
                    break;
                default:
                    break;
            }
            // Runs after the switch, so a SID from any column is returned as its SDDL string.
            if (data is SecurityIdentifier)
            {
                data = ((SecurityIdentifier)data).Value;
            }
            else if (data is DateTime)
            {
                var dt = (DateTime)data;
                // Only an Unspecified kind is changed, and it is set to Local. Utc and Local
                // values are left as they are.
                if (dt.Kind == DateTimeKind.Unspecified) data = DateTime.SpecifyKind((DateTime)data, DateTimeKind.Local);
            }
            return data;
        }

        #region LFEntryListing

        /// <summary>
        /// Returns null when the rights column has no value. Otherwise it returns the OR of each
        /// recognised flag in the raw rights, which is LFAccessRight.None when none match.
        /// </summary>
        public override LFAccessRight? GetAccessRightOfRow(int row)
        {
            var column = Lf.SystemColumn.UserOrGroupRights;
            // The raw datum is read here, not GetDatumByColType, because that method would turn
            // the rights into a string.
            var datum = Listing.GetDatum(row, column);
            if (datum == null || datum is DBNull) return null;
            var rights = (Lf.EntryRights)datum;
            var result = LFAccessRight.None;
            // Each defined EntryRights member is checked on its own and mapped case by case to the
            // LFAccessRight of the same name. Members with no case add nothing.
            foreach (Lf.EntryRights right in Enum.GetValues(typeof(Lf.EntryRights)))
            {
                // Skips any member whose bits include all of All's bits, so a composite value
                // cannot set every flag at once.
                if (right.HasFlag(Lf.EntryRights.All)) continue;
                // HasFlag is true when all of that member's bits are present in the row's rights.
                if (!rights.HasFlag(right)) continue;
                switch (right)
                {
                    case Lf.EntryRights.CreateEntryAccess: result |= LFAccessRight.CreateEntryAccess; break;
                    case Lf.EntryRights.SetCurrentVersion: result |= LFAccessRight.SetCurrentVersion; break;
                    case Lf.EntryRights.Read: result |= LFAccessRight.Read; break;
                    case Lf.EntryRights.ModifyData: result |= LFAccessRight.ModifyData; break;
                    case Lf.EntryRights.ModifyEntryPage: result |= LFAccessRight.ModifyEntryPage; break;
                    case Lf.EntryRights.ModifyFieldValues: result |= LFAccessRight.ModifyFieldValues; break;
                    case Lf.EntryRights.ModifyTags: result |= LFAccessRight.ModifyTags; break;
                    case Lf.EntryRights.ModifyTemplate: result |= LFAccessRight.ModifyTemplate; break;
                    case Lf.EntryRights.ModifyFormat: result |= LFAccessRight.ModifyFormat; break;
                    case Lf.EntryRights.ModifyOtherVersions: result |= LFAccessRight.ModifyOtherVersions; break;
                    case Lf.EntryRights.Attach: result |= LFAccessRight.Attach; break;
                    case Lf.EntryRights.ModifyFolderContent: result |= LFAccessRight.ModifyFolderContent; break;
                    case Lf.EntryRights.Annotate: result |= LFAccessRight.Annotate; break;
                    case Lf.EntryRights.Activity: result |= LFAccessRight.Activity; break;
                    case Lf.EntryRights.RenameEntry: result |= LFAccessRight.RenameEntry; break;
                    case Lf.EntryRights.Delete: result |= LFAccessRight.Delete; break;
                    case Lf.EntryRights.Redact: result |= LFAccessRight.Redact; break;
                    case Lf.EntryRights.WebLinkAccess: result |= LFAccessRight.WebLinkAccess; break;
                    case Lf.EntryRights.MailAccess: result |= LFAccessRight.MailAccess; break;
                    case Lf.EntryRights.BrowseDirectoryAccess: result |= LFAccessRight.BrowseDirectoryAccess; break;
                    case Lf.EntryRights.KeywordListAccess: result |= LFAccessRight.KeywordListAccess; break;
                    case Lf.EntryRights.QueryAccess: result |= LFAccessRight.QueryAccess; break;
                    case Lf.EntryRights.SharedSearchAccess: result |= LFAccessRight.SharedSearchAccess; break;
                    case Lf.EntryRights.CreateDocFromTemplateAccess: result |= LFAccessRight.CreateDocFromTemplateAccess; break;
                    case Lf.EntryRights.View: result |= LFAccessRight.View; break;
                }
            }
            return result;
        }

        #endregion
    }
}
