/*
 * Declares computing a date-time from a duration and a starting moment.
 */
using System;

namespace Obnevio.Workflow.ComponentModel
{
    public interface IHolidayService
    {
        DateTime CalculateDateTimeForDuration(TimeSpan duration, DateTime now);
    }
}
