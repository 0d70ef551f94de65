using Obnevio.Workflow.Activities.Formula.Parser;
using System;

namespace Obnevio.Workflow.Activities.Formula.Holiday
{
    /// <summary>
    /// A holiday service for Holiday Function.
    /// </summary>
    public abstract class AbstractHolidayService : IFormulaHolidayService
    {
        /// <summary>
        /// Checks if the given date is holiday.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="holidaySetting">Holiday calendar setting.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is holiday. Otherwise returns false.</returns>
        public abstract bool IsHoliday(DateTime testee, EvaluationResult holidaySetting = null, EvaluationResult weekdaySetting = null);

        /// <summary>
        /// Checks if the given date is weekend.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is weekend. Otherwise returns false.</returns>
        public abstract bool IsWeekend(DateTime testee, EvaluationResult weekdaySetting = null);

        /// <summary>
        /// Checks if the given date is workday.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="holidaySetting">Holiday calendar setting.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is workday. Otherwise returns false.</returns>
        public virtual bool IsWorkday(DateTime testee, EvaluationResult holidaySetting = null, EvaluationResult weekdaySetting = null)
        {
            // Weekend is tested first so the holiday lookup is skipped for weekend dates; both
            // settings are passed on so a custom weekday setting also applies to the holiday
            // check.
            return !IsWeekend(testee, weekdaySetting) && !IsHoliday(testee, holidaySetting, weekdaySetting);
        }
    }
}
