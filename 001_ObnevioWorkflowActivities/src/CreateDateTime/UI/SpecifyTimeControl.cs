/*
 * Lets the user pick how a time is given, and edits the settings of all three styles at once. Rows
 * are added under the int of their TimeSpecificationStyle, and TimeStyle casts StyleIndex back to
 * that enum. Value gathers every row into one Time and writes one back. IsInputValid checks each
 * box, and the range it allows for hours depends on the hour style chosen in the list.
 */
using System;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{
    /// <summary>
    /// The time part of the "Create Date/Time" dialog: no time, a time as text (tokens), or a time
    /// by its hours, minutes and seconds with how the hours are read (AM, PM, 24-hour, or a
    /// designator that a token gives).
    /// </summary>
    public class SpecifyTimeControl : SpecifyPartControl
    {
        private readonly TokenTextboxWithMenu uxTokenTime;
        private readonly TokenTextboxWithMenu uxCustomHours;
        private readonly TokenTextboxWithMenu uxCustomMinutes;
        private readonly TokenTextboxWithMenu uxCustomSeconds;
        private readonly ComboBox uxCustomHourStyle;
        private readonly TokenTextboxWithMenu uxCustomHourStyleText;

        public SpecifyTimeControl()
            : base(new string[] { "No time", "Time", "Hours, minutes and seconds" })
        {
            uxTokenTime = AddTokenRow((int)TimeSpecificationStyle.StringTime, "Time:", true);
            uxCustomHours = AddTokenRow((int)TimeSpecificationStyle.ComponentsTime, "Hours:", false);
            uxCustomMinutes = AddTokenRow((int)TimeSpecificationStyle.ComponentsTime, "Minutes:", false);
            uxCustomSeconds = AddTokenRow((int)TimeSpecificationStyle.ComponentsTime, "Seconds:", false);
            // Value and IsInputValid cast the list index to HourStyle, so the item at index i
            // stands for HourStyle value i. The order of these items must stay in step with that
            // enum.
            uxCustomHourStyle = AddListRow((int)TimeSpecificationStyle.ComponentsTime, "Hour style:", new object[] { "AM", "PM", "24-hour", "AM/PM from text" });
            uxCustomHourStyleText = AddTokenRow((int)TimeSpecificationStyle.ComponentsTime, "AM/PM text:", true);
        }

        /// <summary>The style chosen.</summary>
        public TimeSpecificationStyle TimeStyle
        {
            get { return (TimeSpecificationStyle)StyleIndex; }
        }

        /// <summary>The settings of every style; Style says which one is used.</summary>
        public Time Value
        {
            get
            {
                // Every row is read whatever the style, so the rows of unused styles are kept in
                // the result too.
                return new Time(TimeStyle, uxTokenTime.Value, uxCustomHours.Value, uxCustomMinutes.Value, uxCustomSeconds.Value,
                    (HourStyle)uxCustomHourStyle.SelectedIndex, uxCustomHourStyleText.Value);
            }
            set
            {
                BeginLoad();
                uxTokenTime.Value = value.TokenTime;
                uxCustomHours.Value = value.CustomHours;
                uxCustomMinutes.Value = value.CustomMinutes;
                uxCustomSeconds.Value = value.CustomSeconds;
                uxCustomHourStyle.SelectedIndex = (int)value.CustomHourStyle;
                uxCustomHourStyleText.Value = value.CustomHourStyleText;
                EndLoad();
                // The style is set after EndLoad, once every row holds the new values.
                StyleIndex = (int)value.Style;
            }
        }

        protected override bool IsInputValid(Control input)
        {
            // Read once at the start, because both the hours range and the AM/PM text rule depend
            // on the hour style.
            HourStyle hourStyle = (HourStyle)uxCustomHourStyle.SelectedIndex;
            // AM and PM allow hours 1 to 12. Any other style (24-hour, text, or no selection at
            // -1) allows 0 to 23. For example, 13 passes under 24-hour but fails under PM.
            if (input == uxCustomHours)
                return IsNumberOrTokens(uxCustomHours.Value, hourStyle == HourStyle.Am || hourStyle == HourStyle.Pm ? 1 : 0, hourStyle == HourStyle.Am || hourStyle == HourStyle.Pm ? 12 : 23);
            if (input == uxCustomMinutes)
                return IsNumberOrTokens(uxCustomMinutes.Value, 0, 59);
            if (input == uxCustomSeconds)
                return IsNumberOrTokens(uxCustomSeconds.Value, 0, 59);
            // The AM/PM text must be filled only when the hour style takes it from text. Under any
            // other style it passes even when empty.
            if (input == uxCustomHourStyleText)
                return hourStyle != HourStyle.Token || !string.IsNullOrEmpty(uxCustomHourStyleText.Value);
            // Each box is matched by reference, so the hour-style list and any other control fall
            // through to true.
            if (input == uxTokenTime)
                return IsDateTimeOrTokens(uxTokenTime.Value);
            return true;
        }

        /// <summary>The settings of the time control, one set per style.</summary>
        public class Time
        {
            /// <summary>
            /// Keeps the settings of every style as given. The private setters leave the object
            /// unchanged once it is built.
            /// </summary>
            public Time(TimeSpecificationStyle style, string tokenTime, string customHours, string customMinutes, string customSeconds,
                HourStyle customHourStyle, string customHourStyleText)
            {
                Style = style;
                TokenTime = tokenTime;
                CustomHours = customHours;
                CustomMinutes = customMinutes;
                CustomSeconds = customSeconds;
                CustomHourStyle = customHourStyle;
                CustomHourStyleText = customHourStyleText;
            }

            public TimeSpecificationStyle Style { get; private set; }
            public string TokenTime { get; private set; }
            public string CustomHours { get; private set; }
            public string CustomMinutes { get; private set; }
            public string CustomSeconds { get; private set; }
            public HourStyle CustomHourStyle { get; private set; }
            public string CustomHourStyleText { get; private set; }
        }
    }
}
