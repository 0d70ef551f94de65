using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime.Searching;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Database
{
    /// <remarks>This class is not thread safe.</remarks>
    internal abstract class SearchQueryBase : DbHelper
    {
        #region Constructors

        public SearchQueryBase()
        {
            localDate = DateTime.Now;
        }

        #endregion Constructors

        #region Properties

        public System.DateTime LocalDate
        {
            get
            {
                return localDate;
            }
            set
            {
                localDate = value;
            }
        }

        private System.DateTime localDate;

        private Dictionary<int, bool> workflowAuthorizationCache = new Dictionary<int, bool>();

        public System.TimeZoneInfo TimeZone
        {
            get;

            set;
        }

        public System.Globalization.CultureInfo LocalCulture
        {
            get;

            set;
        }

        /// <summary>
        /// Derived queries can rename the search id parameter; ProcessInnerParameters binds it
        /// under this name plus the "_1" or "_2" suffix, so the SQL text must use the same name.
        /// </summary>
        protected virtual string SearchIdParameterName
        {
            get { return "search_id"; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Appends nothing when value is null or empty, so callers must bind the matching parameter
        /// only under the same condition. The parameter gets "_postFix" appended, for example
        /// "entry_name" with 2 becomes "entry_name_2".
        /// </summary>
        internal static void AppendLikeableStringParameter(StringBuilder query, string value, int postFix, string tableAlias, string columnName, string parameterName, bool addAnd = true)
        {
            string reference = string.Format("{0}.{1}", tableAlias, columnName);
            parameterName = string.Format("{0}_{1}", parameterName, postFix.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(value))
            {
                if (addAnd)
                {
                    query.AppendFormat(" and");
                }
                // On Oracle both sides are lowered so the like match ignores case; other databases
                // compare the column as it is.
                if (CommandBuilder.UsingOracleDb)
                {
                    query.AppendFormat(" lower({0}) like lower({1}) ", reference, CommandBuilder.CreateProcedureParameterName(parameterName));
                }
                else
                {
                    query.AppendFormat(" {0} like {1} ", reference, CommandBuilder.CreateProcedureParameterName(parameterName));
                }
            }
        }

        /// <summary>
        /// Generates portion of query that is used to filter by filter options
        /// looks at the filter options to decide if corresponding start time
        /// query should be added to the given query.
        ///
        /// parameter tableAlias is used for by inheritors of this class, which contain join clauses.
        /// </summary>
        /// <param name="query">The query to append.</param>
        /// <param name="searchOptions">The search options that might contain search filter for start times.</param>
        /// <param name="tableAlias">The table alias used for joins.</param>
        protected static void AppendStartTimeQuery(StringBuilder query, FilterOptions searchOptions, int postFix, string tableAlias = "SS", string columnName = "start_time", string parameterName = "start_time")
        {
            string columnReference = string.Format("{0}.{1}", tableAlias, columnName);
            parameterName = string.Format("{0}_{1}", parameterName, postFix.ToString(CultureInfo.InvariantCulture));
            // The start time parameters become "min_start_time_1" and "max_start_time_1" for
            // postFix 1, matching the names bound in ProcessInnerParameters.
            AppendTimeQuery(query, columnReference, parameterName, searchOptions.MinStartTime, searchOptions.MaxStartTime);
        }

        /// <summary>
        /// Generates portion of query that is used to filter by filter options
        /// looks at the filter options to decide if corresponding status time
        /// query should be added to the given query.
        ///
        /// parameter tableAlias is used for by inheritors of this class, which contain join clauses.
        /// </summary>
        /// <param name="query">The query to append.</param>
        /// <param name="searchOptions">The search options that might contain search filter for status times.</param>
        /// <param name="tableAlias">The table alias used for joins.</param>
        protected static void AppendStatusTimeQuery(StringBuilder query, FilterOptions searchOptions, int postFix, string tableAlias = "SS", string columnName = "status_time", string parameterName = "status_time")
        {
            string columnReference = string.Format("{0}.{1}", tableAlias, columnName);
            // The postFix is formatted with the current culture here, unlike the invariant
            // formatting used for start times and in ConstructParam.
            parameterName = string.Format("{0}_{1}", parameterName, postFix);
            AppendTimeQuery(query, columnReference, parameterName, searchOptions.MinStatusTime, searchOptions.MaxStatusTime);
        }

        protected virtual void ValidateInput(FilterOptions options)
        {
        }

        /// <summary>
        /// Fills LocalCulture and TimeZone from the current thread and machine when unset, and
        /// keeps them set afterwards. It rewrites the min and max values on options in place, so it
        /// must run before ProcessParameters reads them.
        /// </summary>
        protected virtual void ProcessDateTimeFilterOptions(FilterOptions options)
        {
            if (LocalCulture == null)
            {
                LocalCulture = CultureInfo.CurrentCulture;
            }
            if (TimeZone == null)
            {
                TimeZone = TimeZoneInfo.Local;
            }
            // Start times are handled first and status times second; each call reads and writes
            // only its own pair of options.
            AddDateTimeParameters(options, true, localDate, LocalCulture, TimeZone);
            AddDateTimeParameters(options, false, localDate, LocalCulture, TimeZone);
        }

        /// <summary>
        /// The same parameter set is bound twice, with suffixes 1 and 2, so a query text may use
        /// each filter in two places, each place under its own name.
        /// </summary>
        protected virtual void ProcessParameters(FilterOptions searchOptions, DbCommand command)
        {
            ProcessInnerParameters(searchOptions, command, 1);
            ProcessInnerParameters(searchOptions, command, 2);
        }

        protected void ProcessInnerParameters(FilterOptions searchOptions, DbCommand command, int postFix)
        {
            CommandBuilder.AddParameterValue(command, ConstructParam(SearchIdParameterName, postFix), searchOptions.SearchId);
            // When none of the three flags is set nothing is bound. When any flag is set, only the
            // flags that are true are bound; a flag that is false is skipped, not bound as false.
            if ((!searchOptions.HasErrors.HasValue) && (!searchOptions.HasWarnings.HasValue) && (!searchOptions.HasInformations.HasValue)) { }
            else
            {
                bool hasErrors = searchOptions.HasErrors.GetValueOrDefault(false);
                bool hasWarnings = searchOptions.HasWarnings.GetValueOrDefault(false);
                bool hasInformations = searchOptions.HasInformations.GetValueOrDefault(false);
                if (hasErrors)
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("has_errors", postFix), hasErrors);
                }
                if (hasWarnings)
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("has_warnings", postFix), hasWarnings);
                }
                if (hasInformations)
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("has_informations", postFix), hasInformations);
                }
            }

            if (!string.IsNullOrEmpty(searchOptions.WorkflowName))
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("workflow_name", postFix), FuzzyIt(searchOptions.WorkflowName));
            }

            if (!string.IsNullOrEmpty(searchOptions.WorkflowRule))
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("workflow_rule", postFix), FuzzyIt(searchOptions.WorkflowRule));
            }

            if (!string.IsNullOrEmpty(searchOptions.WorkflowUser))
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("workflow_user", postFix), FuzzyIt(searchOptions.WorkflowUser));
            }

            // A WorkflowVersion of -1 is treated like null and binds no version parameter.
            if (((searchOptions.WorkflowVersion != null) && (searchOptions.WorkflowVersion != -1)))
            { // In the Code Activity case, WorkflowVersion should be -1 and will always
              // be ignored.
                CommandBuilder.AddParameterValue(command, ConstructParam("version", postFix), searchOptions.WorkflowVersion);
            }

            if (searchOptions.MinStatusTime.HasValue)
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("min_status_time", postFix), searchOptions.MinStatusTime);
            }

            if (searchOptions.MaxStatusTime.HasValue)
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("max_status_time", postFix), searchOptions.MaxStatusTime);
            }

            if (searchOptions.MinStartTime.HasValue)
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("min_start_time", postFix), searchOptions.MinStartTime);
            }

            if (searchOptions.MaxStartTime.HasValue)
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("max_start_time", postFix), searchOptions.MaxStartTime);
            }

            if (!string.IsNullOrEmpty(searchOptions.ActivityName))
            {
                var activityName = FixUpActivityName(searchOptions.ActivityName);
                CommandBuilder.AddParameterValue(command, ConstructParam("activity_name", postFix), FuzzyIt(activityName));
            }

            // The entry id bounds are bound only as a pair; a single min or max entry id on its
            // own is dropped.
            if (searchOptions.MinEntryId != null && searchOptions.MaxEntryId != null
                || !string.IsNullOrEmpty(searchOptions.EntryPath)
                || !string.IsNullOrEmpty(searchOptions.EntryName)
                || !string.IsNullOrEmpty(searchOptions.Repository)
                || !string.IsNullOrEmpty(searchOptions.Server))
            {
                if (searchOptions.MinEntryId != null && searchOptions.MaxEntryId != null)
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("min_entry_id", postFix), searchOptions.MinEntryId);
                    CommandBuilder.AddParameterValue(command, ConstructParam("max_entry_id", postFix), searchOptions.MaxEntryId);
                }
                if (!string.IsNullOrEmpty(searchOptions.EntryPath))
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("entry_path", postFix), FuzzyIt(searchOptions.EntryPath));
                }
                if (!string.IsNullOrEmpty(searchOptions.EntryName))
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("entry_name", postFix), FuzzyIt(searchOptions.EntryName));
                }
                if (!string.IsNullOrEmpty(searchOptions.Repository))
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("repository_name", postFix), FuzzyIt(searchOptions.Repository));
                }
                if (!string.IsNullOrEmpty(searchOptions.Server))
                {
                    CommandBuilder.AddParameterValue(command, ConstructParam("server_name", postFix), FuzzyIt(searchOptions.Server));
                }
            }

            if (!string.IsNullOrEmpty(searchOptions.UserDataName))
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("user_data_name", postFix), FuzzyIt(searchOptions.UserDataName));
            }
            if (!string.IsNullOrEmpty(searchOptions.UserDataValue))
            {
                CommandBuilder.AddParameterValue(command, ConstructParam("user_data_value", postFix), FuzzyIt(searchOptions.UserDataValue));
            }

            if (searchOptions.BusinessProcess != null)
            {
                BusinessProcessSearchQueryHelper.ProcessParameters(searchOptions.BusinessProcess, command, postFix);
            }
        }

        /// <summary>
        /// Keeps '*' wildcards through CodeIdentifier.MakeValid, which would otherwise change them.
        /// Leading and trailing stars are put back at the ends. Inner stars go back at their old
        /// indices less the leading star, which assumes MakeValid drops only the stars. On any
        /// exception the input is logged and returned as it was.
        /// </summary>
        private string FixUpActivityName(string activityName)
        {
            try
            {
                // We need to know the position of the * chars so that
                // we can add back after we have fixed them up.
                List<int> starPositions = new List<int>();

                // First find the position of all * chars in the filter.
                int pos = activityName.IndexOf('*');
                bool hasLeadingStar = false;    // Does the filter have a leading star
                bool hasTrailingStar = false;   // Does the filter have a trailing star

                while (pos != -1)
                {
                    // See if it's a leading star
                    if (pos == 0)
                    {
                        hasLeadingStar = true;
                    }
                    else if (pos == activityName.Length - 1)
                    {
                        hasTrailingStar = true;
                    }
                    else
                    {
                        starPositions.Add(hasLeadingStar ? pos - 1 : pos);
                    }

                    // Where will we look for another star
                    if (pos < activityName.Length - 1)
                    {
                        pos = activityName.IndexOf('*', pos + 1);
                    }
                    else
                    {
                        // end of string.
                        starPositions.Add(pos);
                        pos = -1;
                    }
                }

                // Now the string should have the * chars fixed up. This means
                // that wildcards in the filter from designer will be removed.
                string filter = CodeIdentifier.MakeValid(activityName);

                // Add back the wildcards
                for (int i = 0; i < starPositions.Count; ++i)
                {
                    // An index past the end of the fixed-up filter is skipped rather than throwing
                    // from Insert.
                    if (filter.Length >= starPositions[i])
                    {
                        filter = filter.Insert(starPositions[i], "*");
                    }
                }

                if (hasLeadingStar)
                {
                    filter = "*" + filter;
                }
                if (hasTrailingStar)
                {
                    filter = filter + "*";
                }

                return filter;
            }
            catch (Exception e)
            {
                WfLog.HandleException(e, "Communication");
            }

            return activityName;
        }

        /// <summary>
        /// For example ("version", 2) gives "version_2"; the number is formatted with the invariant
        /// culture so the name is the same in every locale.
        /// </summary>
        internal static string ConstructParam(string sqlElement, int num)
        {
            return string.Format("{0}_{1}", sqlElement, num.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Updates the <paramref name="options"/> so that date times are set to time zone of database filer.
        /// </summary>
        /// <param name="options">Options that contain the min and max value to update</param>
        /// <param name="localDate">The current local date</param>
        /// <param name="cultureInfo"> user's culture info</param>
        /// <param name="timeZone">user's time zone info</param>
        /// <param name="startTime">Determines if to update start time or status time</param>
        /// <remarks>
        /// Note that when style is of single value type, that is more, less, equal
        /// the output will have a value not a range.
        /// </remarks>
        private static void AddDateTimeParameters(FilterOptions options, bool startTime, DateTime localDate, CultureInfo cultureInfo, TimeZoneInfo timeZone)
        {
            DateTimeStyle style = startTime ? options.StartTimeStyle : options.StatusTimeStyle;
            DateTime? minValue = startTime ? options.MinStartTime : options.MinStatusTime;
            DateTime? maxValue = startTime ? options.MaxStartTime : options.MaxStatusTime;
            DateTimeUnit withinLastUnit = startTime ? options.StartTimeWithinLastUnit : options.StatusTimeWithinLastUnit;
            int withinLastValue = startTime ? options.StartTimeWithinLastValue : options.StatusTimeWithinLastValue;

            // The values are passed by ref, so a range style such as Today replaces whatever min
            // and max the user sent.
            AdjustDateTime(localDate, cultureInfo, timeZone, style, ref minValue, ref maxValue, withinLastUnit, withinLastValue);

            if (startTime)
            {
                options.MinStartTime = minValue;
                options.MaxStartTime = maxValue;
            }
            else
            {
                options.MinStatusTime = minValue;
                options.MaxStatusTime = maxValue;
            }
        }

        /// <summary>
        /// Update date time values stored on search <paramref name="data"/> so that it is applicable for
        /// filtering on database filter.
        /// </summary>
        /// <param name="query">Query containing information about local dates, culture and time zone</param>
        /// <param name="data">Search data that will be updated to contain correct information</param>
        internal static void AdjustDateTime(SearchQueryBase query, SearchFilterDateData data)
        {
            DateTime? minTime = data.MinTime;
            DateTime? maxTime = data.MaxTime;
            AdjustDateTime(query.LocalDate, query.LocalCulture, query.TimeZone, data.Style, ref minTime, ref maxTime, data.WithinLastUnit, data.WithinLastValue);
            data.MinTime = minTime;
            data.MaxTime = maxTime;
        }

        /// <summary>
        /// Adjusts the time values so that time range returned by reading the return value is adjusted to
        /// server time, if values are given in other than server time. For example if user input is 
        /// START_TIME TODAY in Central Standard time zone and server is in Pacific Standard time zone,
        /// the search must return workflows that has started between 2017.11.09 3:00AM PST to 2017.11.10 2:59AM PST.
        /// </summary>
        /// <param name="localDate">Current Local Date</param>
        /// <param name="cultureInfo">The user culture info</param>
        /// <param name="timeZone">The time zone for the user</param>
        /// <param name="style">The style used for filtering</param>
        /// <param name="minValue">The min value of the style</param>
        /// <param name="maxValue">The max value of the style</param>
        /// <param name="withinLastUnit">In the case of within last filter options, the unit component of the value </param>
        /// <param name="withinLastValue">In the case of within last filter option, the actual value component.</param>
        /// <remarks>This is a helper method. Use other non static method to do what is described above.</remarks>
        internal static void AdjustDateTime(DateTime localDate, CultureInfo cultureInfo, 
            TimeZoneInfo timeZone, DateTimeStyle style, ref DateTime? minValue, 
            ref DateTime? maxValue, DateTimeUnit withinLastUnit, int withinLastValue)
        {
            // Relative styles compute the range from localDate and then convert it from timeZone
            // to UTC at the end. Styles that set adjustTimeZone to false take the values as
            // already in UTC.
            DateTime minUtc, maxUtc;
            bool adjustTimeZone = true;
            switch (style)
            {
                case DateTimeStyle.Today:
                    CommonWorkflowSR.Specialized.CacluateToday(localDate, out minUtc, out maxUtc);
                    minValue = minUtc;
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.SinceYesterday:
                    CommonWorkflowSR.Specialized.CacluateSinceYesterday(localDate, out minUtc, out maxUtc);
                    minValue = minUtc;
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.ThisWeek:
                    CommonWorkflowSR.Specialized.CalculateWeekToDate(localDate, cultureInfo.DateTimeFormat.FirstDayOfWeek, out minUtc, out maxUtc);
                    minValue = minUtc;
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.LastWeek:
                    CommonWorkflowSR.Specialized.CalculateWeekToDate(localDate, cultureInfo.DateTimeFormat.FirstDayOfWeek, out minUtc, out maxUtc);
                    // LastWeek keeps the end of the current week to date and moves only the start
                    // back seven days, so the range spans about the last week and a half.
                    minValue = minUtc.AddDays(-7);
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.ThisMonth:
                    CommonWorkflowSR.Specialized.CalculateMonthToDate(localDate, cultureInfo.Calendar, out minUtc, out maxUtc);
                    minValue = minUtc;
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.LastMonth:
                    CommonWorkflowSR.Specialized.CalculateMonthToDate(localDate, cultureInfo.Calendar, out minUtc, out maxUtc);
                    // LastMonth likewise moves only the start back one month and keeps the current
                    // month's end.
                    minValue = minUtc.AddMonths(-1);
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.LaterThanOrEqualTo:
                    // Only a single bound is kept, carried in maxValue with minValue cleared;
                    // AppendTimeQuery then emits a "<" test on the max parameter. When neither
                    // value is set, the current UTC time is used.
                    if (!maxValue.HasValue && minValue.HasValue)
                    {
                        maxValue = minValue;
                        minValue = null;
                    }
                    else if (minValue.HasValue)
                    { 
                        minValue = null;
                    }
                    else if (!maxValue.HasValue)
                    {
                        maxValue = DateTime.UtcNow;
                    }
                    adjustTimeZone = false;
                    break;
                case DateTimeStyle.EarlierThanOrEqualTo:
                    adjustTimeZone = false;
                    // Only a single bound is kept, carried in minValue with maxValue cleared,
                    // which AppendTimeQuery turns into a ">" test that also matches NULL. When
                    // neither value is set, the current UTC time is used.
                    if (!minValue.HasValue && maxValue.HasValue)
                    {
                        minValue = maxValue;
                        maxValue = null;
                    }
                    else if (maxValue.HasValue)
                    {
                        maxValue = null;
                    }
                    else if (!minValue.HasValue)
                    {
                        minValue = DateTime.UtcNow;
                    }
                    break;
                case DateTimeStyle.Exactly:
                    if (minValue.HasValue)
                    {
                        // A UTC value is turned into the user's local day before the whole-day
                        // range is built. A value of another kind is cut to its date, and its time
                        // part is dropped.
                        DateTime localValue = minValue.Value.Date;
                        if (minValue.Value.Kind == DateTimeKind.Utc)
                        {
                            localValue = TimeZoneInfo.ConvertTimeFromUtc(minValue.Value, timeZone);
                        }
                        CommonWorkflowSR.Specialized.CacluateToday(localValue, out minUtc, out maxUtc);
                    }
                    else
                    {
                        CommonWorkflowSR.Specialized.CacluateToday(localDate, out minUtc, out maxUtc);
                    }
                    minValue = minUtc;
                    maxValue = maxUtc;
                    break;
                case DateTimeStyle.Between:
                    adjustTimeZone = false;
                    // With no bounds Between falls back to today in the user's zone and is then
                    // converted. With one bound it becomes a one day window from that bound, for
                    // example a min of 10:00 gives a max of 10:00 the next day.
                    if (!minValue.HasValue && !maxValue.HasValue)
                    {
                        CommonWorkflowSR.Specialized.CacluateToday(localDate, out minUtc, out maxUtc);
                        minValue = minUtc;
                        maxValue = maxUtc;
                        adjustTimeZone = true;
                    }
                    else if (!minValue.HasValue)
                    {
                        minValue = maxValue.Value.AddDays(-1);
                    }
                    else if (!maxValue.HasValue)
                    {
                        maxValue = minValue.Value.AddDays(1);
                    }
                    break;
                case DateTimeStyle.WithinLast:
                    // The end is now, in UTC; the start is now minus the amount. For example Week
                    // with a value of 2 subtracts 14 days. An unknown unit leaves the start equal
                    // to the end.
                    DateTime withinLastMax = TimeZoneInfo.ConvertTimeToUtc(localDate, timeZone);
                    maxValue = withinLastMax;
                    adjustTimeZone = false;

                    if(withinLastUnit == DateTimeUnit.Day)
                    {
                        withinLastMax = withinLastMax.AddDays(-withinLastValue);
                    }
                    else if(withinLastUnit == DateTimeUnit.Week)
                    {
                        withinLastMax = withinLastMax.AddDays(-(7 * withinLastValue));
                    }
                    else if (withinLastUnit == DateTimeUnit.Month)
                    {
                        withinLastMax = withinLastMax.AddMonths(-withinLastValue);
                    }
                    else if (withinLastUnit == DateTimeUnit.Year)
                    {
                        withinLastMax = withinLastMax.AddYears(-withinLastValue);
                    }
                    else if (withinLastUnit == DateTimeUnit.Hour)
                    {
                        withinLastMax = withinLastMax.AddHours(-withinLastValue);
                    }
                    else if (withinLastUnit == DateTimeUnit.Minute)
                    {
                        withinLastMax = withinLastMax.AddMinutes(-withinLastValue);
                    }
                    else if (withinLastUnit == DateTimeUnit.Second)
                    {
                        withinLastMax = withinLastMax.AddSeconds(-withinLastValue);
                    }
                    else if (withinLastUnit == DateTimeUnit.Millisecond)
                    {
                        withinLastMax = withinLastMax.AddMilliseconds(-withinLastValue);
                    }

                    minValue = withinLastMax;
                    break;
            }
            if (adjustTimeZone)
            {
                if (minValue.HasValue)
                {
                    // A conversion failure, such as an invalid local time or a Kind that does not
                    // match timeZone, is logged with the value and zone. The unconverted value is
                    // then kept and the search goes on.
                    try
                    {
                        minValue = TimeZoneInfo.ConvertTimeToUtc(minValue.Value, timeZone);
                    }
                    catch (Exception e)
                    {
                        e.Data["Value"] = minValue.Value;
                        e.Data["TimeZone"] = timeZone.DisplayName;
                        e.Data["Kind"] = minValue.Value.Kind.ToString();
                        WfLog.HandleException(e, "Communication");
                    }

                }
                if (maxValue.HasValue)
                {
                    try
                    {
                        maxValue = TimeZoneInfo.ConvertTimeToUtc(maxValue.Value, timeZone);
                    }
                    catch (Exception e)
                    {
                        e.Data["Value"] = maxValue.Value;
                        e.Data["TimeZone"] = timeZone.DisplayName;
                        e.Data["Kind"] = maxValue.Value.Kind.ToString();
                        WfLog.HandleException(e, "Communication");
                    }
                }
            }
        }

        /// <summary>
        /// Emits nothing when both bounds are null, and adds " and " only when something follows.
        /// Both bounds give an inclusive between. Only min gives "&gt;" and, with includeNull, also
        /// matches NULL. Only max gives a plain "&lt;".
        /// </summary>
        internal static void AppendTimeQuery(StringBuilder query, string columnReference, string parameterName, DateTime? minTime, DateTime? maxTime, bool addAnd, bool includeNull)
        {
            // The prefix goes before the name, so "start_time_1" becomes "min_start_time_1",
            // matching the names bound in ProcessInnerParameters.
            string minParameterName = CommandBuilder.CreateProcedureParameterName(string.Format("{0}_{1}", "min", parameterName));
            string maxParameterName = CommandBuilder.CreateProcedureParameterName(string.Format("{0}_{1}", "max", parameterName));

            if (addAnd)
            {
                if (minTime.HasValue || maxTime.HasValue)
                {
                    query.Append(" and ");
                }
            }

            if (minTime.HasValue && maxTime.HasValue)
            {
                query.AppendFormat(" {0} between ", columnReference);
                query.Append(minParameterName);
                query.Append(" and ");
                query.Append(maxParameterName);
                query.Append(" ");
            }
            else if (minTime.HasValue)
            {
                if (includeNull)
                {
                    query.Append("(");
                }

                query.AppendFormat(" {0} > ", columnReference);
                query.Append(minParameterName);

                if (includeNull)
                {
                    query.Append(" or");
                    query.AppendFormat(" {0} is NULL) ", columnReference);
                }
                else
                {
                    query.Append(" ");
                }
            }
            else if (maxTime.HasValue)
            {
                query.AppendFormat(" {0} < ", columnReference);
                query.Append(maxParameterName);
                query.Append(" ");
            }
        }

        internal static void AppendTimeQuery(StringBuilder query, string columnReference, string parameterName, DateTime? minTime, DateTime? maxTime, bool addAnd)
        {
            AppendTimeQuery(query, columnReference, parameterName, minTime, maxTime, addAnd, true);
        }

        internal static void AppendTimeQuery(StringBuilder query, string columnReference, string parameterName, DateTime? minTime, DateTime? maxTime)
        {
            AppendTimeQuery(query, columnReference, parameterName, minTime, maxTime, true, true);
        }

        /// <summary>
        /// Converts wildcard characters of the filter value into SQL like pattern characters.
        /// </summary>
        internal static object FuzzyIt(string parameterValue)
        {
            // A null value is passed through so the caller's null binding behaves as it would
            // without this call.
            if (parameterValue == null)
            {
                return parameterValue;
            }

            StringBuilder builder = new StringBuilder();

            // '*' becomes the SQL "%" wildcard. '[', ']' and 'ĸ' become the one character wildcard
            // "_", so a bracket in the input is never read as a like character class.
            foreach (char c in parameterValue)
            {
                switch (c)
                {
                    case 'ĸ':
                        builder.Append("_");
                        break;

                    case '[':
                        builder.Append("_");
                        break;

                    case ']':
                        builder.Append("_");
                        break;

                    case '*':
                        builder.Append("%");
                        break;

                    default:
                        builder.Append(c);
                        break;
                }
            }

            return builder.ToString();
        }

        #endregion Methods
    }
}
