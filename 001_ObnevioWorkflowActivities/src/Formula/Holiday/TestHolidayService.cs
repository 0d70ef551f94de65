/*
 * Answers weekend and holiday questions from formula-style EvaluationResult arrays rather than
 * from a host service. The constructor stores a default weekday array (Saturday and Sunday marked
 * as weekend) and an empty holiday array. Each call uses the setting argument when one is given
 * and the stored default otherwise. IsWeekend checks a seven-entry array of 0/1 decimals indexed
 * by DayOfWeek, IsHoliday compares dates against an array of DATE or DATETIME entries, and the
 * inherited IsWorkday combines the two.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Formula.Parser;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Formula.Holiday
{
    /// <summary>
    /// A holiday service chosen for testing.
    /// </summary>
    public class TestHolidayService : AbstractHolidayService
    {
        private EvaluationResult WeekDays { get; set; }

        private EvaluationResult Holidays { get; set; }

        /// <summary>
        /// Initializes a new instance of the <c>TestHolidayService</c> class.
        /// </summary>
        public TestHolidayService()
        {
            WeekDays = InitDefaultWeekdaySetting();
            Holidays = InitDefaultHolidaySetting();
        }

        /// <summary>
        /// Checks if the given date is weekend.
        /// </summary>
        /// <param name="testee">The date being checked.</param>
        /// <param name="weekdaySetting">Weekday setting.</param>
        /// <returns>Returns true if the date is weekend. Otherwise returns false.</returns>
        public override bool IsWeekend(DateTime testee, EvaluationResult weekdaySetting = null)
        {
            // A null argument falls back to the default from the constructor, so with no setting
            // Saturday and Sunday count as weekend.
            if (weekdaySetting == null)
            {
                weekdaySetting = WeekDays;
            }
            if (weekdaySetting.Type != EvalType.ARRAY)
            {
                throw FormulaException.NewInvalidDateException(weekdaySetting.Type.ToString());
            }
            if (weekdaySetting.ArrayVal.Count != 7)
            {
                throw FormulaException.NewInvalidDateException(weekdaySetting.ArrayVal.ToString());
            }
            // checkSet adds up the flags so that, after every entry is validated, an array with
            // all seven days set to 1 can be rejected, since it would leave no working day.
            var checkSet = 0;
            foreach (var day in weekdaySetting.ArrayVal)
            {
                if (day.Type != EvalType.DECIMAL)
                {
                    throw FormulaException.NewInvalidNumException(day.ToString());
                }
                if ((int)day.DVal != 0 && (int)day.DVal != 1)
                {
                    throw FormulaException.NewInvalidParameterValueException();
                }
                checkSet += (int)day.DVal;
            }

            if (checkSet == 7)
            {
                throw FormulaException.NewInvalidParameterValueException();
            }
            // The array is indexed by the DayOfWeek value, from Sunday as 0 to Saturday as 6. For
            // example, a Saturday reads entry 6, which is 1 in the default setting, so the result
            // is true.
            return ((int)weekdaySetting.ArrayVal[(int)testee.DayOfWeek].DVal) == 1;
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
            if (holidaySetting == null)
            {
                holidaySetting = Holidays;
            }
            if (holidaySetting.Type != EvalType.ARRAY)
            {
                throw FormulaException.NewInvalidDateException(holidaySetting.Type.ToString());
            }
            // Entries are checked in order, and the loop returns at the first match, so an invalid
            // entry after a matching date is not reported.
            foreach (var holiday in holidaySetting.ArrayVal)
            {
                if (holiday.Type != EvalType.DATE && holiday.Type != EvalType.DATETIME)
                {
                    throw FormulaException.NewInvalidDateException(holiday.ToString());
                }
                // Only the date parts are compared, so a DATETIME entry at 15:30 matches any time
                // on that same day.
                if (holiday.DateVal.Date == testee.Date)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds seven DECIMAL flags in DayOfWeek order: 1 for Sunday (first) and Saturday (last),
        /// and 0 for the five days from Monday through Friday.
        /// </summary>
        private static EvaluationResult InitDefaultWeekdaySetting()
        {
            var weekdaySetting = new EvaluationResult() { Type = EvalType.ARRAY, ArrayVal = new List<EvaluationResult>() };
            weekdaySetting.ArrayVal.Add(new EvaluationResult() { Type = EvalType.DECIMAL, DVal = 1 });
            for (int i = 0; i < 5; i++)
            {
                weekdaySetting.ArrayVal.Add(new EvaluationResult() { Type = EvalType.DECIMAL, DVal = 0 });
            }
            weekdaySetting.ArrayVal.Add(new EvaluationResult() { Type = EvalType.DECIMAL, DVal = 1 });
            return weekdaySetting;
        }


        /// <summary>
        /// An empty array makes IsHoliday return false for every date unless the caller passes its
        /// own holiday setting.
        /// </summary>
        private static EvaluationResult InitDefaultHolidaySetting()
        {
            var holidaySetting = new EvaluationResult()
            {
                Type = EvalType.ARRAY,
                ArrayVal = new List<EvaluationResult>()
            };
            // initialize as empty record.
            return holidaySetting;
        }
    }
}
