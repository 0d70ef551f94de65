using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Formula.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.Formula.Holiday
{
    /// <summary>
    /// The runtime version of the holiday service for Holiday Function.
    /// </summary>
    public class RuntimeHolidayService : AbstractHolidayService
    {
        /// <summary>
        /// Initializes a new instance of the <c>RuntimeHolidayService</c> class.
        /// </summary>
        /// <param name="holidayService">The holiday service provided by the host.</param>
        public RuntimeHolidayService(ComponentModel.IHolidayService holidayService)
        {
            HolidayService = holidayService;
            // Lazy defers the host query until the first check that needs the configured calendar,
            // so a call that supplies both settings never queries the host.
            WfSetting = new Lazy<Tuple<List<DayOfWeek>, List<Obnevio.Holiday>>>(InitWorkflowSetting);
        }

        private ComponentModel.IHolidayService HolidayService { get; set; }

        private Lazy<Tuple<List<DayOfWeek>, List<Obnevio.Holiday>>> WfSetting { get; set; }

        /// <summary>
        /// Checks if the given date is weekend.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is weekend. Otherwise returns false.</returns>
        public override bool IsWeekend(DateTime testee, EvaluationResult weekdaySetting = null)
        {
            // The configured weekend days apply unless a formula supplies its own seven-day
            // setting, which replaces them entirely rather than merging.
            var weekDays = WfSetting.Value.Item1;
            if (weekdaySetting != null)
            {
                weekDays = FormulaWeekDayToLf(weekdaySetting);
            }
            return weekDays.Contains(testee.DayOfWeek);
        }

        /// <summary>
        /// Checks if the given date is holiday.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="holidaySetting">Holiday calendar setting.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is holiday. Otherwise returns false.</returns>
        public override bool IsHoliday(DateTime testee, EvaluationResult holidaySetting = null, EvaluationResult weekdaySetting = null)
        {
            // Each setting falls back to the configured one independently, so a custom holiday
            // list can be combined with the configured weekend days.
            var weekDays = WfSetting.Value.Item1;
            var holidays = WfSetting.Value.Item2;
            if (holidaySetting != null)
            {
                holidays = FormulaHolidayToLf(holidaySetting);
            }
            if (weekdaySetting != null)
            {
                weekDays = FormulaWeekDayToLf(weekdaySetting);
            }
            // Holiday status is decided by XDateTime from the chosen weekdays and holidays, not by
            // comparing dates here.
            var testeeDateTime = new Obnevio.XDateTime(testee, weekDays, holidays);
            return testeeDateTime.IsHoliday;
        }

        /// <summary>
        /// Initializes the Workflow settings of the holiday setttings and weekday settings.
        /// </summary>
        /// <returns>Returns the tuple of workday setting and holiday setting.</returns>
        private static Tuple<List<DayOfWeek>, List<Obnevio.Holiday>> InitWorkflowSetting()
        {
            // get from hosted holiday service
            var weekdays = new List<DayOfWeek>();
            var holidays = new List<Obnevio.Holiday>();
            // Both lists start empty and are filled in place by the host; this reads the
            // runtime-wide service, not the one passed to the constructor.
            Workflow.Runtime.HolidayService.GetHolidayInformation(weekdays, holidays);
            return Tuple.Create<List<DayOfWeek>, List<Obnevio.Holiday>>(weekdays, holidays);
        }

        /// <summary>
        /// Converts a formula array of dates into holidays; throws on a non-array setting or on any
        /// element that is not a DATE or DATETIME, so one bad entry rejects the whole list.
        /// </summary>
        private static List<Obnevio.Holiday> FormulaHolidayToLf(EvaluationResult holidaySetting)
        {
            var lfHolidays = new List<Obnevio.Holiday>();
            if (holidaySetting.Type != EvalType.ARRAY)
            {
                throw FormulaException.NewInvalidDateException(holidaySetting.Type.ToString());
            }
            foreach (var holiday in holidaySetting.ArrayVal)
            {
                if (holiday.Type != EvalType.DATE && holiday.Type != EvalType.DATETIME)
                {
                    throw FormulaException.NewInvalidDateException(holiday.ToString());
                }
                lfHolidays.Add(new Obnevio.Holiday() { Date = holiday.DateVal });
            }
            return lfHolidays;
        }

        /// <summary>
        /// Expects exactly seven 0/1 flags indexed by DayOfWeek, Sunday first; a 1 marks a weekend
        /// day. For example 1,0,0,0,0,0,1 gives Sunday and Saturday.
        /// </summary>
        private static List<DayOfWeek> FormulaWeekDayToLf(EvaluationResult weekdaySetting)
        {
            var weekdays = new List<DayOfWeek>();
            if (weekdaySetting.Type != EvalType.ARRAY)
            {
                throw FormulaException.NewInvalidDateException(weekdaySetting.Type.ToString());
            }
            if (weekdaySetting.ArrayVal.Count != 7)
            {
                throw FormulaException.NewInvalidDateException(weekdaySetting.ArrayVal.ToString());
            }
            var checkSet = 0;
            for (var daysIdx = 0; daysIdx < weekdaySetting.ArrayVal.Count; daysIdx++)
            {
                var day = weekdaySetting.ArrayVal[daysIdx];
                if (day.Type != EvalType.DECIMAL)
                {
                    throw FormulaException.NewInvalidNumException(day.ToString());
                }
                // The decimal is truncated, so 1.5 counts as 1 and 0.9 as 0 before the 0/1 check.
                var dayEnabled = (int)day.DVal;
                if (dayEnabled != 0 && dayEnabled != 1)
                {
                    throw FormulaException.NewInvalidParameterValueException();
                }
                checkSet += dayEnabled;
                if (dayEnabled == 1)
                {
                    // The array index is cast straight to DayOfWeek, which is why the order must
                    // start at Sunday.
                    weekdays.Add((DayOfWeek)daysIdx);
                }
            }

            // All seven flags set would leave no workday, so it is rejected; all zeros is allowed
            // and means no weekend at all.
            if (checkSet == 7)
            {
                throw FormulaException.NewInvalidParameterValueException(checkSet.ToString());
            }
            return weekdays;
        }
    }
}
