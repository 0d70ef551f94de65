using System;
using System.Collections.Generic;

namespace Obnevio
{
    /// <summary>What happens to a holiday that falls on a weekend day.</summary>
    public enum WeekendAction
    {
        Ignore,
        NextBusinessDay,
        PreviousBusinessDay,
    }

    /// <summary>How a holiday's date is found in a year.</summary>
    public enum StartType
    {
        /// <summary>No yearly rule: on its Date only.</summary>
        Zero,

        /// <summary>Every year on DayOfMonth of Month.</summary>
        Absolute,

        /// <summary>Every year on the Occurrence-th DayOfWeek of Month.</summary>
        First,

        /// <summary>Every year on the last DayOfWeek of Month.</summary>
        Last,

        /// <summary>Once, on its Date.</summary>
        One,
    }

    /// <summary>
    /// A holiday of the calendar: a rule that gives its first day in a year, and how many days it lasts.
    /// A holiday with TiedToWhich falls on the first TiedDayOfWeek after (TieDirection &gt;= 0) or
    /// before the holiday of that name. A holiday made with the empty constructor is the one day
    /// given by Date.
    /// </summary>
    public class Holiday
    {
        public Holiday()
        {
            this.Duration = 1;
        }

        public Holiday(string name, bool official, int duration, bool ignore, WeekendAction weekendAction, StartType startType,
            int dayOfMonth, int month, int dayOfWeek, int occurrence, string tiedToWhich, int tieDirection, int tiedDayOfWeek, DateTime date)
        {
            this.Name = name;
            this.Official = official;
            this.Duration = duration;
            this.Ignore = ignore;
            this.WeekendAction = weekendAction;
            this.StartType = startType;
            this.DayOfMonth = dayOfMonth;
            this.Month = month;
            this.DayOfWeek = (DayOfWeek)dayOfWeek;
            this.Occurrence = occurrence;
            this.TiedToWhich = tiedToWhich;
            this.TieDirection = tieDirection;
            this.TiedDayOfWeek = (DayOfWeek)tiedDayOfWeek;
            this.Date = date;
        }

        public string Name { get; private set; }

        public bool Official { get; private set; }

        /// <summary>Days the holiday lasts; less than one counts as one.</summary>
        public int Duration { get; private set; }

        /// <summary>An ignored holiday is never a day off.</summary>
        public bool Ignore { get; private set; }

        public WeekendAction WeekendAction { get; private set; }

