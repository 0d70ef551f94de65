using System;
using Obnevio.Workflow.Activities.Formula.Parser;

namespace Obnevio.Workflow.Activities.Formula.Holiday
{
    /// <summary>
    /// Provides holiday service for formula evaluation, like whether today is a holiday.
    /// </summary>
    public interface IFormulaHolidayService
    {
        /// <summary>
        /// Determines whether the specified date is a holiday.
        /// </summary>
        /// <param name="testee">Date to test.</param>
        /// <param name="holidaySetting">Specify the set of data that can qualify as a holiday. Null to use the default setting.</param>
        /// <param name="weekdaySetting">Specify the set of data that can qualify as a weekday. Null to use the default setting.</param>
        /// <returns>True if the date passed is a holiday; false otherwise.</returns>
        bool IsHoliday(DateTime testee, EvaluationResult holidaySetting = null, EvaluationResult weekdaySetting = null);

        /// <summary>
        /// Determines whether the specified date is in a weekend.
        /// </summary>
        /// <param name="testee">Date to test.</param>
        /// <param name="weekdaySetting">Specify the set of data that can qualify as a weekday. Null to use the default setting.</param>
        /// <returns>True if the date passed is in a weekend; false otherwise.</returns>
        bool IsWeekend(DateTime testee, EvaluationResult weekdaySetting = null);

        /// <summary>
        /// Determines whether the specified date is a workday.
        /// </summary>
        /// <param name="testee">Date to test.</param>
        /// <param name="holidaySetting">Specify the set of data that can qualify as a holiday. Null to use the default setting.</param>
        /// <returns>True if the date passed is a workday; false otherwise.</returns>
        bool IsWorkday(DateTime testee, EvaluationResult holidaySetting = null, EvaluationResult weekdaySetting = null);
    }
}
