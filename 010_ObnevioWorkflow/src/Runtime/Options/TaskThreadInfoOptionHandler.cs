using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Will set the current server's main and worker thread id's based on the options saved in the database if the option type is <see cref="WorkflowServerOptionType.TaskThreadSetupInfo_GeneralTasks"/>, <see cref="WorkflowServerOptionType.TaskThreadSetupInfo_ExternalTasks"/> or <see cref="WorkflowServerOptionType.TaskThreadSetupInfo_CustomTasks"/>
    /// </summary>
    internal class TaskThreadInfoOptionHandler : IOptionHandler
    {
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            switch (optionType)
            {
                case WorkflowServerOptionType.TaskThreadSetupInfo_GeneralTasks:
                case WorkflowServerOptionType.TaskThreadSetupInfo_ExternalTasks:
                case WorkflowServerOptionType.TaskThreadSetupInfo_CustomTasks:
                    SetNewTaskThreadInfo(optionType, newValue);
                    break;
            }
        }
        
        /// <summary>
        /// A value that is not a string becomes null and is passed on as null. If the task database
        /// subsystem is not registered, the change is dropped.
        /// </summary>
        private void SetNewTaskThreadInfo(WorkflowServerOptionType optionType, object newValue)
        {
            string info = newValue as string;
            var databaseSubsystem = Workflow.ServerApplication.GetSystem<TaskDatabaseSubsystem>();
            if (databaseSubsystem != null)
            {
                databaseSubsystem.SetTaskThreadInfo(optionType, info);
            }
        }
    }
}