        public StartType StartType { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>1 to 12.</summary>
        public int Month { get; private set; }

        public DayOfWeek DayOfWeek { get; private set; }

        /// <summary>1 for the first such weekday of the month, 2 for the second...</summary>
        public int Occurrence { get; private set; }

        public string TiedToWhich { get; private set; }

        public int TieDirection { get; private set; }

        public DayOfWeek TiedDayOfWeek { get; private set; }

        public DateTime Date { get; set; }

        /// <summary>A holiday given by a custom formula, which this calendar does not evaluate: it never falls.</summary>
        public bool IsCustomFormula { get; set; }

        public string CustomFormula { get; set; }

        /// <summary>
        /// The first day of the holiday in the year, before the weekend action, or null when the rule
        /// gives none. Tied holidays are looked up in the list by name.
        /// </summary>
        internal DateTime? GetStart(int year, IList<Holiday> calendar, int depth)
        {
            if (this.IsCustomFormula || depth > calendar.Count)
                return null;
            if (!string.IsNullOrEmpty(this.TiedToWhich))
            {
                foreach (Holiday other in calendar)
                {
                    if (other != this && string.Equals(other.Name, this.TiedToWhich, StringComparison.OrdinalIgnoreCase))
                    {
                        DateTime? anchor = other.GetStart(year, calendar, depth + 1);
                        if (!anchor.HasValue)
                            return null;
                        int step = this.TieDirection >= 0 ? 1 : -1;
                        DateTime tied = anchor.Value.AddDays(step);
                        while (tied.DayOfWeek != this.TiedDayOfWeek)
                            tied = tied.AddDays(step);
                        return tied;
                    }
                }
                return null;
            }
            switch (this.StartType)
            {
                case StartType.Absolute:
                    if (this.Month < 1 || this.Month > 12 || this.DayOfMonth < 1)
                        return null;
                    return new DateTime(year, this.Month, Math.Min(this.DayOfMonth, DateTime.DaysInMonth(year, this.Month)));
                case StartType.First:
                    if (this.Month < 1 || this.Month > 12 || this.Occurrence < 1)
                        return null;
                    DateTime first = new DateTime(year, this.Month, 1);
                    DateTime nth = first.AddDays(((int)this.DayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7 * (this.Occurrence - 1));
                    return nth.Month == this.Month ? nth : (DateTime?)null;
                case StartType.Last:
                    if (this.Month < 1 || this.Month > 12)
                        return null;
                    DateTime last = new DateTime(year, this.Month, DateTime.DaysInMonth(year, this.Month));
                    return last.AddDays(-(((int)last.DayOfWeek - (int)this.DayOfWeek + 7) % 7));
                default:
                    return this.Date.Year == year ? this.Date.Date : (DateTime?)null;
            }
        }
    }

    /// <summary>
    /// A date seen through a work calendar: the weekend days and the holidays decide whether it is a
    /// work day, and business days are counted over work days only. Time of day is kept.
    /// </summary>
    public class XDateTime
    {
        private readonly List<DayOfWeek> weekends;
        private readonly List<Holiday> holidays;

        public XDateTime(DateTime date, List<DayOfWeek> weekends, List<Holiday> holidays)
        {
            this.Date = date;
            this.weekends = weekends ?? new List<DayOfWeek>();
            this.holidays = holidays ?? new List<Holiday>();
        }

        public DateTime Date { get; set; }

        /// <summary>True when a holiday (not ignored) covers the day.</summary>
        public bool IsHoliday
        {
            get { return this.IsHolidayOn(this.Date.Date); }
        }

        public bool IsWorkDay
        {
            get { return this.IsWorkDayOn(this.Date.Date); }
        }

        /// <summary>The first work day after Date, at the same time of day.</summary>
        public DateTime NextBusinessDay()
        {
            DateTime day = this.Date.AddDays(1);
            while (!this.IsWorkDayOn(day.Date))
                day = day.AddDays(1);
            return day;
        }

        /// <summary>Moves Date forward by that many work days.</summary>
        public void AddBusinessDays(int days)
        {
            for (int i = 0; i < days; i++)
                this.Date = this.NextBusinessDay();
        }

        private bool IsWorkDayOn(DateTime day)
        {
            return !this.weekends.Contains(day.DayOfWeek) && !this.IsHolidayOn(day);
        }

        private bool IsHolidayOn(DateTime day)
        {
            foreach (Holiday holiday in this.holidays)
            {
                if (holiday.Ignore)
                    continue;
                // A holiday that started late in the previous year may still run.
                for (int year = day.Year - 1; year <= day.Year; year++)
                {
                    DateTime? start = holiday.GetStart(year, this.holidays, 0);
                    if (!start.HasValue)
                        continue;
                    DateTime first = this.Observe(start.Value, holiday.WeekendAction);
                    if (day >= first && day < first.AddDays(Math.Max(1, holiday.Duration)))
                        return true;
                }
            }
            return false;
        }

        // Moves a holiday that falls on a weekend day to the next or previous non-weekend day.
        private DateTime Observe(DateTime start, WeekendAction action)
        {
            if (action == WeekendAction.Ignore || this.weekends.Count >= 7)
                return start;
            int step = action == WeekendAction.NextBusinessDay ? 1 : -1;
            while (this.weekends.Contains(start.DayOfWeek))
                start = start.AddDays(step);
            return start;
        }
    }
}
