using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Runs the workflow tasks: one task runtime for each runtime element of the task subsystem
    /// section its configuration string names, each told of the workflow runtimes as they come and
    /// go.
    /// </summary>
    [DisplayName("Task database")]
    public sealed class TaskDatabaseSubsystem : WorkflowSubsystem
    {
        private readonly List<TaskRuntime> runtimes = new List<TaskRuntime>();
        private readonly Dictionary<WorkflowServerOptionType, string> threadInfo = new Dictionary<WorkflowServerOptionType, string>();
        private string sectionName;

        /// <summary>Set by the 8.3.1 registration once it added its task executors to the configuration.</summary>
        public static bool Add831Elements { get; set; }

        /// <summary>Set by the 10.0 registration.</summary>
        public static bool Add100Elements { get; set; }

        /// <summary>True once the server began handing tasks to the runtimes.</summary>
        public bool IsProcessing { get; private set; }

        public override void Create(string configurationString)
        {
            this.sectionName = configurationString;
        }

        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            base.Start(workflowRuntimeHost);
            TaskSubsystemSection section = TaskSubsystemSection.GetSectionByName(this.sectionName);
            if (section == null)
            {
                WfLog.Log(string.Format("No task runtimes are configured under '{0}'.", this.sectionName));
                return;
            }
            foreach (TaskRuntimeElement element in section.Runtimes)
            {
                if (element.Enabled)
                {
                    this.runtimes.Add(TaskRuntime.Create(element));
                }
            }
        }

        public override void WorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            base.WorkflowRuntimeAdded(runtime);
            foreach (TaskRuntime taskRuntime in this.runtimes)
            {
                taskRuntime.NotifyWorkflowRuntimeAdded(runtime);
            }
        }

        public override void WorkflowRuntimeDeleted(WorkflowRuntime runtime)
        {
            foreach (TaskRuntime taskRuntime in this.runtimes)
            {
                taskRuntime.NotifyWorkflowRuntimeDeleted(runtime);
            }
            base.WorkflowRuntimeDeleted(runtime);
        }

        /// <summary>Called once the whole server started.</summary>
        public void BeginProcessing()
        {
            IsProcessing = true;
            WfLog.Log(string.Format("Task processing started with {0} task runtime(s).", this.runtimes.Count));
        }

        /// <summary>Keeps the thread setup (for example "CPU|4") of one task group as the options change it.</summary>
        public void SetTaskThreadInfo(WorkflowServerOptionType optionType, string info)
        {
            lock (this.threadInfo)
            {
                this.threadInfo[optionType] = info;
            }
        }

        /// <summary>Whether the server retries the task errors its error handlers name (server option).</summary>
        public bool ErrorHandlersEnabled
        {
            get { return (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.TaskErrorHandlingSystemEnabled); }
        }

        /// <summary>The task error handlers kept in the workflow database (task_error_handler).</summary>
        public IEnumerable<TaskErrorHandlerData> GetAllErrorHandlers()
        {
            List<TaskErrorHandlerData> handlers = new List<TaskErrorHandlerData>();
            using (DbHelper helper = new DbHelper())
            using (DbConnection connection = helper.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "select error_text from task_error_handler";
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                    while (reader.Read())
                        handlers.Add(new TaskErrorHandlerData { ErrorText = reader.GetString(0) });
            }
            return handlers;
        }

        /// <summary>Whether the error, or an inner error of it down to the depth, is one the handler names: its message holds the handler's text.</summary>
        public bool CompareErrors(TaskErrorHandlerData handler, Exception error, int depth)
        {
            for (int level = 0; error != null && level <= depth; level++, error = error.InnerException)
                if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(error.Message, handler.ErrorText, CompareOptions.IgnoreCase) >= 0)
                    return true;
            return false;
        }

        public override void Stop()
        {
            foreach (TaskRuntime taskRuntime in this.runtimes)
            {
                taskRuntime.Dispose();
            }
            this.runtimes.Clear();
            base.Stop();
        }
    }

    /// <summary>A task error the server retries (task error handling): the text its message holds.</summary>
    public sealed class TaskErrorHandlerData
    {
        public string ErrorText { get; set; }
    }
}
