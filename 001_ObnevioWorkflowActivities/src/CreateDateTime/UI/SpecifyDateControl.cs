/*
 * Lets the user pick one of five ways to give a date, and edits the settings of all of them at
 * once. The constructor adds each style's rows under the int value of that style, and DateStyle
 * casts StyleIndex back to the same enum, so a row and its style share one number. Value reads
 * every row into one Date and writes one back. IsInputValid checks each token box by its role. The
 * month and weekday lists come from the current UI culture, so their texts follow that culture
 * while their indexes stay the same.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{
    /// <summary>
    /// The date part of the "Create Date/Time" dialog: no date, a date as text (tokens), the next
    /// given day of the week or month after a date, or a date by its month, day and year.
    /// </summary>
    public class SpecifyDateControl : SpecifyPartControl
    {
        private readonly TokenTextboxWithMenu uxTokenDate;
        private readonly ComboBox uxDayOfWeek;
        private readonly TokenTextboxWithMenu uxDayOfWeekDate;
        private readonly ComboBox uxMonthOfYear;
        private readonly TokenTextboxWithMenu uxMonthOfYearDate;
        private readonly TokenTextboxWithMenu uxCustomMonth;
        private readonly TokenTextboxWithMenu uxCustomDay;
        private readonly TokenTextboxWithMenu uxCustomYear;

        public SpecifyDateControl()
            : base(new string[] { "No date", "Date", "Next day of the week", "Next month", "Month, day and year" })
        {
            // Month names are taken by number so that index 0 holds month 1. For example,
            // GetMonthName(3) lands at months[2], which Value reads back as 2 + 1 = 3.
            DateTimeFormatInfo format = CultureInfo.CurrentUICulture.DateTimeFormat;
            string[] months = new string[12];
            for (int month = 1; month <= 12; month++)
                months[month - 1] = format.GetMonthName(month);

            uxTokenDate = AddTokenRow((int)DateSpecificationStyle.StringDate, "Date:", true);
            // DayNames starts at Sunday, and DayOfWeek.Sunday is 0, so Value can cast the selected
            // index straight to a DayOfWeek.
            uxDayOfWeek = AddListRow((int)DateSpecificationStyle.NextDayOfWeek, "Day:", format.DayNames);
            uxDayOfWeekDate = AddTokenRow((int)DateSpecificationStyle.NextDayOfWeek, "After:", true);
            uxMonthOfYear = AddListRow((int)DateSpecificationStyle.NextMonth, "Month:", months);
            uxMonthOfYearDate = AddTokenRow((int)DateSpecificationStyle.NextMonth, "After:", true);
            uxCustomMonth = AddTokenRow((int)DateSpecificationStyle.ComponentsDate, "Month:", false);
            uxCustomDay = AddTokenRow((int)DateSpecificationStyle.ComponentsDate, "Day:", false);
            uxCustomYear = AddTokenRow((int)DateSpecificationStyle.ComponentsDate, "Year:", false);
        }

        /// <summary>The style chosen.</summary>
        public DateSpecificationStyle DateStyle
        {
            get { return (DateSpecificationStyle)StyleIndex; }
        }

        /// <summary>The settings of every style; Style says which one is used.</summary>
        public Date Value
        {
            get
            {
                // Every row is read whatever the style. If a list has no selection, its
                // SelectedIndex is -1, so MonthOfYear comes out as 0 and the weekday as
                // (DayOfWeek)(-1).
                return new Date(DateStyle, uxTokenDate.Value, uxMonthOfYear.SelectedIndex + 1, uxMonthOfYearDate.Value,
                    (DayOfWeek)uxDayOfWeek.SelectedIndex, uxDayOfWeekDate.Value, uxCustomMonth.Value, uxCustomDay.Value, uxCustomYear.Value);
            }
            set
            {
                BeginLoad();
                uxTokenDate.Value = value.TokenDate;
                // A month outside 1 to 12, such as the 0 read back from an empty list, selects the
                // first month (index 0) and does not throw.
                uxMonthOfYear.SelectedIndex = value.MonthOfYear >= 1 && value.MonthOfYear <= 12 ? value.MonthOfYear - 1 : 0;
                uxMonthOfYearDate.Value = value.MonthOfYearDate;
                uxDayOfWeek.SelectedIndex = (int)value.DayOfWeek;
                uxDayOfWeekDate.Value = value.DayOfWeekDate;
                uxCustomMonth.Value = value.CustomMonth;
                uxCustomDay.Value = value.CustomDay;
                uxCustomYear.Value = value.CustomYear;
                EndLoad();
                // The style is set only after EndLoad, once every row holds the new values.
                StyleIndex = (int)value.Style;
            }
        }

        protected override bool IsInputValid(Control input)
        {
            // The three part boxes are tested before the general token-box case below, because
            // they are token boxes too and would otherwise be checked as whole dates. Each part is
            // checked on its own, so the day accepts 1 to 31 whatever month is given.
            if (input == uxCustomMonth)
                return IsNumberOrTokens(uxCustomMonth.Value, 1, 12);
            if (input == uxCustomDay)
                return IsNumberOrTokens(uxCustomDay.Value, 1, 31);
            if (input == uxCustomYear)
                return IsNumberOrTokens(uxCustomYear.Value, 1, 9999);
            // The remaining token boxes (the plain date and the two After dates) must read as a
            // date/time or as tokens. The two lists always pass.
            if (input is TokenTextboxWithMenu)
                return IsDateTimeOrTokens(((TokenTextboxWithMenu)input).Value);
            return true;
        }

        /// <summary>The settings of the date control, one set per style.</summary>
        public class Date
        {
            /// <summary>
            /// Takes the settings of every style, not only the one Style names. The private setters
            /// keep the object unchanged once it is built.
            /// </summary>
            public Date(DateSpecificationStyle style, string tokenDate, int monthOfYear, string monthOfYearDate,
                DayOfWeek dayOfWeek, string dayOfWeekDate, string customMonth, string customDay, string customYear)
            {
                Style = style;
                TokenDate = tokenDate;
                MonthOfYear = monthOfYear;
                MonthOfYearDate = monthOfYearDate;
                DayOfWeek = dayOfWeek;
                DayOfWeekDate = dayOfWeekDate;
                CustomMonth = customMonth;
                CustomDay = customDay;
                CustomYear = customYear;
            }

            public DateSpecificationStyle Style { get; private set; }
            public string TokenDate { get; private set; }
            public int MonthOfYear { get; private set; }
            public string MonthOfYearDate { get; private set; }
            public DayOfWeek DayOfWeek { get; private set; }
            public string DayOfWeekDate { get; private set; }
            public string CustomMonth { get; private set; }
            public string CustomDay { get; private set; }
            public string CustomYear { get; private set; }
        }
    }
}
