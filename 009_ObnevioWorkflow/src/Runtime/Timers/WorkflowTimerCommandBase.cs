/*
 * Base class for scheduled workflow server commands. The constructor keeps the timer definition
 * and parses its XML options, which factories read to build schedules. Derived commands implement
 * Execute and HandleException and can use IsHoliday to skip runs on non-working days.
 */
using System;
using System.Collections.Generic;
using Obnevio.Project.TaskScheduler;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Runtime.Timers
{
    public abstract class WorkflowTimerCommandBase : ITimerCommand
    {
        WorkflowServerTimerData timerData;
        protected WorkflowServerTimerXmlDocument options;

        public WorkflowServerTimerData TimerData
	    {
		    get { return timerData;}
	    }

        public WorkflowServerTimerXmlDocument Options
        {
            get { return options; }
        }

        public abstract void Execute(TimerActionContext context, DateTime eventTime);
        public abstract void HandleException(TimerActionContext context, Exception error);

        protected internal WorkflowTimerCommandBase(WorkflowServerTimerData data)
        {
            timerData = data;
            options = new WorkflowServerTimerXmlDocument();
            // Options are parsed once here, so later changes to TimerData.TimerOptions do not
            // affect this command.
            options.LoadXml(data.TimerOptions);
        }

        /// <summary>
        /// Returns false when the timer lacks the SkipHolidays flag. Otherwise the workday and
        /// holiday lists are loaded fresh on every call, and a date counts as a holiday if it falls
        /// on a holiday or on a day outside the workdays.
        /// </summary>
        protected virtual bool IsHoliday(DateTime now)
        {
            if (TimerData.TimerFlags.HasFlag(WorkflowServerTimerFlags.SkipHolidays))
            {
                List<DayOfWeek> workdays = new List<DayOfWeek>();
                List<Holiday> holidays = new List<Holiday>();
                HolidayService.GetHolidayInformation(workdays, holidays);

                XDateTime xDateTime = new XDateTime(now, workdays, holidays);
                if (xDateTime.IsHoliday || !xDateTime.IsWorkDay)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
