/*
 * Holds a Trigger and edits it through a column of four rows of controls. The setter copies the
 * trigger's fields into the controls, and the getter writes the controls back into that same
 * object and returns it. The constructor sets a new Trigger, so the getter always has an object to
 * fill. The "End on" and "Repeat every" check boxes enable or disable the fields that depend on
 * them.
 */
using System;
using System.Windows.Forms;
using Obnevio.Project.TaskScheduler;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The publishing wizard's schedule editor: when a schedule starting rule first fires (date and time of day), on which
    /// days, whether it repeats during the day (every so many minutes for so many minutes) and until when. <see cref="Trigger"/>
    /// gives the edited trigger; a new control edits a new daily trigger.
    /// </summary>
    public class SetScheduleControl : RtlUserControl
    {
        /// <summary>
        /// Index i ties days[i], uxDays[i] and AbbreviatedDayNames[i] together; AbbreviatedDayNames
        /// starts with Sunday, so this array must keep the order Sunday to Saturday.
        /// </summary>
        private static readonly TimerDays[] days = { TimerDays.Sunday, TimerDays.Monday, TimerDays.Tuesday, TimerDays.Wednesday, TimerDays.Thursday, TimerDays.Friday, TimerDays.Saturday };

        private readonly DateTimePicker uxBeginDate = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly DateTimePicker uxBeginTime = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Width = 100 };
        private readonly CheckBox uxHasEndDate = new CheckBox { Text = "End on", AutoSize = true };
        private readonly DateTimePicker uxEndDate = new DateTimePicker { Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly CheckBox[] uxDays = new CheckBox[7];
        private readonly CheckBox uxRepeat = new CheckBox { Text = "Repeat every", AutoSize = true };
        /// <summary>
        /// An interval of 1 to 1440 minutes (one day); the duration may be 0.
        /// </summary>
        private readonly NumericUpDown uxInterval = new NumericUpDown { Minimum = 1, Maximum = 1440, Width = 60 };
        private readonly NumericUpDown uxDuration = new NumericUpDown { Minimum = 0, Maximum = 1440, Width = 60 };
        private Trigger trigger;

        public SetScheduleControl()
        {
            FlowLayoutPanel rows = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            rows.Controls.Add(Row(new Label { Text = "Start on", AutoSize = true }, this.uxBeginDate, new Label { Text = "at", AutoSize = true }, this.uxBeginTime));
            FlowLayoutPanel dayRow = Row(new Label { Text = "On", AutoSize = true });
            for (int i = 0; i < days.Length; i++)
            {
                this.uxDays[i] = new CheckBox { Text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[i], AutoSize = true };
                dayRow.Controls.Add(this.uxDays[i]);
            }
            rows.Controls.Add(dayRow);
            rows.Controls.Add(Row(this.uxRepeat, this.uxInterval, new Label { Text = "minutes for", AutoSize = true }, this.uxDuration, new Label { Text = "minutes", AutoSize = true }));
            rows.Controls.Add(Row(this.uxHasEndDate, this.uxEndDate));
            this.Controls.Add(rows);
            this.uxHasEndDate.CheckedChanged += (s, e) => this.uxEndDate.Enabled = this.uxHasEndDate.Checked;
            this.uxRepeat.CheckedChanged += (s, e) => this.uxInterval.Enabled = this.uxDuration.Enabled = this.uxRepeat.Checked;
            this.Trigger = new Trigger();
        }

        /// <summary>The trigger as edited (the same object that was set, with the control's values).</summary>
        public Trigger Trigger
        {
            get
            {
                // The date picker supplies the day at midnight and the time picker only its time
                // of day; for example, 14:30 gives that day at 14:30.
                this.trigger.BeginDate = this.uxBeginDate.Value.Date + this.uxBeginTime.Value.TimeOfDay;
                this.trigger.HasEndDate = this.uxHasEndDate.Checked;
                // Set to the last tick of the chosen day so that the whole day is included; it is
                // written even when HasEndDate is false.
                this.trigger.EndDate = this.uxEndDate.Value.Date.AddDays(1).AddTicks(-1);
                // Checked days are ORed into flags; for example, Monday and Friday give Monday |
                // Friday, and no checked days give None.
                TimerDays chosen = TimerDays.None;
                for (int i = 0; i < days.Length; i++)
                {
                    if (this.uxDays[i].Checked)
                        chosen |= days[i];
                }
                this.trigger.DaysOfTheWeek = chosen;
                // When the trigger does not repeat, the interval is stored as -1 and the duration
                // as 0.
                this.trigger.IntervalMinutes = this.uxRepeat.Checked ? (int)this.uxInterval.Value : -1;
                this.trigger.DurationMinutes = this.uxRepeat.Checked ? (int)this.uxDuration.Value : 0;
                return this.trigger;
            }
            set
            {
                this.trigger = value;
                // Assigning a date below MinDate throws ArgumentOutOfRangeException, so a
                // BeginDate that early (such as DateTime.MinValue) shows as today instead.
                this.uxBeginDate.Value = value.BeginDate < this.uxBeginDate.MinDate ? DateTime.Today : value.BeginDate.Date;
                // Only the time of day is read back from this picker, so today's date is just a
                // valid carrier.
                this.uxBeginTime.Value = DateTime.Today + value.BeginDate.TimeOfDay;
                this.uxHasEndDate.Checked = value.HasEndDate;
                // Without an end date, the disabled end picker shows the begin date as a starting
                // value.
                this.uxEndDate.Value = value.HasEndDate ? value.EndDate.Date : this.uxBeginDate.Value;
                this.uxEndDate.Enabled = value.HasEndDate;
                for (int i = 0; i < days.Length; i++)
                {
                    this.uxDays[i].Checked = (value.DaysOfTheWeek & days[i]) != 0;
                }
                // A stored interval of -1 or 0 means no repetition.
                this.uxRepeat.Checked = value.IntervalMinutes > 0;
                // Values are clamped because NumericUpDown throws on values out of range; for
                // example, an interval of -1 shows as 1 and 2000 shows as 1440.
                this.uxInterval.Value = Math.Max(this.uxInterval.Minimum, Math.Min(this.uxInterval.Maximum, value.IntervalMinutes));
                this.uxDuration.Value = Math.Max(this.uxDuration.Minimum, Math.Min(this.uxDuration.Maximum, value.DurationMinutes));
                // Set directly because CheckedChanged does not fire when Checked keeps its old
                // value, so the handler alone would not update the fields.
                this.uxInterval.Enabled = this.uxDuration.Enabled = this.uxRepeat.Checked;
            }
        }

        private static FlowLayoutPanel Row(params Control[] controls)
        {
            // Each row sizes to its controls and keeps them on one line.
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            row.Controls.AddRange(controls);
            return row;
        }
    }
}
