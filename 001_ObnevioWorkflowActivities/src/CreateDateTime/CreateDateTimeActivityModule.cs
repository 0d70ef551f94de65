/*
 * Turns one entry's token-bearing date, time and adjustment settings into a DateTime. GetDateTime
 * combines GetDate, which dispatches on the concrete date kind, with GetTime, which dispatches on
 * the time kind. Every text field is first resolved through the token service with the caller's
 * custom token dictionary and then parsed. ApplyAdjustments runs afterwards on that result and
 * treats a date part of 1/1/0001, which GetDateTime yields when no date is given, as today while
 * it does the arithmetic. Unknown date or time kinds raise NotSupportedException, and parse
 * failures propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public class CreateDateTimeActivityModule : IDisposable
    {
        public void Dispose()
        {
        }

        public DateTime GetDateTime(IDate date, ITime time, ITokenService tokenService, Activity activity,
                IDictionary<string, object> customTokens)
        {
            // A null date leaves default(DateTime), midnight of 1/1/0001, which ApplyAdjustments
            // later reads as "no date".
            DateTime dateTimeValue = date == null ? default(DateTime) : GetDate(date, tokenService, activity, customTokens);
            DateTime dateTime = dateTimeValue;
            if (time != null)
            {
                TimeSpan timeOfDay = GetTime(time, tokenService, activity, customTokens);
                // Because a TimeSpan is added instead of fields being set, a time beyond 24 hours
                // carries into the following day.
                dateTime = dateTime.Add(timeOfDay);
            }
            return dateTime;
        }

        public TimeSpan GetTime(ITime time, ITokenService tokenService, Activity activity, IDictionary<string, object> customTokens)
        {
            if (time is StringTime)
            {
                string timeString = (tokenService.ResolveTokens(activity, customTokens, ((StringTime)time).Time, true));
                // Parsed with the current culture; only the time of day is kept and any date in
                // the text is discarded.
                DateTime dateTimeValue = DateTime.Parse(timeString);
                return dateTimeValue.TimeOfDay;
            }
            else if (time is ComponentTime)
            {
                ComponentTime compTime = ((ComponentTime)time);
                string hours = tokenService.ResolveTokens(activity, customTokens, compTime.Hours, true);
                string minutes = tokenService.ResolveTokens(activity, customTokens, compTime.Minutes, true);
                string seconds = tokenService.ResolveTokens(activity, customTokens, compTime.Seconds, true);
                string designator = string.Empty;

                try
                {
                    // Hours, minutes and seconds are not range checked. The TimeSpan constructor
                    // folds overflow, so 25 hours becomes 1 day 1 hour.
                    int hoursInt = int.Parse(hours);
                    int minutesInt = int.Parse(minutes);
                    int secondsInt = int.Parse(seconds);

                    HourStyle hourStyle = compTime.HourStyle;
                    // The Token style resolves the designator text and compares it
                    // case-insensitively with the current UI culture's AM and PM strings. Anything
                    // else, including an empty result, is read as 24-hour time.
                    if (compTime.HourStyle == HourStyle.Token)
                    {
                        designator = tokenService.ResolveTokens(activity, customTokens, compTime.HourStyleText, true);
                        DateTimeFormatInfo format = CultureInfo.CurrentUICulture.DateTimeFormat;
                        if (string.Equals(designator, format.AMDesignator, StringComparison.InvariantCultureIgnoreCase))
                        {
                            hourStyle = HourStyle.Am;
                        }
                        else if (string.Equals(designator, format.PMDesignator, StringComparison.InvariantCultureIgnoreCase))
                        {
                            hourStyle = HourStyle.Pm;
                        }
                        else
                        {
                            hourStyle = HourStyle.TwentyFour;
                        }
                    }

                    // The 12-hour conversion turns 3 PM into 15 and leaves 12 PM at 12, while 12
                    // AM becomes 0 and 9 AM stays 9.
                    if ((hourStyle == HourStyle.Pm) && (hoursInt < 12))
                    {
                        hoursInt += 12;
                    }
                    else if ((hourStyle == HourStyle.Am) && (hoursInt >= 12))
                    {
                        hoursInt -= 12;
                    }

                    return new TimeSpan(hoursInt, minutesInt, secondsInt);

                }
                catch (Exception ex)
                {
                    // The raw resolved strings are attached to the exception's Data so the warning
                    // shows what failed to parse; throw; keeps the original stack trace.
                    ex.Data["Hours"] = hours;
                    ex.Data["Minutes"] = minutes;
                    ex.Data["Seconds"] = seconds;
                    ex.Data["Designator"] = designator;
                    ex.Data["HourStyle"] = compTime.HourStyle.ToString();
                    throw;
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public DateTime GetDate(IDate date, ITokenService tokenService, Activity activity, IDictionary<string, object> customTokens)
        {
            if (date is StringDate)
            {
                string dateString = tokenService.ResolveTokens(activity, customTokens, ((StringDate)date).Date, true);
                // Only the date part is kept; any time in the text is dropped.
                DateTime dateTimeValue = DateTime.Parse(dateString);
                return dateTimeValue.Date;
            }
            else if (date is NextDayOfWeekDate)
            {
                string dateString = tokenService.ResolveTokens(activity, customTokens, ((NextDayOfWeekDate)date).Date, true);
                DateTime dateTimeValue = DateTime.Parse(dateString);

                DateTime date2 = dateTimeValue.Date;
                DayOfWeek nextDay = ((NextDayOfWeekDate)date).NextDayOfWeek;
                int daysToAdd = 0;
                // same day of week, so go a full week ahead.
                if (nextDay == date2.DayOfWeek)
                {
                    daysToAdd = 7;
                }
                else
                {
                    // Days forward to the requested weekday, with Sunday as 0. From Wednesday (3)
                    // to Monday (1) gives (1 - 3 + 7) % 7 = 5.
                    daysToAdd = ((int)nextDay - (int)date2.DayOfWeek + 7) % 7;
                }

                date2 = date2.AddDays(daysToAdd);
                return date2;
            }
            else if (date is NextMonthDate)
            {
                string dateString = tokenService.ResolveTokens(activity, customTokens, ((NextMonthDate)date).Date, true);
                DateTime dateTimeValue = DateTime.Parse(dateString);
                DateTime date2 = dateTimeValue.Date;
                int nextMonth = ((NextMonthDate)date).NextMonth;
                int numMonthsToAdd = 0;
                // same month, so go a full year ahead.
                if (nextMonth == date2.Month)
                {
                    numMonthsToAdd = 12;
                }
                else
                {
                    // Months forward to the requested month. From March (3) to January (1) gives
                    // (1 - 3 + 12) % 12 = 10, which lands in January of the next year.
                    numMonthsToAdd = (nextMonth - date2.Month + 12) % 12;
                }

                date2 = date2.AddMonths(numMonthsToAdd);
                // Snaps the result to the first of the month. AddMonths may have clamped the day
                // first (the 31st moved into a 30-day month becomes the 30th), but that day is
                // replaced anyway. The time fields are zero because date2 came from .Date.
                date2 = new DateTime(date2.Year, date2.Month, 1, date2.Hour, date2.Minute, date2.Second, date2.Millisecond, date2.Kind);
                return date2;
            }
            else if (date is ComponentDate)
            {
                ComponentDate cpDate = (ComponentDate)date;
                string month = tokenService.ResolveTokens(activity, customTokens, cpDate.Month, true);
                string day = tokenService.ResolveTokens(activity, customTokens, cpDate.Day, true);
                string year = tokenService.ResolveTokens(activity, customTokens, cpDate.Year, true);

                try
                {
                    int monthInt = int.Parse(month);
                    int dayInt = int.Parse(day);
                    int yearInt = int.Parse(year);

                    // The DateTime constructor rejects impossible values such as day 31 in month 4
                    // with ArgumentOutOfRangeException, which the catch below annotates.
                    return new DateTime(yearInt, monthInt, dayInt);
                }
                catch (Exception ex)
                {
                    ex.Data["Month"] = month;
                    ex.Data["Day"] = day;
                    ex.Data["Year"] = year;
                    throw;
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public DateTime ApplyAdjustments(DateTime dateTime, IList<Adjustment> adjustments, ITokenService tokenService, Activity activity,
            IDictionary<string, object> customTokens)
        {
            bool defaultedToday = false;
            // A date part of 1/1/0001 means no date was supplied, and a parsed date with that
            // value is treated the same way. Today's date is substituted and the time of day is
            // kept, but milliseconds are dropped.
            if (DateTime.Equals(dateTime.Date, new DateTime(1, 1, 1)))
            {
                defaultedToday = true;
                DateTime now = DateTime.Now;
                dateTime = new DateTime(now.Year, now.Month, now.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
            }

            // Adjustments run in list order, and the order matters because AddMonths clamps the
            // day. January 30 plus one month gives February 28 in a common year, then plus one day
            // gives March 1; one day and then one month gives February 28.
            foreach (Adjustment adjustment in adjustments)
            {
                string adjustmentString = tokenService.ResolveTokens(activity, customTokens, adjustment.Value, true);
                // The value must resolve to a whole number; non-numeric text throws
                // FormatException up to the activity.
                int adjustmentValue = int.Parse(adjustmentString);

                if (adjustment.Operator == AdjustmentOperator.Subtract)
                {
                    adjustmentValue = -adjustmentValue;
                }

                // A unit not listed in the switch leaves the value unchanged.
                switch (adjustment.Unit)
                {
                    case AdjustmentUnit.Years:
                        {
                            dateTime = dateTime.AddYears(adjustmentValue);
                            break;
                        }
                    case AdjustmentUnit.Days:
                        {
                            dateTime = dateTime.AddDays(adjustmentValue);
                            break;
                        }
                    case AdjustmentUnit.Weeks:
                        {
                            dateTime = dateTime.AddDays(adjustmentValue * 7);
                            break;
                        }
                    case AdjustmentUnit.Months:
                        {
                            dateTime = dateTime.AddMonths(adjustmentValue);
                            break;
                        }
                    case AdjustmentUnit.Hours:
                        {
                            dateTime = dateTime.AddHours(adjustmentValue);
                            break;
                        }
                    case AdjustmentUnit.Minutes:
                        {
                            dateTime = dateTime.AddMinutes(adjustmentValue);
                            break;
                        }
                    case AdjustmentUnit.Seconds:
                        {
                            dateTime = dateTime.AddSeconds(adjustmentValue);
                            break;
                        }
                }
            }

            // When no date was given, the date portion becomes the offset from today counted from
            // 1/1/0001, clamped at that date; the time of day keeps the adjusted value.
            if (defaultedToday)
            {
                DateTime now = DateTime.Now.Date;
                // Counts the whole months between today and the result from the calendar fields,
                // then reduces the count by one if the day of the month has not yet been reached.
                int months = (dateTime.Year - now.Year) * 12 + dateTime.Month - now.Month;
                if (dateTime.Date < now.AddMonths(months))
                {
                    months--;
                }
                int days = 0;
                if (months < 0)
                {
                    // A result earlier than today clamps to 1/1/0001. Going three days back gives
                    // months of -1 here, and days stays 0.
                    months = 0;
                }
                else
                {
                    // Example: today is the 10th, and adjustments of +1 month and +5 days give the
                    // 15th of next month. Months is 1 and days is 5, so the result is 2/6/0001. A
                    // time of 23:00 plus 2 hours rolls to tomorrow at 01:00 and becomes 1/2/0001
                    // 01:00.
                    days = (dateTime.Date - now.AddMonths(months)).Days;
                }
                dateTime = new DateTime(1, 1, 1, dateTime.Hour, dateTime.Minute, dateTime.Second).AddMonths(months).AddDays(days);
            }

            return dateTime;
        }
    }
}
