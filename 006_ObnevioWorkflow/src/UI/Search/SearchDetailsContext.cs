using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Search;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>Which side of an open instance is shown: its activity log or its workflow.</summary>
    public enum SearchInstanceView
    {
        Details,
        Workflow,
    }

    /// <summary>A window that shows a workflow instance with the workflow it runs.</summary>
    public interface ISearchDetails
    {
        IWorkflow Workflow { get; set; }

        IWorkflowUI WorkflowUI { get; }

        Control ServicesPanel { get; }

        bool IsServicePanelVisible { get; }

        void ShowServices(bool show);

        bool WorkflowFocused { get; }
    }

    /// <summary>
    /// An instance, the shapes of the workflow it runs and what the tracking recorded of its
    /// activities, matched up by the activities' safe names (as the server's instance report does).
    /// </summary>
    public class SearchDetailsContext
    {
        public StartingEntry StartingEntry { get; set; }

        public WorkflowInstance WorkflowInstance { get; set; }

        public IWorkflowUI WorkflowUI { get; set; }

        public IList<IActivityUI> AllActivityUI { get; set; }

        /// <summary>The shape of each tracked activity name.</summary>
        public Dictionary<string, IActivityUI> ActivityMap { get; set; }

        /// <summary>The name shown for each tracked activity name.</summary>
        public Dictionary<string, string> ActivityNameMap { get; set; }

        /// <summary>The log lines by the tracking's activity id.</summary>
        public Dictionary<long, ActivityLogInfo> ActivitiesLogInformation { get; set; }

        public Dictionary<string, long> ActivityStepIdMap { get; set; }

        public Dictionary<long, string> StepIdToActivityMap { get; set; }

        public IEnumerable<WorkflowInstanceMessage> GetAllMessages()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                return connection.Database.Tracking.RetrieveInstanceMessages(this.WorkflowInstance.InstanceId);
            }
        }

        /// <summary>
        /// The shape of the activity of the safe name; else the one shape whose safe name is it
        /// followed by a number; else null.
        /// </summary>
        public IActivityUI GetActivityUI(string safeName)
        {
            IActivityUI result;
            if (safeName == null || this.AllActivityUI == null)
                return null;
            if (this.ActivityMap != null && this.ActivityMap.TryGetValue(safeName, out result))
                return result;
            List<IActivityUI> numbered = new List<IActivityUI>();
            foreach (IActivityUI ui in this.AllActivityUI)
            {
                if (ui.Activity.SafeName == safeName)
                    return ui;
                if (ui.Activity.SafeName.StartsWith(safeName))
                    numbered.Add(ui);
            }
            int number;
            return numbered.Count == 1 && int.TryParse(numbered[0].Activity.SafeName.Substring(safeName.Length), out number) ? numbered[0] : null;
        }

        /// <summary>The shape whose safe name is the longest start of the name of an activity made while the instance ran, or null.</summary>
        public IActivityUI GetActivityUIForDynamicActivity(string name)
        {
            IActivityUI result = null;
            if (this.AllActivityUI != null)
                foreach (IActivityUI ui in this.AllActivityUI)
                    if (name.StartsWith(ui.Activity.SafeName) && (result == null || ui.Activity.SafeName.Length > result.Activity.SafeName.Length))
                        result = ui;
            return result;
        }
    }
}
