using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// The steps of a business process report that one participant (account and role) took part in.
    /// </summary>
    public class ParticipantStepReportItem
    {
        private readonly List<BusinessProcessDataReportItem> steps = new List<BusinessProcessDataReportItem>();

        public ParticipantStepReportItem(BusinessProcessDataReportItem item)
        {
            this.AccountName = item.AccountName;
            this.RoleName = item.RoleName;
        }

        public string AccountName { get; private set; }

        public string RoleName { get; private set; }

        public IList<BusinessProcessDataReportItem> Steps
        {
            get { return this.steps; }
        }

        public void AddStep(BusinessProcessDataReportItem item)
        {
            this.steps.Add(item);
        }
    }

    /// <summary>
    /// How many report items a step (by its reporting id) has.
    /// </summary>
    public class StepCountInfo
    {
        public StepCountInfo(string stepReportId)
        {
            this.StepReportID = stepReportId;
        }

        public string StepReportID { get; private set; }

        public int Count { get; private set; }

        public void AddStep(BusinessProcessDataReportItem item)
        {
            this.Count++;
        }
    }
}
