using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.Instances
{
    /// <summary>
    /// What an instance report (<see cref="InstanceReport"/>) includes besides the instance, its
    /// parameters and the instances it invoked: its activities with their messages.
    /// </summary>
    public class InstanceReportOptions
    {
        internal InstanceReportOptionData ToOptionData()
        {
            return new InstanceReportOptionData { OptionFlags = InstanceReportOptionFlagsData.IncludeActivityDetails };
        }
    }
}
