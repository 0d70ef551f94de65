/*
 * Records one run of a timer command: the command itself, its start and end times, the Task
 * running it and a result string. Only the command is set by the constructor; the rest is filled
 * in separately.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Workflow.Runtime.Timers
{
    public class TimerExecutionContext
    {

        public TimerExecutionContext(WorkflowTimerCommandBase timer)
        {
            Timer = timer;
        }

        public WorkflowTimerCommandBase Timer
        {
            get;
            set;
        }

        public DateTime StartTime
        {
            get;
            set;
        }

        public DateTime EndTime
        {
            get;
            set;
        }

        public System.Threading.Tasks.Task Task
        {
            get;
            set;
        }

        public string Result { get; set; }
    }
}
