using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Obnevio.Project.TaskScheduler
{
    /// <summary>The work a timer action does when it fires.</summary>
    public interface ITimerCommand
    {
        void Execute(TimerActionContext context, DateTime eventTime);

        void HandleException(TimerActionContext context, Exception error);
    }

    /// <summary>One run of a timer action: its messages, its error, and whether the run counts as the last run.</summary>
    public class TimerActionContext
    {
        public TimerActionContext()
        {
            this.MessageLog = new StringBuilder();
        }

        public StringBuilder MessageLog { get; private set; }

        public Exception Error { get; set; }

        /// <summary>Set by a command that did no work this time: the last run time stays as it was.</summary>
        public bool DoNotUpdateEndTime { get; set; }
    }

    /// <summary>What a timer's last run left: when it ended (UTC), its messages and its error.</summary>
    public class TimerResultData
    {
        public DateTime? LastRunUTC { get; set; }

        public string LastRunMessage { get; set; }

        public Exception LastRunError { get; set; }
    }

    /// <summary>Keeps the results of a scheduler's runs; userState is the scheduler's PersistenceServiceState.</summary>
    public interface ITimerPersistenceService
    {
        void RecordResults(DateTime startTimeUTC, TimerResultData results, object userState);

        TimerResultData GetLastResults(object userState);
    }

    /// <summary>A command and the timer that says when it runs.</summary>
    public class TimerAction
    {
        public TimerAction(ITimer timer, ITimerCommand command)
        {
            this.Timer = timer;
            this.Command = command;
        }

        public ITimer Timer { get; private set; }

        public ITimerCommand Command { get; private set; }

        public bool IsActive { get; set; }

        /// <summary>The next time the action is due (local time); null while it is not scheduled.</summary>
        internal DateTime? NextEvent { get; set; }

        internal TimerActionContext Run(DateTime eventTime)
        {
            TimerActionContext context = new TimerActionContext();
            try
            {
                this.Command.Execute(context, eventTime);
            }
            catch (Exception error)
            {
                context.Error = error;
                this.Command.HandleException(context, error);
            }
            return context;
        }
    }

    /// <summary>
    /// Runs its active actions when their timers say, on a timer thread of its own, and records
    /// each run's results through its persistence service.
    /// </summary>
    public class TimerActionScheduler : IDisposable
    {
        private readonly object sync = new object();
        private Timer timer;

        public TimerActionScheduler(string name)
        {
            this.Name = name;
            this.Actions = new List<TimerAction>();
        }

        public string Name { get; private set; }

        public List<TimerAction> Actions { get; private set; }

        public object PersistenceServiceState { get; set; }

        public ITimerPersistenceService PersistenceService { get; set; }

        /// <summary>When set, an action that fails does not keep the actions after it from running.</summary>
        public bool RunActionsInIsolation { get; set; }

        public void Start()
        {
            lock (this.sync)
            {
                if (this.timer == null)
                    this.timer = new Timer(state => this.RunDueActions());
                this.Schedule(DateTime.Now);
            }
        }

        public void Stop()
        {
            lock (this.sync)
            {
                if (this.timer != null)
                    this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            lock (this.sync)
            {
                if (this.timer != null)
                    this.timer.Dispose();
                this.timer = null;
            }
        }

        /// <summary>Runs every active action now, whether it is due or not.</summary>
        public void RunActions(DateTime eventTime)
        {
            this.Run(this.Actions.FindAll(action => action.IsActive), eventTime);
        }

        private void RunDueActions()
        {
            DateTime now = DateTime.Now;
            List<TimerAction> due;
            lock (this.sync)
                due = this.Actions.FindAll(action => action.IsActive && action.NextEvent.HasValue && action.NextEvent <= now);
            this.Run(due, now);
            lock (this.sync)
            {
                if (this.timer != null)
                    this.Schedule(now);
            }
        }

        private void Run(List<TimerAction> actions, DateTime eventTime)
        {
            if (actions.Count == 0)
                return;
            DateTime start = DateTime.UtcNow;
            StringBuilder messages = new StringBuilder();
            Exception error = null;
            bool ran = false;
            foreach (TimerAction action in actions)
            {
                TimerActionContext context = action.Run(eventTime);
                messages.Append(context.MessageLog);
                ran |= !context.DoNotUpdateEndTime;
                if (context.Error != null)
                {
                    error = error ?? context.Error;
                    if (!this.RunActionsInIsolation)
                        break;
                }
            }
            if (this.PersistenceService == null)
                return;
            TimerResultData results = new TimerResultData { LastRunMessage = messages.ToString(), LastRunError = error };
            results.LastRunUTC = ran ? DateTime.UtcNow : this.PersistenceService.GetLastResults(this.PersistenceServiceState).LastRunUTC;
            this.PersistenceService.RecordResults(start, results, this.PersistenceServiceState);
        }

        private void Schedule(DateTime after)
        {
            DateTime? next = null;
            foreach (TimerAction action in this.Actions)
            {
                action.NextEvent = action.IsActive ? action.Timer.NextEventAfter(after) : null;
                if (action.NextEvent.HasValue && (!next.HasValue || action.NextEvent < next))
                    next = action.NextEvent;
            }
            if (next.HasValue)
                this.timer.Change((long)Math.Max(0, Math.Min((next.Value - DateTime.Now).TotalMilliseconds, int.MaxValue - 1)), Timeout.Infinite);
            else
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
